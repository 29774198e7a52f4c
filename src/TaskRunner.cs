/*
 * Keeps the draw history for one lottery on one betting platform and refreshes it on each poll.
 * FetchAndStore drives a cycle. FetchNewRecords picks a platform-specific fetcher by comparing
 * Platform with the shared instances in AppConfig. The fetcher parses "issue<TAB>code" lines into
 * a batch, stops at the first line already in Records, and AppendNewRecords merges the batch into
 * Records and NewRecords. The history is then sorted newest first, cut to MaxRecords and written
 * either to a text file or, in OpenData mode, to ResultStore. Several fetchers also advance
 * Platform.Expect and AppHelpers.NextExpect, and RefreshView hands the result to the main window.
 */
using IntelligentPlanning;
using Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using static IntelligentPlanning.ConfigurationStatus;

internal class TaskRunner
{
    /// <summary>
    /// Consulted only when a fetched batch reaches a record already known; IsListShown then decides
    /// whether an empty batch still counts as success.
    /// </summary>
    private ProgressGate progressGate;

    public LotteryContext Context;

    /// <summary>
    /// Number of records in ResultStore for this lottery in OpenData mode. It is -1 until
    /// LoadRecords reads it, grows by one per line in AppendNewRecords, and is set to 0 when
    /// CheckResetNeeded wipes the history; it is also passed to the main window.
    /// </summary>
    public int CachedCount = -1;

    public LotteryType LotteryKind;

    /// <summary>
    /// History as "issue&lt;TAB&gt;code" lines (PK10 lines carry a date prefix from FormatRecord);
    /// after FetchAndStore it is ordered newest first, so index 0 is the latest draw.
    /// </summary>
    public List<string> Records = new List<string>();

    /// <summary>
    /// Only the lines added during the current FetchAndStore call; cleared at its start and used in
    /// OpenData mode to append just those lines to ResultStore.
    /// </summary>
    public List<string> NewRecords = new List<string>();

    /// <summary>
    /// Batch size at which a fetch that found no overlap with Records replaces the whole history; 0
    /// turns that reset off.
    /// </summary>
    public int RequiredCount = 0;

    /// <summary>
    /// Upper bound on Records after each successful fetch; older lines beyond it are dropped.
    /// </summary>
    public int MaxRecords = 0;

    public PTBase Platform;

    public bool HasLastExpect = false;

    /// <summary>
    /// Issue of the newest stored draw in OpenData mode, set by UpdateLastExpect and cleared by
    /// ResetLastExpect.
    /// </summary>
    public string LastExpect = "";

    /// <summary>
    /// Paging state for GetOpenData: the next page to request and the page count the server last
    /// reported; FetchNewRecords puts them back to 1 and 2000 after a bulk download.
    /// </summary>
    public int DownLoadCount { get; set; } = 1;

    public int DownLoadTotal { get; set; } = 2000;

    /// <summary>
    /// LoadRecords runs last because it derives the file name and store key from LotteryKind, so
    /// the fields must be assigned first.
    /// </summary>
    public TaskRunner(ProgressGate progressGate, LotteryType lotteryType, PTBase platform, int requiredCount, int maxRecords)
    {
        this.progressGate = progressGate;
        LotteryKind = lotteryType;
        RequiredCount = requiredCount;
        MaxRecords = maxRecords;
        Platform = platform;
        Context = new LotteryContext();
        LoadRecords();
    }

    public void LoadRecords()
    {
        Context.DataDirectory = AppHelpers.GetDataDirectory();
        Context.LotteryCode = AppHelpers.GetLotteryCode(LotteryKind);
        // The path is plain concatenation, so GetDataDirectory has to return the directory with its
        // trailing separator; a code of "PK10" gives DataDirectory + "PK10.txt".
        Context.FilePath = Context.DataDirectory + Context.LotteryCode + ".txt";
        Context.LotteryName = AppHelpers.GetLotteryName(LotteryKind);
        if (!System.IO.Directory.Exists(Context.DataDirectory))
        {
            System.IO.Directory.CreateDirectory(Context.DataDirectory);
        }
        // In OpenData mode ResultStore holds the history and the text file only seeds it; in other
        // modes the text file is read here and rewritten by FetchAndStore.
        if (AppConfig.appType == AppType.OpenData)
        {
            CachedCount = ResultStore.GetCount(Context.LotteryCode);
            // A -1 from GetCount is handled as an empty store: an existing file is sorted and
            // copied into the store once, and CachedCount becomes its line count.
            if (CachedCount == -1)
            {
                if (System.IO.File.Exists(Context.FilePath))
                {
                    Records = AppHelpers.ReadLines(Context.FilePath);
                    Records.Sort();
                    ResultStore.Append(Records, Context.LotteryCode);
                    CachedCount = Records.Count;
                }
                else
                {
                    // With no file yet, an empty one is created and CachedCount starts at 0, as
                    // it would from that empty file.
                    System.IO.File.Create(Context.FilePath).Dispose();
                    CachedCount = 0;
                }
            }
            else
            {
                // The store already has data, so Records is filled from it with GetLatest instead
                // of from the file.
                Records = ResultStore.GetLatest(Context.LotteryCode, 10);
            }
        }
        else if (System.IO.File.Exists(Context.FilePath))
        {
            Records = AppHelpers.ReadLines(Context.FilePath);
        }
    }

    /// <summary>
    /// Fetches and, only on success, pushes Records, LotteryKind and CachedCount to the main window
    /// through refreshList. Control.Invoke runs the delegate on the UI thread and blocks
    /// until it returns, so the worker waits for the refresh.
    /// </summary>
    public bool RefreshView()
    {
        if (FetchAndStore())
        {
            Launcher.MainForm.Invoke(AppConfig.refreshList, new object[] { Records, LotteryKind, CachedCount });
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns true only when FetchNewRecords succeeded and no later step threw; every exception is
    /// swallowed and reported as false.
    /// </summary>
    public bool FetchAndStore()
    {
        try
        {
            NewRecords.Clear();
            if (FetchNewRecords())
            {
                // Sort then Reverse gives descending string order, newest issue at index 0, which
                // UpdateLastExpect and GetLatestSerial rely on. Ordering is by the whole line, so
                // issue numbers of unequal width do not sort numerically, and PK10 lines sort by
                // their date prefix first.
                Records.Sort();
                Records.Reverse();
                if (Records.Count > MaxRecords)
                {
                    // Removes from the tail, the oldest lines: with 12 lines and MaxRecords 10,
                    // indexes 11 and 10 go. A MaxRecords of 0 empties the list.
                    for (int num = Records.Count - 1; num >= MaxRecords; num--)
                    {
                        Records.RemoveAt(num);
                    }
                }
                UpdateLastExpect();
                if (AppConfig.appType == AppType.OpenData)
                {
                    // Only the new lines are appended to the store, in ascending order, and
                    // Records is then reloaded from it with GetLatest.
                    if (NewRecords.Count > 0)
                    {
                        NewRecords.Sort();
                        ResultStore.Append(NewRecords, Context.LotteryCode);
                        Records = ResultStore.GetLatest(Context.LotteryCode, 10);
                    }
                }
                else
                {
                    // Outside OpenData mode the whole trimmed list is written back to the file on
                    // every successful fetch.
                    AppHelpers.WriteLines(Context.FilePath, Records);
                }
                return true;
            }
        }
        catch
        {
        }
        return false;
    }

    /// <summary>
    /// Returns true when there is something to save: queued lines, a platform fetch that accepted a
    /// batch, or, outside OpenData mode while logged out, always, so FetchAndStore still sorts,
    /// trims and saves the current list.
    /// </summary>
    public bool FetchNewRecords()
    {
        // Lines queued in importLines take priority over any network call: Records is replaced by
        // CopyLines's result, the queue is emptied and importLinesRead is raised.
        if (AppConfig.importLines.Count > 0)
        {
            Records = AppHelpers.CopyLines(AppConfig.importLines);
            AppConfig.importLines.Clear();
            AppConfig.importLinesRead = true;
            return true;
        }
        if (Platform.PTLoginStatus)
        {
            // Platforms are told apart by reference equality with the instances kept in AppConfig;
            // a platform not matched here falls through to false.
            int tLotteryID = Convert.ToInt32(Platform.GetBetsLotteryID(LotteryKind));
            if (Platform == AppConfig.gdyl)
            {
                if (FetchGdylResults(tLotteryID))
                {
                    return true;
                }
            }
            else if (Platform == AppConfig.sund)
            {
                if (FetchSundResults(tLotteryID))
                {
                    return true;
                }
            }
            else if (Platform == AppConfig.fdyl || Platform == AppConfig.hryl)
            {
                if (FetchFdylResults(tLotteryID))
                {
                    return true;
                }
            }
            else if (Platform == AppConfig.fbao || Platform == AppConfig.shyl || Platform == AppConfig.wtyl || Platform == AppConfig.sjyl || Platform == AppConfig.mtyl)
            {
                if (AppConfig.downloadHistory)
                {
                    // GetOpenData returns true while more pages remain, so the loop walks the bulk
                    // source page by page with a one-second pause; it also ends on the first
                    // error.
                    while (GetOpenData(GetOpenDataUrl(), GetTuhaoPlusUrl()))
                    {
                        System.Threading.Thread.Sleep(1000);
                    }
                    // Afterwards the bulk flag is cleared, historyDownloaded set and paging reset to 1 and
                    // 2000; the downloaded lines stay in Records and NewRecords for the regular
                    // fetch and the save.
                    AppConfig.downloadHistory = false;
                    AppConfig.historyDownloaded = true;
                    DownLoadCount = 1;
                    DownLoadTotal = 2000;
                }
                if (FetchFbaoResults(tLotteryID))
                {
                    return true;
                }
            }
            else if (Platform == AppConfig.qiyi || Platform == AppConfig.ddyl || Platform == AppConfig.xhui || Platform == AppConfig.lszx)
            {
                if (FetchXhuiResults(tLotteryID))
                {
                    return true;
                }
            }
            else if (Platform == AppConfig.lgzx)
            {
                // Lgzx lotteries that CheckLotteryIsVR reports use a separate login and request
                // path.
                if (Platform.CheckLotteryIsVR(LotteryKind))
                {
                    if (FetchLgzxVrResults(tLotteryID))
                    {
                        return true;
                    }
                }
                else if (FetchLgzxResults(tLotteryID))
                {
                    return true;
                }
            }
        }
        else if (AppConfig.appType != AppType.OpenData)
        {
            // Outside OpenData mode a logged-out platform still counts as success.
            return true;
        }
        return false;
    }

    /// <summary>
    /// Downloads one page from the open-code service and merges it into Records; returns true only
    /// when the response parsed and the page just read is not the last.
    /// </summary>
    private bool GetOpenData(string openDataUrl, string tuhaoPlusUrl)
    {
        bool morePages = false;
        try
        {
            string uri = string.Empty;
            string key = string.Empty;
            if (AppConfig.accountData.Configuration.LotteryMapping.TryGetValue(Context.LotteryCode, out key))
            {
                uri = string.Format("{0}/api/opencode/{1}/{2}/{3}", AppInfo.OpenCodeUrl, key, DownLoadTotal, DownLoadCount);
            }
            string response = "";
            int timeout = 10000;
            if (AppConfig.historyDownloaded)
            {
                timeout = AppConfig.openCodeTimeoutAfterDownload;
            }
            HttpHelper.GetResponse(ref response, uri, "GET", string.Empty, openDataUrl, timeout, "UTF-8", true, false, "");
            // Without a mapping for this lottery code, uri and key stay empty and the response
            // is used without DecodeOpenData.
            if (!string.IsNullOrEmpty(key))
            {
                response = AppHelpers.DecodeOpenData(response, "FASHAO");
            }
            // An empty answer or "-1" ends paging; "-1" additionally raises openCodeFailed.
            if (response == "" || response == "-1")
            {
                if (response == "-1")
                {
                    AppConfig.openCodeFailed = true;
                }
                return false;
            }

            var page = JsonConvert.DeserializeObject<OpenCode>(response);
            // Paging advances from the server's own counters: current 4 of total 5 sets
            // DownLoadCount to 5 and returns true; current 5 sets it to 6, past the total, so
            // the loop stops.
            DownLoadCount = page.current + 1;
            DownLoadTotal = page.total;

            // Each draw becomes "issue<TAB>code" with commas removed, e.g. issue 1001 with code
            // "1,2,3,4,5" gives "1001\t12345".
            var lines = page.Data.Select(t => string.Format("{0}{1}{2}", t.issue, '\t', t.code.Replace(",", string.Empty)));
            foreach (var line in lines)
            {
                // List.Contains scans the whole list, so lines repeated across pages are skipped
                // at a cost linear in the size of Records for each line.
                if (!Records.Contains(line))
                {
                    Records.Add(line);
                    NewRecords.Add(line);
                    CachedCount++;
                }
            }
            if (DownLoadCount > DownLoadTotal)
            {
                morePages = false;
            }
            else
            {
                morePages = true;
            }
        }
        catch
        {
        }
        return morePages;
    }

    /// <summary>
    /// Fetches a VR lottery on Lgzx and needs VRWebLoginMain to succeed first. The flow matches
    /// FetchLgzxResults, except that the retry count and the decision to log in again come from
    /// GetRetryCount and ShouldRelogin, and Platform.Token is read from the value after
    /// "__RequestVerificationToken".
    /// </summary>
    private bool FetchLgzxVrResults(int lotteryId)
    {
        bool bAddData = false;
        // Counters are per call: ParsedCount counts valid codes seen, SavedCount the distinct new
        // ones collected.
        Context.SavedCount = 0;
        Context.ParsedCount = 0;
        // Batch of new lines. Only the keys are used, so a line met twice in one response is kept
        // once.
        Dictionary<string, string> batch = new Dictionary<string, string>();
        string response = "";
        try
        {
            if (!Platform.VRWebLoginMain(LotteryKind))
            {
                return false;
            }
            string indexCode = Platform.GetIndexCode(LotteryKind);
            string indexLine = Platform.GetIndexLine();
            HttpHelper.GetResponse(ref response, indexCode, "GET", string.Empty, indexLine, 10000, "UTF-8", true, false, "");
            string oldIssues = AppHelpers.GetTextBetween(response, "\"OldIssues\":", "}]", 0);
            int retryCount = GetRetryCount();
            // A missing body, a missing history section or CheckBreakConnect counts as a dropped
            // session; relogin is attempted only when ShouldRelogin agrees, and the call returns
            // false without touching Records.
            if (response == "" || oldIssues == "" || Platform.CheckBreakConnect(response))
            {
                if (ShouldRelogin())
                {
                    Platform.AgainLoginMain(LotteryKind, response, retryCount, false);
                }
                return false;
            }
            Platform.failCount = 0;
            Platform.Expect = AppHelpers.GetTextBetween(response, "GameSerialNumber\":\"", "\"", 0);
            // Expect is taken from the first GameSerialNumber in the response and passed through
            // FormatExpect, the same step applied to each issue below.
            Platform.Expect = AppHelpers.FormatExpect(Platform.Expect, LotteryKind);
            Platform.Token = AppHelpers.GetTextBetween(response, "value=\"", "\"", response.IndexOf("__RequestVerificationToken"));
            Dictionary<string, string> knownRecords = AppHelpers.ToLineDictionary(Records);
            bool noOverlap = true;
            // Splitting on "}," yields one piece per issue.
            string[] array = Microsoft.VisualBasic.Strings.Split(oldIssues, "},", -1, Microsoft.VisualBasic.CompareMethod.Binary);
            for (int i = 0; i < array.Length; i++)
            {
                string piece = array[i];
                string issue = AppHelpers.GetTextBetween(piece, "GameSerialNumber\":\"", "\"", 0);
                issue = AppHelpers.FormatExpect(issue, LotteryKind);
                string code = AppHelpers.TrimCode(AppHelpers.GetTextBetween(piece, "GameWinningNumber\":\"", "\"", 0));
                code = AppHelpers.RemoveSeparators(code, LotteryKind);
                // Racing-style lotteries, matched by name, get their code reshaped with
                // FormatPK10Code before validation.
                if (Context.LotteryName.Contains("PK10") || Context.LotteryName.Contains("赛车") || Context.LotteryName.Contains("游泳") || Context.LotteryName.Contains("快艇"))
                {
                    code = AppHelpers.FormatPK10Code(code);
                }
                if (IsValidOpenCode(code))
                {
                    string line = issue + "\t" + code;
                    line = FormatRecord(line);
                    Context.ParsedCount++;
                    // The first line already in Records ends the scan. bAddData becomes true when
                    // earlier lines were collected or, with an empty batch, when
                    // progressGate.IsListShown returns false; clearing noOverlap marks that overlap
                    // was found.
                    if (knownRecords.ContainsKey(line))
                    {
                        bAddData = !progressGate.IsListShown() || batch.Count > 0;
                        noOverlap = false;
                        break;
                    }
                    if (!batch.ContainsKey(line))
                    {
                        batch[line] = "";
                        Context.SavedCount++;
                    }
                }
            }
            // CheckResetNeeded only runs when no overlap was found; its effect comes through the
            // ref argument and its return value is not used.
            if (noOverlap)
            {
                CheckResetNeeded(batch, ref bAddData);
            }
        }
        catch
        {
        }
        // Runs whether or not the try body threw; with bAddData still false nothing is added.
        AppendNewRecords(bAddData, batch);
        return bAddData;
    }

    /// <summary>
    /// Lgzx fetch: posts the lottery id, takes the OldIssues array from the reply, and on a broken
    /// reply always calls AgainLoginMain with 10.
    /// </summary>
    private bool FetchLgzxResults(int lotteryId)
    {
        bool bAddData = false;
        Context.SavedCount = 0;
        Context.ParsedCount = 0;
        Dictionary<string, string> batch = new Dictionary<string, string>();
        string response = "";
        try
        {
            string indexCode = Platform.GetIndexCode(LotteryKind);
            string lotteryLine = Platform.GetLotteryLine(LotteryKind, false);
            string postdata = string.Format("lotteryGameId={0}", lotteryId);
            HttpHelper.GetResponse(ref response, indexCode, "POST", postdata, lotteryLine, 10000, "UTF-8", true, false, "");
            string oldIssues = AppHelpers.GetTextBetween(response, "\"OldIssues\":[", "]", 0);
            if (response == "" || oldIssues == "" || Platform.CheckBreakConnect(response))
            {
                Platform.AgainLoginMain(LotteryKind, response, 10, false);
                return false;
            }
            Platform.failCount = 0;
            Platform.Expect = AppHelpers.GetTextBetween(response, "GameSerialNumber\":\"", "\"", 0);
            Platform.Expect = AppHelpers.FormatExpect(Platform.Expect, LotteryKind);
            // Prize is derived once from UserReturnPoint: a value of 5 gives 1800 + 5 × 2 × 10 =
            // 1900. A non-numeric value throws inside the try, so that poll returns false.
            if (Platform.Prize == "")
            {
                string returnPoint = AppHelpers.GetTextBetween(response, "\"UserReturnPoint\":", ",", 0);
                Platform.Prize = (1800.0 + Convert.ToDouble(returnPoint) * 2.0 * 10.0).ToString();
            }
            Dictionary<string, string> knownRecords = AppHelpers.ToLineDictionary(Records);
            bool noOverlap = true;
            string[] array = Microsoft.VisualBasic.Strings.Split(oldIssues, "},", -1, Microsoft.VisualBasic.CompareMethod.Binary);
            for (int i = 0; i < array.Length; i++)
            {
                string piece = array[i];
                string issue = AppHelpers.GetTextBetween(piece, "GameSerialNumber\":\"", "\"", 0);
                issue = AppHelpers.FormatExpect(issue, LotteryKind);
                string code = AppHelpers.TrimCode(AppHelpers.GetTextBetween(piece, "GameWinningNumber\":\"", "\"", 0));
                code = AppHelpers.RemoveSeparators(code, LotteryKind);
                if (Context.LotteryName.Contains("PK10") || Context.LotteryName.Contains("飞艇"))
                {
                    code = AppHelpers.FormatPK10Code(code);
                }
                else if (Context.LotteryName.Contains("11选5"))
                {
                    code = AppHelpers.Format11X5Code(code);
                }
                if (IsValidOpenCode(code))
                {
                    string line = issue + "\t" + code;
                    line = FormatRecord(line);
                    Context.ParsedCount++;
                    if (knownRecords.ContainsKey(line))
                    {
                        bAddData = !progressGate.IsListShown() || batch.Count > 0;
                        noOverlap = false;
                        break;
                    }
                    if (!batch.ContainsKey(line))
                    {
                        batch[line] = "";
                        Context.SavedCount++;
                    }
                }
            }
            if (noOverlap)
            {
                CheckResetNeeded(batch, ref bAddData);
            }
        }
        catch (WebException ex)
        {
            // A 403 from the platform is recorded in AppStatus.ErrorMessage and shown as the
            // warning; other web errors leave no trace.
            if (ex.Response != null && ((HttpWebResponse)ex.Response).StatusCode == HttpStatusCode.Forbidden)
            {
                string errorMsg = "平台开奖返回403，请联系平台客服确认。";
                AppStatus.ErrorMessage.Add(new ExecutionHistory
                {
                    Type = "开奖失败",
                    Message = errorMsg,
                    DateTime = DateTime.Now
                });
                AppStatus.WarnMessage = errorMsg;
            }
        }
        catch
        {
        }
        AppendNewRecords(bAddData, batch);
        return bAddData;
    }

    /// <summary>
    /// Gdyl fetch, like FetchLgzxResults but with 1850 as the Prize base, issue numbers used as
    /// received without FormatExpect, and the next issue tracked from the parsed JSON model.
    /// </summary>
    private bool FetchGdylResults(int lotteryId)
    {
        bool bAddData = false;
        Context.SavedCount = 0;
        Context.ParsedCount = 0;
        Dictionary<string, string> batch = new Dictionary<string, string>();
        string response = "";
        try
        {
            string indexCode = Platform.GetIndexCode(LotteryKind);
            string lotteryLine = Platform.GetLotteryLine(LotteryKind, false);
            string postdata = string.Format("lotteryGameId={0}", lotteryId);
            HttpHelper.GetResponse(ref response, indexCode, "POST", postdata, lotteryLine, 10000, "UTF-8", true, false, "");
            string oldIssues = AppHelpers.GetTextBetween(response, "\"OldIssues\":[", "]", 0);
            if (response == "" || oldIssues == "" || Platform.CheckBreakConnect(response))
            {
                Platform.AgainLoginMain(LotteryKind, response, 10, false);
                return false;
            }
            Platform.failCount = 0;
            if (Platform.Prize == "")
            {
                string returnPoint = AppHelpers.GetTextBetween(response, "\"UserReturnPoint\":", ",", 0);
                Platform.Prize = (1850.0 + Convert.ToDouble(returnPoint) * 2.0 * 10.0).ToString();
            }
            // The same reply is read twice: as text for the history and as GdylOpenCode for the
            // next-issue logic below.
            GdylOpenCode gdylOpenCode = JsonConvert.DeserializeObject<GdylOpenCode>(response);
            Dictionary<string, string> knownRecords = AppHelpers.ToLineDictionary(Records);
            bool noOverlap = true;
            string[] array = Microsoft.VisualBasic.Strings.Split(oldIssues, "},", -1, Microsoft.VisualBasic.CompareMethod.Binary);
            for (int i = 0; i < array.Length; i++)
            {
                string piece = array[i];
                string issue = AppHelpers.GetTextBetween(piece, "GameSerialNumber\":\"", "\"", 0);
                string code = AppHelpers.TrimCode(AppHelpers.GetTextBetween(piece, "GameWinningNumber\":\"", "\"", 0));
                code = AppHelpers.RemoveSeparators(code, LotteryKind);
                if (Context.LotteryName.Contains("PK10") || Context.LotteryName.Contains("飞艇"))
                {
                    code = AppHelpers.FormatPK10Code(code);
                }
                else if (Context.LotteryName.Contains("11选5"))
                {
                    code = AppHelpers.Format11X5Code(code);
                }
                if (IsValidOpenCode(code))
                {
                    string line = issue + "\t" + code;
                    line = FormatRecord(line);
                    Context.ParsedCount++;
                    if (knownRecords.ContainsKey(line))
                    {
                        bAddData = !progressGate.IsListShown() || batch.Count > 0;
                        noOverlap = false;
                        break;
                    }
                    if (!batch.ContainsKey(line))
                    {
                        batch[line] = "";
                        Context.SavedCount++;
                    }
                }
            }
            if (noOverlap)
            {
                CheckResetNeeded(batch, ref bAddData);
            }
            // On the first poll Expect is taken from OddsRestrict.SerialNumber. Later it advances
            // to that value only when the current Expect already has a winning number in OldIssues
            // or is not listed there; an issue listed without a result keeps Expect unchanged.
            if (string.IsNullOrEmpty(Platform.Expect))
            {
                Platform.Expect = gdylOpenCode.OddsRestrict.SerialNumber;
                AppHelpers.NextExpect = Platform.Expect;
            }
            else
            {
                string expectCode = gdylOpenCode.OldIssues.FirstOrDefault(t => t.GameSerialNumber.Equals(Platform.Expect))?.GameWinningNumber;
                var expectListed = gdylOpenCode?.OldIssues?.Exists(t => t.GameSerialNumber.Equals(Platform.Expect));
                if (!string.IsNullOrEmpty(expectCode) || !expectListed.GetValueOrDefault())
                {
                    Platform.Expect = gdylOpenCode.OddsRestrict.SerialNumber;
                    AppHelpers.NextExpect = Platform.Expect;
                }
            }
        }
        catch (WebException ex)
        {
            if (ex.Response != null && ((HttpWebResponse)ex.Response).StatusCode == HttpStatusCode.Forbidden)
            {
                string errorMsg = "平台开奖返回403，请联系平台客服确认。";
                AppStatus.ErrorMessage.Add(new ExecutionHistory
                {
                    Type = "开奖失败",
                    Message = errorMsg,
                    DateTime = DateTime.Now
                });
                AppStatus.WarnMessage = errorMsg;
            }
        }
        catch
        {
        }
        AppendNewRecords(bAddData, batch);
        return bAddData;
    }

    /// <summary>
    /// Sund fetch: posts the id as a JSON body and reads entries whose issue is in "n" and code in
    /// "o".
    /// </summary>
    private bool FetchSundResults(int lotteryId)
    {
        bool bAddData = false;
        Context.SavedCount = 0;
        Context.ParsedCount = 0;
        Dictionary<string, string> batch = new Dictionary<string, string>();
        string response = "";
        try
        {
            string indexCode = Platform.GetIndexCode(LotteryKind);
            string indexLine = Platform.GetIndexLine();
            // Parentheses stand in for braces because string.Format treats braces as placeholders;
            // id 5 becomes {"data":5} after the replacements.
            string postdata = string.Format("(\"data\":{0})", lotteryId).Replace("(", "{").Replace(")", "}");
            HttpHelper.GetResponse1(ref response, indexCode, "POST", postdata, indexLine, 10000, "UTF-8", true, "", false);
            string entries = AppHelpers.GetTextBetween(response, "\"data\":[{", "}]", 0);
            int retryCount = GetRetryCount();
            if (response == "" || entries == "" || Platform.CheckBreakConnect(response))
            {
                if (ShouldRelogin())
                {
                    Platform.AgainLoginMain(LotteryKind, response, retryCount, false);
                }
                return false;
            }
            Platform.failCount = 0;
            Dictionary<string, string> knownRecords = AppHelpers.ToLineDictionary(Records);
            bool noOverlap = true;
            // Entries here are split on "},{" and every piece is parsed, including the last.
            string[] array = Microsoft.VisualBasic.Strings.Split(entries, "},{", -1, Microsoft.VisualBasic.CompareMethod.Binary);
            for (int i = 0; i < array.Length; i++)
            {
                string piece = array[i];
                string issue = AppHelpers.GetTextBetween(piece, "\"n\":\"", "\"", 0);
                // The issue goes through GetAppExpect and then FormatExpect; RemoveSeparators is skipped
                // for 11选5 codes.
                issue = Platform.GetAppExpect(LotteryKind, issue, false);
                issue = AppHelpers.FormatExpect(issue, LotteryKind);
                string code = AppHelpers.GetTextBetween(piece, "\"o\":\"", "\"", 0);
                if (!Context.LotteryName.Contains("11选5"))
                {
                    code = AppHelpers.RemoveSeparators(code, LotteryKind);
                }
                if (Context.LotteryName.Contains("PK10") || Context.LotteryName.Contains("飞艇"))
                {
                    code = AppHelpers.FormatPK10Code(code);
                }
                if (IsValidOpenCode(code))
                {
                    string line = issue + "\t" + code;
                    line = FormatRecord(line);
                    Context.ParsedCount++;
                    if (knownRecords.ContainsKey(line))
                    {
                        bAddData = !progressGate.IsListShown() || batch.Count > 0;
                        noOverlap = false;
                        break;
                    }
                    if (!batch.ContainsKey(line))
                    {
                        batch[line] = "";
                        Context.SavedCount++;
                    }
                }
            }
            if (noOverlap)
            {
                CheckResetNeeded(batch, ref bAddData);
            }
        }
        catch (WebException ex)
        {
            if (ex.Response != null && ((HttpWebResponse)ex.Response).StatusCode == HttpStatusCode.Forbidden)
            {
                string errorMsg = "平台开奖返回403，请联系平台客服确认。";
                AppStatus.ErrorMessage.Add(new ExecutionHistory
                {
                    Type = "开奖失败",
                    Message = errorMsg,
                    DateTime = DateTime.Now
                });
                AppStatus.WarnMessage = errorMsg;
            }
        }
        catch
        {
        }
        AppendNewRecords(bAddData, batch);
        return bAddData;
    }

    /// <summary>
    /// Fdyl/Hryl fetch using two GET requests: the drawings endpoint for the next issue, then the
    /// index endpoint for history. No IsValidOpenCode check is applied here.
    /// </summary>
    private bool FetchFdylResults(int lotteryId)
    {
        bool bAddData = false;
        Context.SavedCount = 0;
        Context.ParsedCount = 0;
        Dictionary<string, string> batch = new Dictionary<string, string>();
        string response = string.Empty;
        try
        {
            string indexCode = Platform.GetIndexCode(LotteryKind);
            string drawingsLine = $"{Platform.GetLine()}/api/v1/lotteries/ids={Platform.GetBetsLotteryID(LotteryKind)}/drawings";
            string indexLine = Platform.GetIndexLine();
            HttpHelper.GetResponse1(ref response, drawingsLine, "GET", "", indexLine, 10000, "UTF-8", true, "", false);
            var drawings = JsonConvert.DeserializeObject<List<OpenCodeData>>(response);
            // A null or empty first list makes these lines throw; the catch then leaves bAddData
            // false and nothing is merged.
            var latest = drawings.FirstOrDefault();
            // Expect moves to next.issue only when the first drawing already carries an opencode.
            if (!string.IsNullOrEmpty(latest.opencode))
            {
                Platform.Expect = latest.next.issue;
                AppHelpers.NextExpect = Platform.Expect;
            }
            HttpHelper.GetResponse1(ref response, indexCode, "GET", "", indexLine, 10000, "UTF-8", true, "", false);
            // Ordered by issue in descending string order, so the newest comes first and the scan
            // stops at the newest known line.
            var history = JsonConvert.DeserializeObject<List<OpenCodeData>>(response).OrderByDescending(t => t.issue);
            Platform.failCount = 0;
            Dictionary<string, string> knownRecords = AppHelpers.ToLineDictionary(Records);
            bool noOverlap = true;
            foreach (var drawing in history)
            {
                if (drawing.opencode == null)
                {
                    continue;
                }
                Context.ParsedCount++;
                // Commas are removed except for 11选5 and PK10/飞艇, which keep the code as sent.
                string code = drawing.opencode.Replace(",", string.Empty);
                if (Context.LotteryName.Contains("11选5"))
                {
                    code = drawing.opencode;
                }
                if (Context.LotteryName.Contains("PK10") || Context.LotteryName.Contains("飞艇"))
                {
                    code = drawing.opencode;
                }
                string line = drawing.issue + "\t" + code;
                line = FormatRecord(line);
                if (knownRecords.ContainsKey(line))
                {
                    bAddData = !progressGate.IsListShown() || batch.Count > 0;
                    noOverlap = false;
                    break;
                }
                if (!batch.ContainsKey(line))
                {
                    batch[line] = string.Empty;
                    Context.SavedCount++;
                }
            }
            if (noOverlap)
            {
                CheckResetNeeded(batch, ref bAddData);
            }
        }
        catch (WebException ex)
        {
            if (ex.Response != null && ((HttpWebResponse)ex.Response).StatusCode == HttpStatusCode.Forbidden)
            {
                string errorMsg = "平台开奖返回403，请联系平台客服确认。";
                AppStatus.ErrorMessage.Add(new ExecutionHistory
                {
                    Type = "开奖失败",
                    Message = errorMsg,
                    DateTime = DateTime.Now
                });
                AppStatus.WarnMessage = errorMsg;
            }
        }
        catch (Exception)
        {
        }
        AppendNewRecords(bAddData, batch);
        return bAddData;
    }

    /// <summary>
    /// Fbao-group fetch through a query for the last 20 results plus the current cycle. Unlike the
    /// others it merges inside the try and returns false on any exception, so a failed poll never
    /// adds lines.
    /// </summary>
    private bool FetchFbaoResults(int lotteryId)
    {
        bool bAddData = false;
        Context.SavedCount = 0;
        Context.ParsedCount = 0;
        Dictionary<string, string> batch = new Dictionary<string, string>();
        string response = "";
        try
        {
            string indexCode = Platform.GetIndexCode(LotteryKind);
            string indexLine = Platform.GetIndexLine();
            int rowCount = 20;
            // The template avoids literal braces for string.Format: round brackets stand where
            // braces would be and square brackets where round ones would be. After formatting and
            // ReplacePostdataChar, the square brackets are turned back into round ones.
            string template = "(\"operationName\":\"GetLotteryCycle\",\"variables\":(\"game_id\":{0},\"row_count\":{1}),\"query\":\"query GetLotteryCycle[$game_id: Int!, $row_count: Int] (\n  LotteryGame[game_id: $game_id] (\n    game_id\n    game_value\n    lottery_cycle_now (\n      now_cycle_id\n      now_cycle_value\n      now_cycle_count_down\n      last_cycle_value\n      last_cycle_game_result\n      future_cycle_list (\n        cycle_id\n        cycle_value\n        __typename\n      )\n      __typename\n    )\n    lottery_result_history[row_count: $row_count] (\n      cycle_value\n      game_result\n      open_time\n      __typename\n    )\n    __typename\n  )\n)\n\")";
            string postdata = string.Format(template, Platform.GetBetsLotteryID(LotteryKind), rowCount);
            postdata = Platform.ReplacePostdataChar(postdata).Replace("[", "(").Replace("]", ")");
            HttpHelper.GetResponse1(ref response, indexCode, "POST", postdata, indexLine, 10000, "UTF-8", true, "", false);
            string history = AppHelpers.GetTextBetween(response, "\"lottery_result_history\":[{", "}]", 0);
            // Platform.reloginFailed also forces a relogin, here with 3.
            if (response == "" || history == "" || Platform.CheckBreakConnect(response) || Platform.reloginFailed)
            {
                Platform.AgainLoginMain(LotteryKind, response, 3, false);
                return false;
            }
            Platform.failCount = 0;
            FbaoOpenCode fbaoOpenCode = JsonConvert.DeserializeObject<FbaoOpenCode>(response);
            Dictionary<string, string> knownRecords = AppHelpers.ToLineDictionary(Records);
            bool noOverlap = true;
            foreach (lottery_result_history item in fbaoOpenCode.data.LotteryGame.lottery_result_history)
            {
                if (item.game_result == null)
                {
                    continue;
                }
                Context.ParsedCount++;
                // Results are concatenated without a separator, except for PK10, 飞艇 and 11选5,
                // which are joined with commas. No IsValidOpenCode check is applied.
                string code = string.Join(string.Empty, item.game_result.ToArray());
                if (Context.LotteryName.Contains("PK10") || Context.LotteryName.Contains("飞艇") || Context.LotteryName.Contains("11选5"))
                {
                    code = string.Join(",", item.game_result.ToArray());
                }
                else if (LotteryKind == LotteryType.BNBTCUPDOWN)
                {
                    decimal.TryParse(item.game_result[0], out var change);
                    decimal.TryParse(item.game_result[1], out var price);
                    decimal ratio = change / price;
                    string direction = "平";
                    if (ratio > 0m)
                    {
                        direction = "涨";
                    }
                    else if (ratio < 0m)
                    {
                        direction = "跌";
                    }
                    string sign = "+";
                    if (change < 0m)
                    {
                        sign = string.Empty;
                    }
                    code = string.Format("{0} {1}{2:f2}({3:P2})", direction, sign, change, ratio);
                }
                string line = item.cycle_value + "\t" + code;
                line = FormatRecord(line);
                if (knownRecords.ContainsKey(line))
                {
                    bAddData = !progressGate.IsListShown() || batch.Count > 0;
                    noOverlap = false;
                    break;
                }
                if (!batch.ContainsKey(line))
                {
                    batch[line] = string.Empty;
                    Context.SavedCount++;
                }
            }
            if (noOverlap)
            {
                CheckResetNeeded(batch, ref bAddData);
            }
            AppendNewRecords(bAddData, batch);
            // The first poll takes Expect and ExpectID from lottery_cycle_now; later polls refresh
            // them only once last_cycle_game_result is present.
            if (string.IsNullOrEmpty(Platform.Expect))
            {
                Platform.Expect = fbaoOpenCode.data.LotteryGame.lottery_cycle_now.now_cycle_value;
                Platform.ExpectID = fbaoOpenCode.data.LotteryGame.lottery_cycle_now.now_cycle_id;
                AppHelpers.NextExpect = Platform.Expect;
            }
            else if (fbaoOpenCode.data?.LotteryGame?.lottery_cycle_now.last_cycle_game_result != null)
            {
                Platform.Expect = fbaoOpenCode.data.LotteryGame.lottery_cycle_now.now_cycle_value;
                Platform.ExpectID = fbaoOpenCode.data.LotteryGame.lottery_cycle_now.now_cycle_id;
                AppHelpers.NextExpect = Platform.Expect;
            }
        }
        catch (WebException ex)
        {
            if (ex.Response != null && ((HttpWebResponse)ex.Response).StatusCode == HttpStatusCode.Forbidden)
            {
                string errorMsg = "平台开奖返回403，请联系平台客服确认。";
                AppStatus.ErrorMessage.Add(new ExecutionHistory
                {
                    Type = "开奖失败",
                    Message = errorMsg,
                    DateTime = DateTime.Now
                });
                AppStatus.WarnMessage = errorMsg;
            }
            return false;
        }
        catch
        {
            return false;
        }
        return bAddData;
    }

    /// <summary>
    /// Xhui-group fetch requesting 20 past issues; codes lose their commas except for PK10, 飞艇 and
    /// 11选5, and the next issue comes from CurrentIssue.
    /// </summary>
    private bool FetchXhuiResults(int lotteryId)
    {
        bool bAddData = false;
        Context.SavedCount = 0;
        Context.ParsedCount = 0;
        Dictionary<string, string> batch = new Dictionary<string, string>();
        string response = "";
        try
        {
            string indexCode = Platform.GetIndexCode(LotteryKind);
            string lotteryLine = Platform.GetLotteryLine(LotteryKind, false);
            string postdata = "{\"OldIssueLength\":20}";
            HttpHelper.GetResponse(ref response, indexCode, "POST", postdata, lotteryLine, 10000, "UTF-8", true, false, "");
            string oldIssues = AppHelpers.GetTextBetween(response, "\"OldIssues\":[", "]", 0);
            if (response == "" || oldIssues == "" || Platform.CheckBreakConnect(response))
            {
                Platform.AgainLoginMain(LotteryKind, response, 10, false);
                return false;
            }
            Platform.failCount = 0;
            XhuiOpenCode xhuiOpenCode = JsonConvert.DeserializeObject<XhuiOpenCode>(response);
            Dictionary<string, string> knownRecords = AppHelpers.ToLineDictionary(Records);
            bool noOverlap = true;
            foreach (OldIssue oldIssue in xhuiOpenCode.OldIssues)
            {
                if (!string.IsNullOrEmpty(oldIssue.WinningNumber))
                {
                    Context.ParsedCount++;
                    string code = oldIssue.WinningNumber.Replace(",", string.Empty);
                    if (Context.LotteryName.Contains("PK10") || Context.LotteryName.Contains("飞艇"))
                    {
                        code = oldIssue.WinningNumber;
                    }
                    else if (Context.LotteryName.Contains("11选5"))
                    {
                        code = oldIssue.WinningNumber;
                    }
                    string line = oldIssue.SerialNumber + "\t" + code;
                    line = FormatRecord(line);
                    if (knownRecords.ContainsKey(line))
                    {
                        bAddData = !progressGate.IsListShown() || batch.Count > 0;
                        noOverlap = false;
                        break;
                    }
                    if (!batch.ContainsKey(line))
                    {
                        batch[line] = string.Empty;
                        Context.SavedCount++;
                    }
                }
            }
            if (noOverlap)
            {
                CheckResetNeeded(batch, ref bAddData);
            }
            // Merging happens inside the try here, so an exception before it discards the batch.
            AppendNewRecords(bAddData, batch);

            // Expect starts from CurrentIssue and advances to it when the tracked issue already
            // has a winning number or no longer appears in OldIssues.
            if (string.IsNullOrEmpty(Platform.Expect))
            {
                Platform.Expect = xhuiOpenCode.CurrentIssue.SerialNumber;
                AppHelpers.NextExpect = Platform.Expect;
            }
            else
            {
                string expectCode = xhuiOpenCode.OldIssues.FirstOrDefault(t => t.SerialNumber.Equals(Platform.Expect))?.WinningNumber;
                var expectListed = xhuiOpenCode?.OldIssues?.Exists(t => t.SerialNumber.Equals(Platform.Expect));
                if (!string.IsNullOrEmpty(expectCode) || !expectListed.GetValueOrDefault())
                {
                    Platform.Expect = xhuiOpenCode.CurrentIssue.SerialNumber;
                    AppHelpers.NextExpect = Platform.Expect;
                }
            }
        }
        catch (WebException ex)
        {
            if (ex.Response != null && ((HttpWebResponse)ex.Response).StatusCode == HttpStatusCode.Forbidden)
            {
                string errorMsg = "平台开奖返回403，请联系平台客服确认。";
                AppStatus.ErrorMessage.Add(new ExecutionHistory
                {
                    Type = "开奖失败",
                    Message = errorMsg,
                    DateTime = DateTime.Now
                });
                AppStatus.WarnMessage = errorMsg;
            }
        }
        catch
        {
        }
        return bAddData;
    }

    /// <summary>
    /// Merges a fetched batch (GetOpenData adds bulk pages the same way): each key goes to both
    /// Records and NewRecords, and CachedCount grows by one per key. Nothing is added unless
    /// addData is true and a batch is given.
    /// </summary>
    private void AppendNewRecords(bool addData, Dictionary<string, string> pAddData = null)
    {
        if (addData && pAddData != null)
        {
            foreach (string key in pAddData.Keys)
            {
                Records.Add(key);
                NewRecords.Add(key);
                CachedCount++;
            }
        }
    }

    /// <summary>
    /// First field of the first line, the newest after sorting, or "" when Records is empty; for
    /// PK10 the field includes the date prefix.
    /// </summary>
    public string GetLatestSerial()
    {
        return (Records.Count > 0) ? Records[0].Split('\t')[0] : "";
    }

    /// <summary>
    /// Decides whether a batch that never met a known line replaces the history. With RequiredCount
    /// 20, a batch of 20 or more clears Records, the store and CachedCount and sets
    /// addData. A single-line batch also resets when its issue differs from GetNextExpect of the
    /// newest stored issue, and is simply accepted when they match. Otherwise it returns false and
    /// addData stays as it was, so a batch of 5 is dropped.
    /// </summary>
    private bool CheckResetNeeded(Dictionary<string, string> pAddData, ref bool addData)
    {
        if (RequiredCount != 0)
        {
            bool batchFull = pAddData.Count >= RequiredCount;
            bool notNextIssue = false;
            if (pAddData.Count == 1)
            {
                string issue = AppHelpers.GetKeys(pAddData)[0].Split('\t')[0];
                if (AppHelpers.GetNextExpect(GetLatestSerial(), "") != issue)
                {
                    notNextIssue = true;
                }
                else
                {
                    addData = true;
                }
            }
            if (batchFull || notNextIssue)
            {
                Records.Clear();
                ResultStore.Clear(Context.LotteryCode);
                CachedCount = 0;
                addData = true;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Only length is checked, except that GPSSC also needs IsAllDigits; a group not listed rejects
    /// every code, so the validating fetchers then save nothing.
    /// </summary>
    private bool IsValidOpenCode(string openCode)
    {
        int length = openCode.Length;
        switch (AppHelpers.GetLotteryGroup(Context.LotteryName, Context.LotteryCode))
        {
            case LotteryGroup.GPSSC:
                return length == 5 && AppHelpers.IsAllDigits(openCode);
            case LotteryGroup.GP11X5:
                return length == 14;
            case LotteryGroup.GPPK10:
                return length == 20;
            case LotteryGroup.GP3D:
                return length == 3;
            default:
                return false;
        }
    }

    /// <summary>
    /// For the code "PK10" only, prefixes the issue with a date: pk10ExpectDates's entry for that
    /// issue, or else today's date as yyyy-MM-dd, so "1001\tcode" becomes "&lt;date&gt;
    /// 1001\tcode". The input must contain a tab, or indexing the second field throws. Known lines
    /// are matched by their full text, so the prefix decides whether a draw counts as stored.
    /// </summary>
    private string FormatRecord(string record)
    {
        if (Context.LotteryCode == "PK10")
        {
            string issue = record.Split('\t')[0];
            string code = record.Split('\t')[1];
            string date = DateTime.Now.ToString("yyyy-MM-dd");
            if (AppConfig.pk10ExpectDates.ContainsKey(issue))
            {
                date = AppConfig.pk10ExpectDates[issue];
            }
            record = date + " " + issue + "\t" + code;
        }
        return record;
    }

    /// <summary>
    /// Returns 3 by default and 100 in OpenData mode; the VR and Sund fetchers pass it to
    /// AgainLoginMain.
    /// </summary>
    private int GetRetryCount(int defaultCount = 3)
    {
        int result = defaultCount;
        if (AppConfig.appType == AppType.OpenData)
        {
            result = 100;
        }
        return result;
    }

    /// <summary>
    /// True outside OpenData mode; in OpenData mode only when platformLotteryCodes maps this
    /// platform's PTName to this lottery code. A missing PTName key throws, which the callers'
    /// catch turns into a false return.
    /// </summary>
    private bool ShouldRelogin()
    {
        return AppConfig.appType != AppType.OpenData || AppConfig.platformLotteryCodes[Platform.PTName] == Context.LotteryCode;
    }

    /// <summary>
    /// Clears the last-issue state; UpdateLastExpect fills LastExpect again on the next successful
    /// fetch in OpenData mode.
    /// </summary>
    public void ResetLastExpect()
    {
        HasLastExpect = false;
        LastExpect = "";
    }

    /// <summary>
    /// OpenData mode only: takes the newest line's issue, keeps the text after the first space for
    /// PK10 to drop the date, and stores GetNextExpect's result in LastExpect. A malformed line is
    /// ignored and LastExpect keeps its value.
    /// </summary>
    private void UpdateLastExpect()
    {
        try
        {
            if (AppConfig.appType == AppType.OpenData && Records.Count > 0)
            {
                string expect = Records[0].Split('\t')[0];
                if (LotteryKind == LotteryType.PK10)
                {
                    expect = expect.Split(' ')[1];
                }
                LastExpect = AppHelpers.GetNextExpect(expect, Context.LotteryCode);
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// Per-lottery naming, path and counters, filled by LoadRecords; SavedCount and ParsedCount are
    /// reset by each fetch.
    /// </summary>
    public class LotteryContext
    {
        public string DataDirectory = "";

        public string FilePath = "";

        public int SavedCount = 0;

        public int ParsedCount = 0;

        public string LotteryName = "";

        public string LotteryCode = "";
    }

    public static string GetOpenDataUrl()
    {
        return AppConfig.accountData.Configuration.OpenDataUrl;
    }

    public static string GetTuhaoPlusUrl()
    {
        // The file name is appended directly, so OpenDataUrl has to end with its path separator.
        return GetOpenDataUrl() + "TUHAOPLUS.ashx";
    }
}
