/*
 * Records one entry with a type label, message text and timestamp.
 */
using System;
namespace Models
{
    public class ExecutionHistory
    {
        public string Type { get; set; }
        public string Message { get; set; }
        public DateTime DateTime { get; set; }
    }
}
