/*
 * The start: reads the settings, logs the chosen platform in, opens the main window and, once it
 * is up, refreshes the history every AppInfo.OpenCodeInterval on a background thread.
 */
using IntelligentPlanning;
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using 奇亿挂机软件;
using static IntelligentPlanning.ConfigurationStatus;

public static class Launcher
{
    public static FormMain MainForm;

    [STAThread]
    public static void Main()
    {
        NameValueCollection settings = ConfigurationManager.AppSettings;
        // Enum.Parse throws when the AppType setting is missing or is not a member name, so
        // start-up stops before any window opens.
        AppConfig.appType = (AppType)Enum.Parse(typeof(AppType), settings["AppType"]);
        AppConfig.accountData.PTID = settings["UserID"];
        AppConfig.accountData.PTW = settings["Password"];
        AppConfig.accountData.Configuration.OpenDataUrl = settings["OpenDataUrl"];
        // LotteryMapping is a list of "code=key" pairs joined by ";", for example
        // "CQSSC=ssc;PK10=pk". A pair without "=" throws IndexOutOfRangeException, and any text
        // after a second "=" is dropped.
        foreach (string pair in settings["LotteryMapping"].Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
        {
            AppConfig.accountData.Configuration.LotteryMapping[pair.Split('=')[0]] = pair.Split('=')[1];
        }
        AppConfig.downloadHistory = Convert.ToBoolean(settings["DownloadHistory"]);
        LotteryType lotteryType = (LotteryType)Enum.Parse(typeof(LotteryType), settings["Lottery"]);
        // Reflection over AppConfig's public static fields finds the platform; First throws
        // InvalidOperationException when no PTName equals the Platform setting.
        PTBase platform = typeof(AppConfig).GetFields().Select(t => t.GetValue(null)).OfType<PTBase>().First(t => t.PTName == settings["Platform"]);
        AppConfig.platformLotteryCodes[platform.PTName] = AppHelpers.GetLotteryCode(lotteryType);
        string hint = "";
        // A failed login does not stop start-up. Its hint becomes the warning that FormMain's
        // timer puts on the status line.
        platform.PTLoginStatus = platform.WebLoginMain(AppConfig.accountData.PTID, AppConfig.accountData.PTW, ref hint);
        if (!platform.PTLoginStatus)
        {
            AppStatus.WarnMessage = hint;
        }
        ProgressGate progressGate = new ProgressGate();
        MainForm = new FormMain(progressGate);
        TaskRunner taskRunner = new TaskRunner(progressGate, lotteryType, platform, Convert.ToInt32(settings["RequiredCount"]), Convert.ToInt32(settings["MaxRecords"]));
        // Polling starts only after the window is first shown. Each pass runs RefreshView and then
        // sleeps AppInfo.OpenCodeInterval milliseconds, and the loop ends once the form is
        // disposed. The thread is a background thread, so it does not keep the process alive.
        MainForm.Shown += delegate
        {
            new Thread(delegate ()
            {
                while (!MainForm.IsDisposed)
                {
                    taskRunner.RefreshView();
                    Thread.Sleep(AppInfo.OpenCodeInterval);
                }
            })
            { IsBackground = true }.Start();
        };
        Application.Run(MainForm);
    }
}
