/*
 * Builds .NET Remoting proxies for named services at a configurable TCP host and port, and loads
 * object images with a local disk cache in front of the remote image service. GetObjectImage maps
 * an object type to a local file path. If that file exists it is read from disk; otherwise
 * GetRemotingImage fetches the bytes from the ImageRemoting service and, when they decode, writes
 * them to that same path so the next request finds them there. The static host and port are shared
 * by every caller and are read each time a proxy address is built.
 */
using System;
using Galrarix.B.RemotingModel;
using System.IO;
using Galrarix.Wpf.Controls;
using Galrarix.Wpf.Utility;
using System.Windows.Media;
using System.Drawing;

namespace Galrarix.B.Offline.Plgin
{
    /// <summary>
    /// 远程服务工厂类
    /// </summary>
    public class RemotingObjFactory
    {
        //远程连接IP地址
        public static string RemotingIp = "localhost";
        //远程连接端口号
        public static string RemotingPort = "9090";
        //互动模型访问地址
        public static string ModelUrl = "http://{0}/cGtnL214";
        //连接类型：0代表pad本地暂停课程
        public static string LinkType = "0";

        /// <summary>
        /// 通过类型生成对象
        /// </summary>
        /// <param name="strObjName"></param>
        /// <returns></returns>
        public static object GetRemotingServiceObj(string strObjName)
        {
            string typeNameStr = "tcp://{0}:{1}/{2}";
            object remotingObj = null;
            // For example, with the default host and port, ProductRemoting yields a tcp address on
            // localhost port 9090 ending in /ProductRemoting; the service name is both the
            // address's last segment and the key that picks the proxy type.
            typeNameStr = string.Format(typeNameStr, RemotingIp, RemotingPort, strObjName);
            // A name not listed in this switch returns null.
            switch (strObjName)
            {
                case "ComparyRemoting":
                    // Activator.GetObject only creates a proxy; no connection is attempted until a
                    // method is called on it, so an unreachable server shows up at the first call.
                    remotingObj = Activator.GetObject(typeof(ComparyRemoting), typeNameStr);
                    break;
                case "PkgClassExtRemoting":
                    remotingObj = Activator.GetObject(typeof(PkgClassExtRemoting), typeNameStr);
                    break;
                case "PkgClassRemoting":
                    remotingObj = Activator.GetObject(typeof(PkgClassRemoting), typeNameStr);
                    break;
                case "ProductPictureRemoting":
                    remotingObj = Activator.GetObject(typeof(ProductPictureRemoting), typeNameStr);
                    break;
                case "ProductProRemoting":
                    remotingObj = Activator.GetObject(typeof(ProductProRemoting), typeNameStr);
                    break;
                case "ProductRemoting":
                    remotingObj = Activator.GetObject(typeof(ProductRemoting), typeNameStr);
                    break;
                case "ProductStuRemoting":
                    remotingObj = Activator.GetObject(typeof(ProductStuRemoting), typeNameStr);
                    break;
                case "ImageRemoting":
                    remotingObj = Activator.GetObject(typeof(ImageRemoting), typeNameStr);
                    break;
                case "SoftRegCheckRemoting":
                    remotingObj = Activator.GetObject(typeof(SoftRegCheckRemoting), typeNameStr);
                    break;
            }
            return remotingObj;
        }

        /// <summary>
        /// 读取远程图片
        /// </summary>
        /// <param name="objId"></param>
        /// <param name="imageId"></param>
        /// <param name="strObjType"></param>
        /// <returns></returns>
        private static ImageSource GetRemotingImage(string objId, int imageId, string strObjType, string strFilePath)
        {
            ImageRemoting remotingObj = (ImageRemoting)GetRemotingServiceObj("ImageRemoting");
            byte[] result = null;
            // The object type selects which remote call supplies the image bytes; an unlisted type
            // leaves result null.
            switch (strObjType)
            {
                case "ComparyObj":
                    // Company objects use numeric ids, so a non-numeric objId throws
                    // FormatException here.
                    result = remotingObj.GetOfflineCompLogoPath(int.Parse(objId));
                    break;
                case "ProductObj":
                    result = remotingObj.GetOfflinePkgLogoPath(objId);
                    break;
                case "ProductImage":
                    // imageId is used only by the ProductImage and ProductSwImage cases.
                    result = remotingObj.GetOfflinePkgImagePath(objId, imageId);
                    break;
                case "ProductWXImage":
                    result = remotingObj.GetOfflinePkgWXImagePath(objId);
                    break;
                case "ProductSwImage":
                    result = remotingObj.GetOfflinePkgSwImagePath(objId, imageId);
                    break;
                default:
                    break;
            }
            ImageSource imgSrc = ImageSourceHelper.ByteArrayToBitmapImage(result);
            // The cache file is written only for bytes that already produced an ImageSource.
            if (imgSrc != null)
            {
                // The bytes are decoded a second time with System.Drawing only so they can be
                // written to strFilePath, which GetObjectImage checks on its next call.
                using (MemoryStream ms = new MemoryStream(result))
                {
                    using (Image img = Image.FromStream(ms))
                    {
                        img.Save(strFilePath);
                    }
                }
            }
            return imgSrc;
        }

        /// <summary>
        /// 加载状态图片
        /// </summary>
        /// <param name="strObjType"></param>
        /// <param name="objId"></param>
        /// <returns></returns>
        public static ImageSource GetObjectImage(string strObjType, string objId, int imgId = 0)
        {
            // An unlisted type gets no path, so the file check fails and the request falls through
            // to GetRemotingImage with that same type.
            string strFilePath = "";
            switch (strObjType)
            {
                case "ComparyObj":
                    // These path builders mirror the remote cases in GetRemotingImage; a type must
                    // appear in both switches for its image to be fetched and cached.
                    strFilePath = ImageUtility.GetOfflineCompLogoPath(int.Parse(objId), true);
                    break;
                case "ProductObj":
                    strFilePath = ImageUtility.GetOfflinePkgLogoPath(objId, true);
                    break;
                case "ProductImage":
                    strFilePath = ImageUtility.GetOfflinePkgImagePath(objId, imgId, true);
                    break;
                case "ProductWXImage":
                    strFilePath = ImageUtility.GetOfflinePkgWXImagePath(objId, true);
                    break;
                case "ProductSwImage":
                    strFilePath = ImageUtility.GetOfflinePkgSWImagePath(objId, imgId, true);
                    break;
                default:
                    break;
            }
            // A cache hit reads from disk and a miss fetches remotely; for example, ProductImage
            // with objId p1 and imgId 2 checks its local path first and calls
            // GetOfflinePkgImagePath with p1 and 2 on the service only if that file is missing.
            if (File.Exists(strFilePath))
                return ImageSourceHelper.GetImageSourceByFile(strFilePath);
            else
                return GetRemotingImage(objId, imgId, strObjType, strFilePath);
        }
    }
}
