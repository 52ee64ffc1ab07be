using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Galrarix.Net
{
    /// <summary>
    /// 消息服务器的客户端：把数据包（Base64文本）POST 到 MsgConfig.ServerUrl，
    /// 服务器回 "[1]" 成功、"[0]" 失败、"[-1]" 需重新登录，或以 ";" 分隔的数据包（长连接取到的消息）。
    /// </summary>
    public static class CometUtility
    {
        /// <summary>
        /// 小图片上传地址，{0} 为图片key
        /// </summary>
        public static string SmallPic_Upload_Server => MsgConfig.ServerUrl + "upload?key={0}";

        /// <summary>
        /// 长连接取消息，最多等待 millisecondsTimeout 毫秒；没有消息或连接失败返回空串
        /// </summary>
        public static string InvokeLongLink(MsgPacket packet, int millisecondsTimeout)
        {
            return Post(packet, millisecondsTimeout) ?? string.Empty;
        }

        /// <summary>
        /// 后台发送消息，服务器没有应答就再发，最多发 times 次
        /// </summary>
        public static void InvokeWaitMessage(MsgPacket packet, int times)
        {
            Task.Factory.StartNew(() =>
            {
                for (int i = 0; i < times && Post(packet, 5000) == null; i++) Thread.Sleep(1000);
            });
        }

        /// <summary>
        /// 发送消息；连接失败返回 "[0]"
        /// </summary>
        public static string InvokeSendMessage(MsgPacket packet, int millisecondsTimeout = 30000)
        {
            return Post(packet, millisecondsTimeout) ?? MsgSrv.R_ERROR;
        }

        /// <summary>
        /// 后台上传小文件，成功后调用 completed
        /// </summary>
        public static void UploadSmallFile(string url, string filePath, Action completed)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    new HttpProc.WebClient().UploadFile(url, "file=" + filePath);
                    completed?.Invoke();
                }
                catch (Exception) { }
            });
        }

        static string Post(MsgPacket packet, int millisecondsTimeout)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(MsgConfig.ServerUrl);
                request.Method = "POST";
                request.Timeout = millisecondsTimeout;
                request.ReadWriteTimeout = millisecondsTimeout;
                request.ContentType = "text/plain";
                byte[] body = Encoding.ASCII.GetBytes(Convert.ToBase64String(packet.ToBytes()));
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(body, 0, body.Length);
                }
                using (WebResponse response = request.GetResponse())
                using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                {
                    return reader.ReadToEnd().Trim();
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
