/*
 * Sends one HTTP request through HttpWebRequest, returns the reply body through the ref argument
 * and the status code as the result. Both public entry points pass their arguments on to Send in a
 * different parameter order. Every request shares one static cookie container, so cookies set by a
 * login reply go out with all later requests.
 */
using System.IO;
using System.Net;
using System.Text;

namespace IntelligentPlanning
{
    public static class HttpHelper
    {
        /// <summary>
        /// One container for every request, so the platform's session holds.
        /// </summary>
        private static CookieContainer cookieContainer = new CookieContainer();

        public static HttpStatusCode GetResponse(ref string pResponseText, string pUrl, string pMethod, string pData, string pReferer, int pTime, string pEncoding, bool pAllowRedirect, bool pAjax, string pContentType)
        {
            return Send(ref pResponseText, pUrl, pMethod, pData, pReferer, pTime, pEncoding, pAllowRedirect, pContentType);
        }

        public static HttpStatusCode GetResponse1(ref string pResponseText, string pUrl, string pMethod, string pData, string pReferer, int pTime, string pEncoding, bool pAllowRedirect, string pContentType, bool pAjax)
        {
            return Send(ref pResponseText, pUrl, pMethod, pData, pReferer, pTime, pEncoding, pAllowRedirect, pContentType);
        }

        /// <summary>
        /// A status of 400 or above is thrown as WebException, as HttpWebRequest does.
        /// </summary>
        private static HttpStatusCode Send(ref string pResponseText, string pUrl, string pMethod, string pData, string pReferer, int pTime, string pEncoding, bool pAllowRedirect, string pContentType)
        {
            // Encoding.GetEncoding throws ArgumentException for an unknown name. The same encoding
            // is used to write the POST body and to read the reply.
            Encoding encoding = Encoding.GetEncoding(pEncoding);
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(pUrl);
            request.Method = pMethod;
            request.Referer = pReferer;
            // HttpWebRequest takes the timeout in milliseconds; PTBase's calls pass 10000.
            request.Timeout = pTime;
            request.AllowAutoRedirect = pAllowRedirect;
            request.CookieContainer = cookieContainer;
            if (pMethod == "POST")
            {
                // An explicit content type wins. Otherwise a body starting with "{" goes as JSON
                // and any other body as form data, for example "username=u&password=p%20w".
                request.ContentType = pContentType != "" ? pContentType : pData.StartsWith("{") ? "application/json" : "application/x-www-form-urlencoded";
                byte[] bytes = encoding.GetBytes(pData);
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(bytes, 0, bytes.Length);
                }
            }
            // HttpWebRequest reports a status of 400 or above as a WebException rather than a
            // return value, so callers such as PTBase.WebLoginMain catch that exception.
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), encoding))
            {
                pResponseText = reader.ReadToEnd();
                return response.StatusCode;
            }
        }
    }
}
