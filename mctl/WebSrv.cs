using System;
using System.Configuration;
using System.Data;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;

namespace Melvaria
{
    /// <summary>
    /// 招标 Web 服务 (ASMX, SOAP 1.1 document/literal) 的客户端。服务地址取程序配置文件 appSettings 的
    /// "WebSrvUrl"，没有配置时为 http://localhost/WebSrv.asmx。附件 (WebFile) 也放在这个地址所在的站点下。
    /// </summary>
    [WebServiceBinding(Name = "WebSrvSoap", Namespace = WebSrv.Ns)]
    public class WebSrv : SoapHttpClientProtocol
    {
        private const string Ns = "http://tempuri.org/";

        /// <summary>
        /// 模块共用的实例。
        /// </summary>
        public static WebSrv srv = new WebSrv();

        public WebSrv()
        {
            Url = ConfigurationManager.AppSettings["WebSrvUrl"] ?? "http://localhost/WebSrv.asmx";
        }

        [SoapDocumentMethod(Ns + "BiddingListAll", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public DataSet BiddingListAll(string user, int page, int size, out int total)
        {
            object[] results = Invoke("BiddingListAll", new object[] { user, page, size });
            total = (int)results[1];
            return (DataSet)results[0];
        }

        [SoapDocumentMethod(Ns + "BiddingListSelf", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public DataSet BiddingListSelf(string user, int page, int size, out int total)
        {
            object[] results = Invoke("BiddingListSelf", new object[] { user, page, size });
            total = (int)results[1];
            return (DataSet)results[0];
        }

        [SoapDocumentMethod(Ns + "BiddingListCompanyForCheck", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public DataSet BiddingListCompanyForCheck(string company, int page, int size, out int total)
        {
            object[] results = Invoke("BiddingListCompanyForCheck", new object[] { company, page, size });
            total = (int)results[1];
            return (DataSet)results[0];
        }

        [SoapDocumentMethod(Ns + "BiddingListAllForCheck", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public DataSet BiddingListAllForCheck(int page, int size, out int total)
        {
            object[] results = Invoke("BiddingListAllForCheck", new object[] { page, size });
            total = (int)results[1];
            return (DataSet)results[0];
        }

        [SoapDocumentMethod(Ns + "BiddingFocusList", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public DataSet BiddingFocusList(string user)
        {
            object[] results = Invoke("BiddingFocusList", new object[] { user });
            return (DataSet)results[0];
        }

        /// <summary>
        /// owner 为企业编号或用户帐号；返回新关注点的 ID。
        /// </summary>
        [SoapDocumentMethod(Ns + "BiddingFocusAdd", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string BiddingFocusAdd(string owner, string kind)
        {
            object[] results = Invoke("BiddingFocusAdd", new object[] { owner, kind });
            return (string)results[0];
        }

        [SoapDocumentMethod(Ns + "BiddingFocusDelete", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public void BiddingFocusDelete(string id)
        {
            Invoke("BiddingFocusDelete", new object[] { id });
        }

        [SoapDocumentMethod(Ns + "BiddingDel", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public void BiddingDel(string id)
        {
            Invoke("BiddingDel", new object[] { id });
        }

        [SoapDocumentMethod(Ns + "BiddingUpdateState", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public void BiddingUpdateState(string id, string state)
        {
            Invoke("BiddingUpdateState", new object[] { id, state });
        }

        /// <summary>
        /// 返回新招标的 ID。
        /// </summary>
        [SoapDocumentMethod(Ns + "BiddingAdd", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public int BiddingAdd(string name, string kind, DateTime end, string require, string company, string pubName, string phone, string email, string user)
        {
            object[] results = Invoke("BiddingAdd", new object[] { name, kind, end, require, company, pubName, phone, email, user });
            return (int)results[0];
        }

        [SoapDocumentMethod(Ns + "BiddingUpdate", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public void BiddingUpdate(string id, string name, string kind, DateTime end, string require, string company, string pubName, string phone, string email)
        {
            Invoke("BiddingUpdate", new object[] { id, name, kind, end, require, company, pubName, phone, email });
        }

        [SoapDocumentMethod(Ns + "BiddingGetInfo", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public DataSet BiddingGetInfo(string id)
        {
            object[] results = Invoke("BiddingGetInfo", new object[] { id });
            return (DataSet)results[0];
        }
    }
}
