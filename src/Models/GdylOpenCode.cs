/*
 * JSON reply shape for the gdyl-style open codes: the next issue in OddsRestrict and the past
 * draws in OldIssues.
 */
using System.Collections.Generic;

namespace Models
{
    public class GdylOpenCode
    {
        public GdylOddsRestrict OddsRestrict { get; set; }
        public List<GdylOldIssue> OldIssues { get; set; }
    }

    public class GdylOddsRestrict
    {
        public string SerialNumber { get; set; }
    }

    public class GdylOldIssue
    {
        public string GameSerialNumber { get; set; }
        public string GameWinningNumber { get; set; }
    }
}
