/*
 * Sends log messages as JSON to a remote endpoint without blocking the caller. Info, Warn and
 * Error pass a level name to SendLog, which posts from a new background thread and ignores any
 * failure.
 */
using Newtonsoft.Json;
using System;
using System.Net;
using System.Text;
using System.Threading;

namespace WebLog
{
    public class WebLogAgent
    {
        private const string PROJECT_NAME = "pcbot";

        private const string TAG = "pcbot-{0}";

        /// <summary>
        /// Read once from the "LogUrl" app setting, falling back to the built-in address if that
        /// key is absent.
        /// </summary>
        private static readonly string LOG_URL = System.Configuration.ConfigurationManager.AppSettings["LogUrl"] ?? "https://log-push.example";

        public static string ProductName { get; set; }

        public static void SendLog(string sLevel, string sMessage)
        {
            // A new thread per message keeps the network call off the caller's thread.
            Thread thread = new Thread(delegate ()
            {
                // Null or empty messages are dropped inside the thread, so no request is sent.
                if (string.IsNullOrEmpty(sMessage))
                {
                    return;
                }
                // The tag embeds ProductName as read when the thread runs; a null ProductName
                // yields just "pcbot-".
                var obj = new { projectName = PROJECT_NAME, level = sLevel, tag = string.Format(TAG, ProductName), msg = sMessage };
                try
                {
                    string json = JsonConvert.SerializeObject(obj);
                    using (WebClient client = new WebClient())
                    {
                        client.Encoding = Encoding.UTF8;
                        client.Headers.Add("User-Agent", "Mozilla/5.0 (Windows NT 10.0; WOW64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/45.0.2454.101 Safari/537.36");
                        client.Headers[HttpRequestHeader.ContentType] = "application/json";
                        // UploadString sends the JSON as a POST by default.
                        client.UploadString(LOG_URL, json);
                    }
                }
                catch (Exception)
                {

                }
            })
            {
                // Background threads do not keep the process alive, so logs still in flight at
                // exit can be lost.
                IsBackground = true
            };
            thread.Start();
        }

        //INFO, WARN, ERROR
        public static void Info(string message)
        {
            SendLog("info", message);
        }
        public static void Warn(string message)
        {
            SendLog("warn", message);
        }
        public static void Error(string message)
        {
            SendLog("error", message);
        }
    }
}
