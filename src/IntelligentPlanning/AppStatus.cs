/*
 * Holds process-wide settings and shared state as static members: fixed names and version strings,
 * interval values, service URLs and a per-group list lookup in AppInfo, plus a shared error list
 * and warning text in AppStatus. Every member is static, so callers read or assign them through
 * the class name and any change is seen by all code in the process.
 */
using Models;
using System.Collections.Generic;

namespace IntelligentPlanning
{
    public class AppInfo
    {
        public static bool IsUsingLocalSetting = false;

        public static string AppName = "CXGGJ";

        public static string UpdateNode = "";

        public static string Suffix = "";

        /// <summary>
        /// Keyed by lottery group and read only through GetMixPrizeMethodList.
        /// </summary>
        private static Dictionary<ConfigurationStatus.LotteryGroup, List<string>> MixPrizeMethodDic = new Dictionary<ConfigurationStatus.LotteryGroup, List<string>>();

        /// <summary>
        /// Returns the stored list instance itself, so items a caller adds show up in later calls
        /// for that group. A group with no entry gets a new empty list that is not stored, so
        /// additions to it are lost.
        /// </summary>
        public static List<string> GetMixPrizeMethodList(ConfigurationStatus.LotteryGroup type)
        {
            List<string> list;
            if (MixPrizeMethodDic.TryGetValue(type, out list))
            {
                return list;
            }
            else return new List<string>();
        }

        public static string Plan
        {
            get
            {
                return "Plan";
            }
        }

        public static int BetInterval = 2000;

        public static int OpenCodeInterval = 8000;



        /// <summary>
        /// 盐值
        /// </summary>
        public static string EncryptHashSalt = "YOUR_HASH_SALT";

        /// <summary>
        /// 用户状态请求轮询毫秒数
        /// </summary>
        public static int UserStateInterval = 30000;

        public static string ConfigPath = "/QY";

        public static string Biaoshi { get { return "DORDATOR"; } }

        public static string AppVer { get { return "2.84"; } }

        /// <summary>
        /// Reads the "OpenCodeUrl" app setting on every access and falls back to the built-in
        /// address when that key is absent.
        /// </summary>
        public static string OpenCodeUrl { get { return System.Configuration.ConfigurationManager.AppSettings["OpenCodeUrl"] ?? "http://opencode-api.example"; } }

        public static string CscUrl { get { return "http://csc-api.example"; } }

        /// <summary>
        /// 第一优先路由关键词，取首次访问的路由
        /// </summary>
        public static string FirstPriorityLineKeyword = "";

        /// <summary>
        /// Builds a new empty list on each access, so anything a caller adds is discarded.
        /// </summary>
        public static List<string> SscNoTenThousandList { get { return new List<string>(); } }
    }


    public class AppStatus
    {
        /// <summary>
        /// 记录出错信息
        /// </summary>
        public static List<ExecutionHistory> ErrorMessage = new List<ExecutionHistory>();

        /// <summary>
        /// 告警信息
        /// </summary>
        public static string WarnMessage { get; set; }
    }
}
