using IntelligentPlanning;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Utility;
using Xunit;
using 奇亿挂机软件;
using static IntelligentPlanning.ConfigurationStatus;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// TaskRunner as the start joins it, against replies served on 127.0.0.1 (the platform address in
/// this project's App.config).
/// </summary>
public class TaskRunnerTests
{
    /// <summary>
    /// Today's date as yyyy-MM-dd. It is the prefix expected on PK10 records whose issue has no
    /// entry in pk10ExpectDates.
    /// </summary>
    private static readonly string Today = DateTime.Now.ToString("yyyy-MM-dd");

    /// <summary>
    /// xUnit builds a new instance for every test, so this reset runs before each one. Deleting the
    /// data directory removes history and store files left by an earlier test.
    /// </summary>
    public TaskRunnerTests()
    {
        AppConfig.appType = AppType.Normal;
        AppConfig.importLines.Clear();
        AppConfig.openCodeFailed = AppConfig.downloadHistory = AppConfig.historyDownloaded = AppConfig.importLinesRead = false;
        AppConfig.pk10ExpectDates.Clear();
        AppStatus.WarnMessage = null;
        AppStatus.ErrorMessage.Clear();
        AppHelpers.NextExpect = "";
        if (Directory.Exists(AppHelpers.GetDataDirectory()))
        {
            Directory.Delete(AppHelpers.GetDataDirectory(), true);
        }
        Directory.CreateDirectory(AppHelpers.GetDataDirectory());
    }

    /// <summary>
    /// count draws, newest first, from issue prefix + newest down.
    /// </summary>
    private static List<string[]> Draws(string prefix, int newest, int count, string code)
    {
        // For example, Draws("", 1020, 3, c) gives issues 1020, 1019 and 1018, each with code c. A
        // prefix is put in front of each number, so "X-" gives "X-1020".
        return Enumerable.Range(0, count).Select(i => new[] { prefix + (newest - i), code }).ToList();
    }

    private static string Gdyl(string next, IEnumerable<string[]> draws)
    {
        // UserReturnPoint is always 5. The tests using this shape expect Prize 1950 for gdyl and
        // 1900 for lgzx from the same reply.
        return JsonConvert.SerializeObject(new { OddsRestrict = new { SerialNumber = next }, UserReturnPoint = 5, OldIssues = draws.Select(d => new { GameSerialNumber = d[0], GameWinningNumber = d[1] }) });
    }

    private static string Xhui(string next, IEnumerable<string[]> draws)
    {
        return JsonConvert.SerializeObject(new { CurrentIssue = new { SerialNumber = next }, OldIssues = draws.Select(d => new { SerialNumber = d[0], WinningNumber = d[1] }) });
    }

    private static string Fbao(string next, IEnumerable<string[]> draws)
    {
        // now_cycle_id is fixed at "77", which the Fbao test expects as the platform's ExpectID.
        // Each draw's code is split on commas into the game_result array.
        var cycle = new { now_cycle_id = "77", now_cycle_value = next, last_cycle_value = "", last_cycle_game_result = new string[0] };
        return JsonConvert.SerializeObject(new { data = new { LotteryGame = new { lottery_cycle_now = cycle, lottery_result_history = draws.Select(d => new { cycle_value = d[0], game_result = d[1].Split(','), open_time = "" }) } } });
    }

    /// <summary>
    /// A new, logged-in instance in the platform's AppConfig field.
    /// </summary>
    private static PTBase Fresh(ref PTBase platform)
    {
        // The ref stores the new instance in the AppConfig field itself, for example Fresh(ref
        // AppConfig.gdyl), so later lookups of that field see it. Only PTName is copied, and the
        // login flag is set without any login request.
        platform = new PTBase { PTName = platform.PTName, PTLoginStatus = true };
        return platform;
    }

    private static TaskRunner Runner(PTBase platform, LotteryType type, int requiredCount = 20, int maxRecords = 100)
    {
        // By default requiredCount is 20 and maxRecords is 100. Every call gets a new
        // ProgressGate, whose listShown starts false.
        return new TaskRunner(new ProgressGate(), type, platform, requiredCount, maxRecords);
    }

    private static void WriteHistory(LotteryType type, params string[] lines)
    {
        // The text history lives in the data directory as the lottery code plus ".txt", for
        // example CQSSC.txt, and the lines are written in the order given.
        File.WriteAllLines(AppHelpers.GetDataDirectory() + AppHelpers.GetLotteryCode(type) + ".txt", lines);
    }

    [Fact]
    public void GdylStoresEveryDrawNewestFirstWithTheNextIssue()
    {
        List<string[]> draws = Draws("", 1020, 20, "1,2,3,4,5");
        // The head entry is the next issue, 1021, with an empty code. The assertions expect it to
        // be left out, so twenty records remain, 1020 down to 1001.
        draws.Insert(0, new[] { "1021", "" });
        using (TestServer server = new TestServer(r => Gdyl("1021", draws)))
        {
            TaskRunner runner = Runner(Fresh(ref AppConfig.gdyl), LotteryType.CQSSC);
            Assert.True(runner.FetchAndStore());
            // The id in the path and body is the LotteryType's number, 0 for CQSSC, from
            // PTBase.GetBetsLotteryID. The /pt part comes from the PlatformUrl setting, from which
            // GetLine builds every address.
            Assert.Equal("POST /pt/opencode/0 lotteryGameId=0", server.Requests.Single());
            Assert.Equal(20, runner.Records.Count);
            // Issue and code are joined by a tab, and this group loses its commas: "1,2,3,4,5"
            // becomes "12345".
            Assert.Equal("1020\t12345", runner.Records[0]);
            Assert.Equal("1001\t12345", runner.Records[19]);
            Assert.Equal(runner.Records, AppHelpers.ReadLines(runner.Context.FilePath));
            Assert.Equal("1021", AppHelpers.NextExpect);
            Assert.Equal("1950", runner.Platform.Prize);
        }
    }

    [Fact]
    public void SundTakesIssuesWithoutSeparatorAndKeeps11X5Commas()
    {
        string reply = JsonConvert.SerializeObject(new { data = Draws("20261215-", 120, 20, "01,02,03,04,05").Select(d => new { n = d[0], o = d[1] }) });
        using (TestServer server = new TestServer(r => reply))
        {
            TaskRunner runner = Runner(Fresh(ref AppConfig.sund), LotteryType.GD11X5);
            Assert.True(runner.FetchAndStore());
            // This platform posts a JSON body with the lottery id, 1 for GD11X5.
            Assert.Equal("POST /pt/opencode/1 {\"data\":1}", server.Requests.Single());
            Assert.Equal(20, runner.Records.Count);
            // The issue is expected without its dash, while the 11选5 code keeps its commas.
            Assert.Equal("20261215120\t01,02,03,04,05", runner.Records[0]);
        }
    }

    [Fact]
    public void FdylTakesTheNextIssueAndDatesPK10Lines()
    {
        // Only issue 1001 has a date, so the newest record is expected to carry today's date
        // instead.
        AppConfig.pk10ExpectDates["1001"] = "2026-01-02";
        string drawings = JsonConvert.SerializeObject(new[] { new { issue = "1020", opencode = "01,02", next = new { issue = "1021" } } });
        string index = JsonConvert.SerializeObject(Draws("", 1020, 20, "10,09,08,07,06,05,04,03,02,01").Select(d => new { issue = d[0], opencode = d[1] }));
        // The reply is chosen by path: /drawings gives the entry with the next issue, and any
        // other path gives the draw list.
        using (TestServer server = new TestServer(r => r.Contains("/drawings") ? drawings : index))
        {
            // Runs the hryl instance. Both requests are expected as GETs with empty bodies, first
            // drawings and then the open codes, with id 2 for PK10.
            TaskRunner runner = Runner(Fresh(ref AppConfig.hryl), LotteryType.PK10);
            Assert.True(runner.FetchAndStore());
            Assert.Equal(new[] { "GET /pt/api/v1/lotteries/ids=2/drawings ", "GET /pt/opencode/2 " }, server.Requests);
            Assert.Equal(20, runner.Records.Count);
            // PK10 records start with a date and a space and keep their commas.
            Assert.Equal(Today + " 1020\t10,09,08,07,06,05,04,03,02,01", runner.Records[0]);
            Assert.Equal("2026-01-02 1001\t10,09,08,07,06,05,04,03,02,01", runner.Records[19]);
            Assert.Equal("1021", AppHelpers.NextExpect);
        }
    }

    [Fact]
    public void FbaoGroupJoinsResultsAndReadsUpDownAsAChange()
    {
        // The server answers by game_id: 6, the BNBTCUPDOWN number, gets draws with the result
        // pair -1.5 and 300, and any other id gets five-digit codes.
        using (TestServer server = new TestServer(r => r.Contains("\"game_id\":6") ? Fbao("2001", Draws("", 2000, 20, "-1.5,300")) : Fbao("1021", Draws("", 1020, 20, "1,2,3,4,5"))))
        {
            TaskRunner runner = Runner(Fresh(ref AppConfig.shyl), LotteryType.CQSSC);
            Assert.True(runner.FetchAndStore());
            // For CQSSC the request is a GraphQL query with game_id 0 and row_count 20.
            Assert.Contains("\"variables\":{\"game_id\":0,\"row_count\":20}", server.Requests[0]);
            Assert.Contains("query GetLotteryCycle($game_id: Int!, $row_count: Int) {", server.Requests[0]);
            Assert.Equal(20, runner.Records.Count);
            Assert.Equal("1020\t12345", runner.Records[0]);
            Assert.Equal("1021", AppHelpers.NextExpect);
            Assert.Equal("77", runner.Platform.ExpectID);

            // The same shyl instance is reused without Fresh, so its login and ExpectID carry over
            // to the second lottery.
            runner = Runner(AppConfig.shyl, LotteryType.BNBTCUPDOWN);
            Assert.True(runner.FetchAndStore());
            // Only the start of the record is checked: the issue, a tab, 跌, the first value to two
            // decimals, then "(-0.5".
            Assert.StartsWith("2000\t跌 -1.50(-0.5", runner.Records[0]);
        }
    }

    [Fact]
    public void XhuiGroupKeepsRacingCommasAndTakesTheCurrentIssue()
    {
        using (TestServer server = new TestServer(r => Xhui("1021", Draws("", 1020, 20, "01,02,03,04,05,06,07,08,09,10"))))
        {
            TaskRunner runner = Runner(Fresh(ref AppConfig.lszx), LotteryType.XYFT);
            Assert.True(runner.FetchAndStore());
            // This group posts a JSON body asking for 20 old issues, with id 3 for XYFT, and keeps
            // the racing codes' commas.
            Assert.Equal("POST /pt/opencode/3 {\"OldIssueLength\":20}", server.Requests.Single());
            Assert.Equal(20, runner.Records.Count);
            Assert.Equal("1020\t01,02,03,04,05,06,07,08,09,10", runner.Records[0]);
            Assert.Equal("1021", AppHelpers.NextExpect);
        }
    }

    [Fact]
    public void LgzxShapesIssuesAndCodesAndSetsThePrize()
    {
        List<string[]> draws = Draws("20261215-", 120, 20, "1,2,3");
        // OddsRestrict carries an empty SerialNumber here. The platform's Expect is expected to
        // come from this head entry with its dash removed.
        draws.Insert(0, new[] { "20261215-121", "" });
        using (TestServer server = new TestServer(r => Gdyl("", draws)))
        {
            TaskRunner runner = Runner(Fresh(ref AppConfig.lgzx), LotteryType.FC3D);
            Assert.True(runner.FetchAndStore());
            Assert.Equal("POST /pt/opencode/4 lotteryGameId=4", server.Requests.Single());
            Assert.Equal(20, runner.Records.Count);
            // FC3D codes lose their commas: "1,2,3" becomes "123".
            Assert.Equal("20261215120\t123", runner.Records[0]);
            Assert.Equal("20261215101\t123", runner.Records[19]);
            Assert.Equal("20261215121", runner.Platform.Expect);
            Assert.Equal("1900", runner.Platform.Prize);
        }
    }

    [Fact]
    public void LgzxVrEntersTheHallAndReadsTheToken()
    {
        // The page puts a hidden __RequestVerificationToken input ahead of the JSON, and its value
        // is expected as the platform's Token.
        string page = "<input name=\"__RequestVerificationToken\" type=\"hidden\" value=\"tok\" />" + Gdyl("", Draws("20261215-", 120, 20, "01,02,03,04,05,06,07,08,09,10"));
        using (TestServer server = new TestServer(r => r.Contains("/vr/login/") ? "OK" : page))
        {
            TaskRunner runner = Runner(Fresh(ref AppConfig.lgzx), LotteryType.VRSC);
            Assert.True(runner.FetchAndStore());
            // VRSC counts as VR, so the runner first GETs /vr/login/5 through VRWebLoginMain and
            // then fetches the open codes by GET, not POST.
            Assert.Equal(new[] { "GET /pt/vr/login/5 ", "GET /pt/opencode/5 " }, server.Requests);
            Assert.Equal(20, runner.Records.Count);
            // Unlike XYFT in the xhui group, the racing code here loses its commas.
            Assert.Equal("20261215120\t01020304050607080910", runner.Records[0]);
            Assert.Equal("tok", runner.Platform.Token);
        }
    }

    [Fact]
    public void TextHistoryIsLoadedAtStartAndWrittenTrimmedToMaxRecords()
    {
        WriteHistory(LotteryType.CQSSC, "1018\t11111", "1017\t11111", "1016\t11111");
        using (TestServer server = new TestServer(r => Xhui("1021", Draws("", 1020, 4, "1,1,1,1,1"))))
        {
            // maxRecords is 4. The three stored lines load at construction, and the reply of four
            // draws, fewer than requiredCount 20, still succeeds.
            TaskRunner runner = Runner(Fresh(ref AppConfig.xhui), LotteryType.CQSSC, 20, 4);
            Assert.Equal(3, runner.Records.Count);
            Assert.True(runner.FetchAndStore());
            // The reply 1020 to 1017 overlaps the stored 1018 and 1017. The merged history, 1020
            // down to 1016, is cut to the newest four, and the file matches it.
            string[] expected = { "1020\t11111", "1019\t11111", "1018\t11111", "1017\t11111" };
            Assert.Equal(expected, runner.Records);
            Assert.Equal(expected, AppHelpers.ReadLines(runner.Context.FilePath));
        }
    }

    [Fact]
    public void OpenDataSeedsTheStoreAppendsNewLinesAndReadsTheNewestTenBack()
    {
        AppConfig.appType = AppType.OpenData;
        WriteHistory(LotteryType.CQSSC, "1002\t22222", "1001\t11111");
        List<string[]> draws = Draws("", 1014, 12, "3,3,3,3,3");
        draws.Add(new[] { "1002", "2,2,2,2,2" });
        using (TestServer server = new TestServer(r => Xhui("1015", draws)))
        {
            TaskRunner runner = Runner(Fresh(ref AppConfig.ddyl), LotteryType.CQSSC);
            // With no store file yet, building the runner copies the two text-history lines into
            // the store. The store keeps them oldest first, so GetLatest, which reverses the
            // lines, gives 1002 and then 1001.
            Assert.Equal(2, runner.CachedCount);
            Assert.Equal(new[] { "1002\t22222", "1001\t11111" }, ResultStore.GetLatest("CQSSC", 10));
            Assert.True(runner.FetchAndStore());
            // The twelve new draws, 1014 to 1003, are appended, but 1002 is already stored and is
            // not: 2 + 12 = 14.
            Assert.Equal(14, runner.CachedCount);
            Assert.Equal(14, ResultStore.GetCount("CQSSC"));
            // Records hold only the newest ten read back from the store, 1014 down to 1005,
            // although maxRecords is 100.
            Assert.Equal(10, runner.Records.Count);
            Assert.Equal("1014\t33333", runner.Records[0]);
            Assert.Equal("1005\t33333", runner.Records[9]);
            Assert.Equal("1015", runner.LastExpect);
        }
    }

    [Fact]
    public void QueuedLinesReplaceTheHistoryBeforeAnyRequest()
    {
        // Queued lines are given oldest first and expected back newest first. No TestServer runs
        // here, so the run is expected to succeed without any request.
        AppConfig.importLines.AddRange(new[] { "1001\t11111", "1002\t22222" });
        TaskRunner runner = Runner(Fresh(ref AppConfig.gdyl), LotteryType.CQSSC);
        Assert.True(runner.FetchAndStore());
        Assert.Equal(new[] { "1002\t22222", "1001\t11111" }, runner.Records);
        Assert.Equal(runner.Records, AppHelpers.ReadLines(runner.Context.FilePath));
        Assert.Empty(AppConfig.importLines);
        Assert.True(AppConfig.importLinesRead);
    }

    [Fact]
    public void LoggedOutPlatformStillSavesTheHistoryOutsideOpenData()
    {
        WriteHistory(LotteryType.CQSSC, "1001\t11111", "1002\t22222");
        // A new PTBase is not logged in. Outside OpenData the history is still written back,
        // newest first, and the run succeeds; in OpenData the same runner returns false.
        TaskRunner runner = Runner(new PTBase(), LotteryType.CQSSC);
        Assert.True(runner.FetchAndStore());
        Assert.Equal(new[] { "1002\t22222", "1001\t11111" }, AppHelpers.ReadLines(runner.Context.FilePath));
        AppConfig.appType = AppType.OpenData;
        Assert.False(runner.FetchAndStore());
    }

    [Fact]
    public void RefreshViewShowsTheHistoryInTheMainWindow()
    {
        ProgressGate progressGate = new ProgressGate();
        Launcher.MainForm = new FormMain(progressGate);
        // Reading Handle creates the window handle without showing the form.
        Assert.NotEqual(IntPtr.Zero, Launcher.MainForm.Handle);
        AppConfig.importLines.AddRange(new[] { "1001\t11111", "1002\t22222" });
        AppHelpers.NextExpect = "1003";
        AppStatus.WarnMessage = "warn";
        TaskRunner runner = new TaskRunner(progressGate, LotteryType.CQSSC, new PTBase(), 20, 100);
        Assert.True(runner.RefreshView());
        Assert.Equal(new object[] { "1002\t22222", "1001\t11111" }, Launcher.MainForm.ListHistory.Items.Cast<object>());
        // The expected status line has the lottery name, the count handed to the callback (-1 in
        // this run), the next issue and the warning, in the layout FormMain.RefreshList gives
        // them.
        Assert.Equal("重庆时时彩  -1  下期 1003  warn", Launcher.MainForm.LabelStatus.Text);
        Assert.True(progressGate.IsListShown());
        Launcher.MainForm.Dispose();
    }

    [Fact]
    public void MainWindowShowsTheWarningWithinOnePollWhileNoRefreshSucceeds()
    {
        // This is set before the form is built, because FormMain reads it once when creating its
        // warning timer.
        AppInfo.OpenCodeInterval = 100;
        ProgressGate progressGate = new ProgressGate();
        Launcher.MainForm = new FormMain(progressGate);
        Assert.NotEqual(IntPtr.Zero, Launcher.MainForm.Handle);
        using (TestServer server = new TestServer(r => "") { Status = 403 })
        {
            TaskRunner runner = new TaskRunner(progressGate, LotteryType.CQSSC, Fresh(ref AppConfig.gdyl), 20, 100);
            Assert.False(runner.RefreshView());
        }
        DateTime poll = DateTime.Now.AddMilliseconds(AppInfo.OpenCodeInterval * 3);
        // DoEvents pumps this thread's messages so the WinForms timer can tick, waiting for at
        // most three intervals.
        while (Launcher.MainForm.LabelStatus.Text == "" && DateTime.Now < poll)
        {
            Application.DoEvents();
        }
        // The 403 warning reaches the label through the timer alone, since no list was shown and
        // progressGate stays unset.
        Assert.Equal("平台开奖返回403，请联系平台客服确认。", Launcher.MainForm.LabelStatus.Text);
        Assert.False(progressGate.IsListShown());
        Launcher.MainForm.Dispose();
        // Set back because AppInfo is shared by later tests.
        AppInfo.OpenCodeInterval = 8000;
    }

    [Fact]
    public void BatchWithoutOverlapResetsOnlyWhenLargeEnoughOrNotTheNextIssue()
    {
        WriteHistory(LotteryType.CQSSC, "1010\t11111");
        string reply = "";
        using (TestServer server = new TestServer(r => reply))
        {
            TaskRunner runner = Runner(Fresh(ref AppConfig.qiyi), LotteryType.CQSSC, 3);
            // requiredCount is 3. Issue 1011 directly follows the stored 1010 and is added.
            reply = Xhui("1012", Draws("", 1011, 1, "1,1,1,1,1"));
            Assert.True(runner.FetchAndStore());
            Assert.Equal(new[] { "1011\t11111", "1010\t11111" }, runner.Records);

            reply = Xhui("1014", Draws("", 1013, 1, "1,1,1,1,1"));
            // A lone 1013 is expected to replace the history.
            Assert.True(runner.FetchAndStore());
            Assert.Equal(new[] { "1013\t11111" }, runner.Records);

            reply = Xhui("1017", Draws("", 1016, 2, "1,1,1,1,1"));
            // The draws 1016 and 1015 are refused, and the history is kept.
            Assert.False(runner.FetchAndStore());
            Assert.Equal(new[] { "1013\t11111" }, runner.Records);

            reply = Xhui("1020", Draws("", 1019, 3, "1,1,1,1,1"));
            // Three draws, as many as requiredCount, replace the history.
            Assert.True(runner.FetchAndStore());
            Assert.Equal(new[] { "1019\t11111", "1018\t11111", "1017\t11111" }, runner.Records);
        }
    }

    [Theory]
    [InlineData(LotteryType.CQSSC, "1,2,3,4,5", "12345", "1,2,3,4|1,2,a,4,5|1,2,3,4,5,6")]
    [InlineData(LotteryType.FC3D, "1,2,3", "123", "1,2|1,2,3,4")]
    [InlineData(LotteryType.GD11X5, "01,02,03,04,05", "01,02,03,04,05", "01,02,03,04|1,2,3,4,5")]
    [InlineData(LotteryType.XYFT, "01,02,03,04,05,06,07,08,09,10", "01020304050607080910", "01,02,03,04,05,06,07,08,09|1,2,3,4,5,6,7,8,9,10")]
    public void ValidatingFetchKeepsOnlyCodesOfTheGroupsShape(LotteryType type, string good, string stored, string bad)
    {
        // The bad codes take issues 1020 downward and the good code issue 1001. For CQSSC, for
        // example, the bad codes have four digits, a letter, or six digits.
        List<string[]> draws = bad.Split('|').Select((code, i) => new[] { (1020 - i).ToString(), code }).ToList();
        draws.Add(new[] { "1001", good });
        using (TestServer server = new TestServer(r => Gdyl("1021", draws)))
        {
            // requiredCount is 1, so the single good draw is enough. It is expected to be stored
            // in its group's form, and XYFT loses its commas on this platform.
            TaskRunner runner = Runner(Fresh(ref AppConfig.lgzx), type, 1);
            Assert.True(runner.FetchAndStore());
            Assert.Equal("1001\t" + stored, runner.Records.Single());
        }
    }

    [Fact]
    public void BrokenRepliesLogInAgainAfterTheCount()
    {
        AppConfig.accountData.PTID = "u";
        AppConfig.accountData.PTW = "p w";
        using (TestServer server = new TestServer(r => r.Contains("/login") ? "OK" : "{\"Message\":\"请重新登录\"}"))
        {
            TaskRunner runner = Runner(Fresh(ref AppConfig.lgzx), LotteryType.CQSSC);
            for (int i = 0; i < 9; i++)
            {
                // Each reply contains 请重新登录, so each run fails. Nine failures are expected to send
                // no login request.
                Assert.False(runner.FetchAndStore());
            }
            Assert.DoesNotContain(server.Requests, r => r.Contains("/login"));
            runner.Platform.reloginFailed = true;
            Assert.False(runner.FetchAndStore());
            // The tenth failure is expected to post the login, with the space in the password
            // escaped as %20 by Uri.EscapeDataString, and its OK reply clears reloginFailed.
            Assert.Equal("POST /pt/login username=u&password=p%20w", server.Requests.Last());
            Assert.False(runner.Platform.reloginFailed);
        }
    }

    [Fact]
    public void ForbiddenReplyBecomesTheWarning()
    {
        using (TestServer server = new TestServer(r => "") { Status = 403 })
        {
            TaskRunner runner = Runner(Fresh(ref AppConfig.gdyl), LotteryType.CQSSC);
            // HttpHelper raises the 403 as a WebException. The test expects it turned into the
            // warning text and exactly one error entry of type 开奖失败.
            Assert.False(runner.FetchAndStore());
            Assert.Equal("平台开奖返回403，请联系平台客服确认。", AppStatus.WarnMessage);
            Assert.Equal("开奖失败", AppStatus.ErrorMessage.Single().Type);
        }
    }

    [Fact]
    public void BulkDownloadPagesTheOpenCodeServiceUntilItsTotalAndKeepsTheDraws()
    {
        AppConfig.appType = AppType.OpenData;
        AppConfig.accountData.Configuration.LotteryMapping["CQSSC"] = "ssc";
        AppConfig.downloadHistory = true;
        // The server reads the page number from the character before the request's trailing space,
        // so page n yields issue 1021 - n. Any key other than ssc gets the encoded "-1".
        using (TestServer server = new TestServer(r => !r.Contains("/api/opencode/") ? Fbao("1021", Draws("", 1020, 20, "1,2,3,4,5"))
            : r.Contains("/ssc/") ? ZipHelper.Encoder(JsonConvert.SerializeObject(new { total = 3, current = r[r.Length - 2] - '0', Data = new[] { new { issue = (1021 - (r[r.Length - 2] - '0')).ToString(), code = "1,2,3,4,5" } } }))
            : ZipHelper.Encoder("-1")))
        {
            TaskRunner runner = Runner(Fresh(ref AppConfig.fbao), LotteryType.CQSSC);
            Assert.True(runner.FetchAndStore());
            // The first request carries 2000 and page 1. After the reply reports total 3, pages 2
            // and 3 carry 3, and only then is the platform asked.
            Assert.Equal(new[] { "GET /api/opencode/ssc/2000/1 ", "GET /api/opencode/ssc/3/2 ", "GET /api/opencode/ssc/3/3 " }, server.Requests.Take(3));
            Assert.Equal("POST /pt/opencode/0", server.Requests[3].Substring(0, 19));
            // Records and the store hold just the three downloaded draws, even though the platform
            // reply that follows lists twenty.
            Assert.Equal(new[] { "1020\t12345", "1019\t12345", "1018\t12345" }, runner.Records);
            Assert.Equal(3, ResultStore.GetCount("CQSSC"));
            Assert.Equal(3, runner.CachedCount);
            Assert.False(AppConfig.downloadHistory);
            Assert.True(AppConfig.historyDownloaded);
            Assert.False(AppConfig.openCodeFailed);

            // A key the server answers with "-1" is expected to set openCodeFailed, while the run
            // still returns true.
            AppConfig.accountData.Configuration.LotteryMapping["CQSSC"] = "none";
            AppConfig.downloadHistory = true;
            Assert.True(runner.FetchAndStore());
            Assert.True(AppConfig.openCodeFailed);
        }
    }
}
