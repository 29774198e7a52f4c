using System.Collections.Generic;

namespace IntelligentPlanning
{
    public class SCAccountData
    {
        /// <summary>
        /// 平台账号
        /// </summary>
        public string PTID = "";

        /// <summary>
        /// 平台密码
        /// </summary>
        public string PTW = "";

        public SCConfiguration Configuration = new SCConfiguration();
    }

    public class SCConfiguration
    {
        /// <summary>
        /// lottery code → the open-code service's key
        /// </summary>
        public Dictionary<string, string> LotteryMapping = new Dictionary<string, string>();

        /// <summary>
        /// Ends with its separator.
        /// </summary>
        public string OpenDataUrl = "";
    }
}
