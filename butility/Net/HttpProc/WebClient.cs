using System;
using System.IO;
using System.Net;
using System.Text;

namespace Galrarix.Net.HttpProc
{
    public delegate void WebClientDownloadEvent(object sender, DownloadEventArgs e);

    public class DownloadEventArgs : EventArgs
    {
        public long bytesReceived;
        public long totalBytes;

        /// <summary>
        /// The share received, from 0 to 1.
        /// </summary>
        public double ReceiveProgress
        {
            get { return totalBytes > 0 ? (double)bytesReceived / totalBytes : 0; }
        }
    }

    /// <summary>
    /// Downloads a file over HTTP with progress and cancel, and uploads a file as a form.
    /// </summary>
    public class WebClient
    {
        private volatile bool cancelled;

        public event WebClientDownloadEvent DownloadProgressChanged;

        /// <summary>
        /// How long a request may wait, in milliseconds.
        /// </summary>
        public int Timeout { get; set; } = 100000;

        /// <summary>
        /// Downloads url into path; progress is reported as the bytes come, the last time with all of them.
        /// A cancelled download stops and leaves no file.
        /// </summary>
        public void DownloadFile(string url, string path)
        {
            cancelled = false;
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Timeout = Timeout;
            request.ReadWriteTimeout = Timeout;
            using (WebResponse response = request.GetResponse())
            using (Stream input = response.GetResponseStream())
            {
                DownloadEventArgs e = new DownloadEventArgs { totalBytes = response.ContentLength };
                using (FileStream output = File.Create(path))
                {
                    byte[] buffer = new byte[8192];
                    int n;
                    while (!cancelled && (n = input.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        output.Write(buffer, 0, n);
                        e.bytesReceived += n;
                        if (e.totalBytes < 0 || e.bytesReceived < e.totalBytes)
                            OnProgress(e);
                    }
                }
                if (cancelled)
                {
                    File.Delete(path);
                    return;
                }
                e.totalBytes = e.bytesReceived;
                OnProgress(e);
            }
        }

        public void Cancel()
        {
            cancelled = true;
        }

        /// <summary>
        /// Posts a file as multipart form data; file is "field=path". Returns the response text.
        /// </summary>
        public string UploadFile(string url, string file)
        {
            int eq = file.IndexOf('=');
            string field = file.Substring(0, eq), path = file.Substring(eq + 1);
            string boundary = "----" + Guid.NewGuid().ToString("N");
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.Timeout = Timeout;
            request.ContentType = "multipart/form-data; boundary=" + boundary;
            byte[] head = Encoding.UTF8.GetBytes("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + field + "\"; filename=\""
                + Path.GetFileName(path) + "\"\r\nContent-Type: application/octet-stream\r\n\r\n");
            byte[] tail = Encoding.UTF8.GetBytes("\r\n--" + boundary + "--\r\n");
            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(head, 0, head.Length);
                byte[] content = File.ReadAllBytes(path);
                stream.Write(content, 0, content.Length);
                stream.Write(tail, 0, tail.Length);
            }
            using (WebResponse response = request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                return reader.ReadToEnd();
        }

        private void OnProgress(DownloadEventArgs e)
        {
            if (DownloadProgressChanged != null)
                DownloadProgressChanged(this, e);
        }
    }
}
