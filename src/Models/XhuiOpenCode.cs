/*
 * JSON reply shape for the xhui-style open codes: the current issue plus the past draws in
 * OldIssues.
 */
using System.Collections.Generic;

namespace Models
{
    public class XhuiOpenCode
    {
        public OldIssue CurrentIssue { get; set; }
        public List<OldIssue> OldIssues { get; set; }
    }

    public class OldIssue
    {
        public string SerialNumber { get; set; }
        public string WinningNumber { get; set; }
    }
}
