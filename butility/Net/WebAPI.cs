using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace Galrarix.Net
{
    /// <summary>
    /// Calls of the program's HTTP API. A call that fails gives an empty JsonObj.
    /// </summary>
    public static class WebAPI
    {
        private const int Timeout = 30000;

        public static JsonObj Get(string url)
        {
            return Get(url, null);
        }

        public static JsonObj Get(string url, Dictionary<string, string> para)
        {
            string query = Query(para);
            if (query.Length > 0)
                url += (url.Contains("?") ? "&" : "?") + query;
            return Send(url, "GET", null, null);
        }

        /// <summary>
        /// Posts para as a form.
        /// </summary>
        public static JsonObj Post(string url, Dictionary<string, string> para)
        {
            return Send(url, "POST", "application/x-www-form-urlencoded", Query(para));
        }

        /// <summary>
        /// Posts a JSON text as the body.
        /// </summary>
        public static JsonObj Post(string url, string json)
        {
            return Send(url, "POST", "application/json", json);
        }

        /// <summary>
        /// A downloader whose requests wait at most timeout milliseconds.
        /// </summary>
        public static HttpProc.WebClient GetClient(int timeout)
        {
            return new HttpProc.WebClient { Timeout = timeout };
        }

        private static string Query(Dictionary<string, string> para)
        {
            if (para == null)
                return "";
            return string.Join("&", para.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value ?? "")));
        }

        private static JsonObj Send(string url, string method, string contentType, string body)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = method;
                request.Timeout = Timeout;
                if (body != null)
                {
                    byte[] bytes = Encoding.UTF8.GetBytes(body);
                    request.ContentType = contentType + "; charset=utf-8";
                    using (Stream stream = request.GetRequestStream())
                        stream.Write(bytes, 0, bytes.Length);
                }
                using (WebResponse response = request.GetResponse())
                using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                    return JsonObj.Parse(reader.ReadToEnd());
            }
            catch (Exception)
            {
                return JsonObj.Parse(null);
            }
        }
    }
}
