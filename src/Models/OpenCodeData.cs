/*
 * One drawings entry, with the following issue nested in next.
 */
namespace Models
{
    public class OpenCodeData
    {
        public string issue { get; set; }
        public string opencode { get; set; }
        public OpenCodeData next { get; set; }
    }
}
