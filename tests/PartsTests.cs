/*
 * Exercises helper classes directly: a ZipHelper round trip and its rejection of malformed input,
 * ListHelper's sequence, WebLogAgent's posts to a TestServer, and FormQiHao's caption. The log
 * test waits up to ten seconds for three requests, then half a second more so that any extra post
 * would appear before the sorted comparison.
 */
using System;
using System.Linq;
using System.Threading;
using Utility;
using WebLog;
using Xunit;
using 奇亿挂机软件;

/// <summary>
/// The public parts that nothing else in this version calls, run as a user of them would.
/// </summary>
public class PartsTests
{
    [Fact]
    public void ZipHelperGivesTheTextBackAndRejectsOddHex()
    {
        string text = "开奖 1001\t1,2,3,4,5";
        Assert.Equal(text, ZipHelper.Decoder(ZipHelper.Encoder(text)));
        Assert.Throws<ArgumentException>(() => ZipHelper.Decoder("ABC"));
    }

    [Fact]
    public void GenSequenceListCountsFromStartToEnd()
    {
        // Both ends are included, so 3 to 5 gives three entries.
        Assert.Equal(new[] { "3", "4", "5" }, ListHelper.GenSequenceList(3, 5));
    }

    [Fact]
    public void WebLogAgentPostsEachLevelAndNothingForAnEmptyMessage()
    {
        using (TestServer server = new TestServer(r => "ok"))
        {
            WebLogAgent.ProductName = "t";
            // An empty message is expected to post nothing, which is why only three requests are
            // awaited.
            WebLogAgent.Info("");
            WebLogAgent.Info("i");
            WebLogAgent.Warn("w");
            WebLogAgent.Error("e");
            for (int i = 0; i < 100 && server.Requests.Count < 3; i++)
            {
                Thread.Sleep(100);
            }
            Thread.Sleep(500);
            // The common prefix is stripped and the rest sorted, since the posts may arrive in any
            // order. The tag is "pcbot-" followed by ProductName.
            Assert.Equal(new[] { "error\",\"tag\":\"pcbot-t\",\"msg\":\"e\"}", "info\",\"tag\":\"pcbot-t\",\"msg\":\"i\"}", "warn\",\"tag\":\"pcbot-t\",\"msg\":\"w\"}" },
                server.Requests.Select(r => r.Replace("POST /log {\"projectName\":\"pcbot\",\"level\":\"", "")).OrderBy(r => r));
        }
    }

    [Fact]
    public void FormQiHaoSetsItsCaptionOnLoad()
    {
        using (FormQiHao form = new FormQiHao())
        {
            form.Show();
            Assert.Equal("期号 - CXGGJ 2.84", form.Text);
        }
    }
}
