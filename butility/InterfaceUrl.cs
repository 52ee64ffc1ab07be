using System.Configuration;

namespace Galrarix
{
    /// <summary>
    /// The endpoints of the program's HTTP API. The base addresses come from the program's settings
    /// (appSettings IUrl, MdHttpServer, ...), so that a run or a test points them at this machine.
    /// </summary>
    public static class InterfaceUrl
    {
        /// <summary>
        /// The base address of the API, ending with "/".
        /// </summary>
        public static string IUrl = Setting("IUrl", "http://localhost/api/");

        // API endpoints, relative to IUrl.
        public const string IAddCompOrg = "AddCompOrg";
        public const string IAddCompUser = "AddCompUser";
        public const string IAddResGroup = "AddResGroup";
        public const string IChangeOrg = "ChangeOrg";
        public const string IChangeOrgParent = "ChangeOrgParent";
        public const string IChangeRemarkName = "ChangeRemarkName";
        public const string IChangeResComp = "ChangeResComp";
        public const string IChangeResGroupOrder = "ChangeResGroupOrder";
        public const string IComOrg = "ComOrg";
        public const string IComOrgUser = "ComOrgUser";
        public const string IComanyInfo = "ComanyInfo";
        public const string ICompGetIdByQybs = "CompGetIdByQybs";
        public const string ICompResources = "CompResources";
        public const string IDelCollectComp = "DelCollectComp";
        public const string IDeleteOrg = "DeleteOrg";
        public const string IDeleteRecordComp = "DeleteRecordComp";
        public const string IDeleteResComp = "DeleteResComp";
        public const string IDeleteResGroup = "DeleteResGroup";
        public const string IDeleteResUser = "DeleteResUser";
        public const string IDeleteUser = "DeleteUser";
        public const string IDownModel = "DownModel";
        public const string IEditUserInfo = "EditUserInfo";
        public const string IFeedbackInfo = "FeedbackInfo";
        public const string IGetCollectComp = "GetCollectComp";
        public const string IGetDownComp = "GetDownComp";
        public const string IGetUserInfoByMelvaria = "GetUserInfoByMelvaria";
        public const string ILogin = "Login";
        public const string IModelInfoSubmit = "ModelInfoSubmit";
        public const string IPlugin = "Plugin";
        public const string IPluginClass = "PluginClass";
        public const string IPluginInfo = "PluginInfo";
        public const string IPluginInfoByKeyAndVer = "PluginInfoByKeyAndVer";
        public const string IPluginObj = "PluginObj";
        public const string IPluginSoftID = "PluginSoftID";
        public const string IPluginUpdate = "PluginUpdate";
        public const string IReChangePwd = "ReChangePwd";
        public const string ISaveOrgUserInfo = "SaveOrgUserInfo";
        public const string IUpdateComInfo = "UpdateComInfo";
        public const string IUpdateOrgName = "UpdateOrgName";
        public const string IUpdateResGroup = "UpdateResGroup";
        public const string IUserBrowserComp = "UserBrowserComp";
        public const string IUserInfo = "UserInfo";
        public const string IUserInfot = "UserInfot";
        public const string IsModelSupport = "IsModelSupport";
        public const string RegMelvariaActivity = "RegMelvariaActivity";
        /// <summary>Formats with {0}: the company id.</summary>
        public const string IPublicCompUser = "PublicCompUser/{0}";
        public const string IPublicOrg = "PublicOrg/{0}";
        /// <summary>Upload endpoint and key of the modelling-support enclosures, on the download server.</summary>
        public const string IUpload = "Upload";
        public const string IModelEnclosureKey = "ModelEnclosure";
        /// <summary>The page that shows a modelling-support request, on the web server.</summary>
        public const string IShowModelSupport = "support/show";

        // Full addresses.
        public static string IOnlineLibraryType { get { return IUrl + "OnlineLibraryType"; } }
        public static string IOnlineLibraryZY { get { return IUrl + "OnlineLibraryZY"; } }
        public static string IMainSearch { get { return AppUtility.MdHttpServer() + "search/?q="; } }
        public static string IOrderUrl { get { return AppUtility.MdHttpServer() + "order/?id="; } }
        public static string IMDW { get { return AppUtility.MdHttpServer() + "mdw/"; } }
        public static string ICompInfoCenter { get { return AppUtility.MdHttpServer() + "center/company/"; } }
        public static string IPersonalInfoCenter { get { return AppUtility.MdHttpServer() + "center/person/"; } }

        /// <summary>
        /// The address of an API endpoint with its query.
        /// </summary>
        public static string GetApiUrl(string api, string query = "")
        {
            return IUrl + api + (string.IsNullOrEmpty(query) ? "" : "?" + query);
        }

        /// <summary>
        /// The address of a page of the web server.
        /// </summary>
        public static string GetShowMsg(string page, string query)
        {
            return AppUtility.MdHttpServer() + page + "?" + query;
        }

        /// <summary>
        /// The address of an upload to the download server.
        /// </summary>
        public static string GetDownHS(string api, string key, string query)
        {
            return AppUtility.DownHttpServer() + api + "?key=" + key + "&" + query;
        }

        internal static string Setting(string key, string def)
        {
            return ConfigurationManager.AppSettings[key] ?? def;
        }
    }
}
