using System;
using System.Configuration;
using System.Net;
using static IntelligentPlanning.ConfigurationStatus;

namespace IntelligentPlanning
{
    /// <summary>
    /// 平台: one instance a platform in AppConfig; a platform with its own addresses overrides the
    /// members it needs (see DZYL).
    /// </summary>
    public class PTBase
    {
        public virtual string PTName { get; set; } = "";

        public virtual bool PTLoginStatus { get; set; }

        /// <summary>
        /// 当前期号
        /// </summary>
        public virtual string Expect { get; set; } = "";

        public virtual string ExpectID { get; set; } = "";

        public virtual string Token { get; set; } = "";

        public virtual string Prize { get; set; } = "";

        /// <summary>
        /// 连续失败次数; the fetchers zero it on a good reply.
        /// </summary>
        public int failCount = 0;

        /// <summary>
        /// 重新登录失败
        /// </summary>
        public bool reloginFailed = false;

        public virtual string GetLine()
        {
            return ConfigurationManager.AppSettings["PlatformUrl"].TrimEnd('/');
        }

        public virtual string GetIndexLine()
        {
            return GetLine() + "/";
        }

        public virtual string GetIndexCode(LotteryType pType)
        {
            return GetLine() + "/opencode/" + GetBetsLotteryID(pType);
        }

        public virtual string GetLotteryLine(LotteryType pType, bool pAll = false)
        {
            return GetLine() + "/lottery/" + GetBetsLotteryID(pType);
        }

        public virtual string GetBetsLotteryID(LotteryType pType)
        {
            return ((int)pType).ToString();
        }

        public virtual bool CheckLotteryIsVR(LotteryType pType)
        {
            return AppHelpers.GetLotteryName(pType).StartsWith("VR");
        }

        /// <summary>
        /// 进入VR大厅
        /// </summary>
        public virtual bool VRWebLoginMain(LotteryType pType)
        {
            string responseText = "";
            try
            {
                HttpStatusCode code = HttpHelper.GetResponse(ref responseText, GetLine() + "/vr/login/" + GetBetsLotteryID(pType), "GET", string.Empty, GetIndexLine(), 10000, "UTF-8", true, false, "");
                return code == HttpStatusCode.OK && !CheckBreakConnect(responseText);
            }
            catch (WebException)
            {
                return false;
            }
        }

        public virtual bool CheckBreakConnect(string pHint)
        {
            return pHint.Contains("登录");
        }

        /// <summary>
        /// Counts the failure and, once pCount are reached, logs in again with the account from the
        /// settings; reloginFailed keeps whether that login failed.
        /// </summary>
        public virtual void AgainLoginMain(LotteryType pType, string pHint, int pCount, bool pFlag)
        {
            failCount++;
            if (failCount >= pCount)
            {
                string hint = "";
                reloginFailed = !WebLoginMain(AppConfig.accountData.PTID, AppConfig.accountData.PTW, ref hint);
            }
        }

        public virtual string GetAppExpect(LotteryType pType, string pExpect, bool pFlag)
        {
            return pExpect;
        }

        /// <summary>
        /// Round brackets stand for braces in the templates that go through string.Format.
        /// </summary>
        public virtual string ReplacePostdataChar(string pPostdata)
        {
            return pPostdata.Replace("(", "{").Replace(")", "}");
        }

        public virtual bool WebLoginMain(string pID, string pW, ref string pHint)
        {
            string responseText = "";
            string loginLine = GetLine() + "/login";
            string postdata = string.Format("username={0}&password={1}", Uri.EscapeDataString(pID), Uri.EscapeDataString(pW));
            try
            {
                return HttpHelper.GetResponse1(ref responseText, loginLine, "POST", postdata, loginLine, 10000, "UTF-8", true, "", false) == HttpStatusCode.OK;
            }
            catch (WebException ex)
            {
                pHint = "登录失败: " + ex.Message;
                return false;
            }
        }
    }
}
