/*
 * Opens WebForm windows on web pages: a company card and a search page built from the IM server
 * address, a product page from a url the caller supplies, and a plugin page from a fixed address
 * plus the plugin id.
 */
using Galrarix;
using Galrarix.Wpf;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Galrarix.Net;
namespace Galrarix.B
{
    public class Card
    {
        /// <summary>
        /// 显示企业名片
        /// </summary>
        /// <param name="qybs">企业标示</param>
        public static void ShowCompanyBigCard(string qybs)
        {
            // A null or empty id opens nothing.
            if (string.IsNullOrEmpty(qybs))
                return;
            string _url = AppUtility.IMHttpServer() + "search/company/?qybs=" + qybs;
            WebForm.Show("企业信息", _url, 680, 525, true, qybs);
        }
        /// <summary>
        /// 显示搜素框
        /// </summary>
        public static void ShowSearch()
        {
            string _url = AppUtility.IMHttpServer() + "search/find/";
            WebForm.Show("搜索", _url, 702, 512, true, "搜索");
        }
        /// <summary>
        /// 显示产品信息
        /// </summary>
        /// <param name="url"></param>
        public static void ShowProductInfo(string url)
        {
            // The '&uuid=' suffix assumes url already carries a query string; with no UUID the url
            // goes through unchanged.
            if (!string.IsNullOrEmpty(UserConfig.UUID))
            {
                url += "&uuid=" + UserConfig.UUID;
            }
            // The height is 80% of the primary screen height, truncated to int; for example, 1080
            // gives 864.
            WebForm.Show("产品详情", url, 990, (int)(SystemParameters.PrimaryScreenHeight * 0.8), true, url);
        }

        public static void ShowPluginDetail(int softid)
        {
            string url = "http://www.partsmall.example/download/softmall.aspx?id=" + softid.ToString() + "&from=sjb.webbrowser";
            WebForm.Show("插件信息", url, 1000, 525, true, softid);
        }
    }
}
