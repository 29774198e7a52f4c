/*
 * Holds a page of draw results: totals, a current value, and Data entries each carrying an issue,
 * time and code string.
 */
using System;
using System.Collections.Generic;

namespace Models
{
    public class OpenCode
    {
        public int total { get; set; }
        public int current { get; set; }
        public IEnumerable<Data> Data { get; set; }
    }

    public class Data
    {
        public string issue { get; set; }
        public DateTime lotterytime { get; set; }
        public string code { get; set; }
    }
}
