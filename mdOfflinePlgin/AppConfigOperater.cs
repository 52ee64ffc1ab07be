using System.Xml;

namespace Galrarix.B.Offline.Plgin
{
    /// <summary>
    /// 离线库连接配置：插件目录下 app.dll.config 的 appSettings（RemotingLinkType、RemotingIP、RemotingPort）
    /// </summary>
    public class AppConfigOperater
    {
        /// <summary>
        /// 配置文件路径
        /// </summary>
        public string GetCurrentPath
        {
            get { return MdUtility.StartupPath + "app.dll.config"; }
        }

        public XmlDocument LoadConfigFile()
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(GetCurrentPath);
            return xmlDoc;
        }

        public string GetXmlNodeValue(string key, XmlDocument xmlDoc)
        {
            return GetNode(key, xmlDoc).GetAttribute("value");
        }

        public void SetNodeValue(string key, string value, XmlDocument xmlDoc)
        {
            GetNode(key, xmlDoc).SetAttribute("value", value);
        }

        private XmlElement GetNode(string key, XmlDocument xmlDoc)
        {
            return (XmlElement)xmlDoc.SelectSingleNode("/configuration/appSettings/add[@key='" + key + "']");
        }

        /// <summary>
        /// 读取配置到 RemotingObjFactory：远程（"1"）连配置的 IP、端口，本地（"0"）连本机服务
        /// </summary>
        public static void LoadConfig()
        {
            AppConfigOperater configOperater = new AppConfigOperater();
            XmlDocument xmlDoc = configOperater.LoadConfigFile();
            RemotingObjFactory.LinkType = configOperater.GetXmlNodeValue("RemotingLinkType", xmlDoc);
            if (RemotingObjFactory.LinkType == "1")
            {
                RemotingObjFactory.RemotingIp = configOperater.GetXmlNodeValue("RemotingIP", xmlDoc);
                RemotingObjFactory.RemotingPort = configOperater.GetXmlNodeValue("RemotingPort", xmlDoc);
            }
            else
            {
                RemotingObjFactory.RemotingIp = "localhost";
                RemotingObjFactory.RemotingPort = GetLocalPort();
            }
        }

        /// <summary>
        /// 本地服务（MdOfflineLocalService）的端口，取自它的配置文件
        /// </summary>
        public static string GetLocalPort()
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(MdUtility.StartupPath + "MdOfflineLocalService.exe.config");
            return new AppConfigOperater().GetXmlNodeValue("RemotingPort", xmlDoc);
        }
    }
}
