/*
 * Process-wide static state: the run mode, draw lines queued for import, flags that mark the
 * stages of the open-code and history-download work, one PTBase per platform, the account from the
 * settings, the main window's list callback and two lookup maps. Launcher fills most of it at
 * start and FormMain sets the callback. The fields are plain statics with no locking.
 */
using IntelligentPlanning;
using System.Collections.Generic;
using static IntelligentPlanning.ConfigurationStatus;

public static class AppConfig
{
    public delegate void RefreshListDelegate(List<string> pList, LotteryType pType, int pCount);

    public static AppType appType = AppType.Normal;

    /// <summary>
    /// 待导入的开奖行
    /// </summary>
    public static List<string> importLines = new List<string>();

    /// <summary>
    /// 开奖接口返回-1
    /// </summary>
    public static bool openCodeFailed = false;

    /// <summary>
    /// 下载历史开奖
    /// </summary>
    public static bool downloadHistory = false;

    /// <summary>
    /// 历史开奖已下载
    /// </summary>
    public static bool historyDownloaded = false;

    /// <summary>
    /// 导入的开奖行已读取
    /// </summary>
    public static bool importLinesRead = false;

    /// <summary>
    /// 历史开奖下载后开奖接口的超时毫秒数
    /// </summary>
    public static int openCodeTimeoutAfterDownload = 10000;

    /// <summary>
    /// Launcher picks the platform by scanning every public static PTBase field of this class for a
    /// PTName equal to the Platform setting, taking the first match. A platform can only be chosen
    /// if it has a field here, and its PTName should not repeat another's.
    /// </summary>
    public static PTBase gdyl = new PTBase { PTName = "GDYL" };
    public static PTBase sund = new PTBase { PTName = "SUND" };
    public static PTBase fdyl = new PTBase { PTName = "FDYL" };
    public static PTBase hryl = new PTBase { PTName = "HRYL" };
    public static PTBase fbao = new PTBase { PTName = "FBAO" };
    public static PTBase shyl = new PTBase { PTName = "SHYL" };
    public static PTBase wtyl = new PTBase { PTName = "WTYL" };
    public static PTBase sjyl = new PTBase { PTName = "SJYL" };
    public static PTBase mtyl = new PTBase { PTName = "MTYL" };
    public static PTBase qiyi = new PTBase { PTName = "QIYI" };
    public static PTBase ddyl = new PTBase { PTName = "DDYL" };
    public static PTBase xhui = new PTBase { PTName = "XHUI" };
    public static PTBase lszx = new PTBase { PTName = "LSZX" };
    public static PTBase lgzx = new PTBase { PTName = "LGZX" };

    /// <summary>
    /// Launcher fills PTID and PTW from the settings, and PTBase.AgainLoginMain logs in again with
    /// them.
    /// </summary>
    public static SCAccountData accountData = new SCAccountData();

    /// <summary>
    /// Null until FormMain's constructor assigns its RefreshList.
    /// </summary>
    public static RefreshListDelegate refreshList;

    /// <summary>
    /// PK10期号 → 日期
    /// </summary>
    public static Dictionary<string, string> pk10ExpectDates = new Dictionary<string, string>();

    /// <summary>
    /// PTName → 彩种代码
    /// </summary>
    public static Dictionary<string, string> platformLotteryCodes = new Dictionary<string, string>();
}
