/*
 * A WPF window that hosts an embedded web browser: the constructor sizes the window, normalizes
 * the address and navigates to it, while a helper around the inner browser intercepts new-window
 * requests. Item links and portal root links are opened as in-app cards, and other links go to an
 * external opener.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.InteropServices;
using System.Web.Script.Serialization;
using System.ComponentModel;

namespace Galrarix.B
{
    public partial class frmPublicNestHtml : Galrarix.Wpf.Controls.BaseWindow
    {
        #region 构造函数
        public frmPublicNestHtml()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 根据地址打开网页视窗
        /// </summary>
        /// <param name="title">标题</param>
        /// <param name="url">地址</param>
        /// <param name="width">宽度</param>
        /// <param name="heigth">高度</param>
        /// <param name="tag"></param>
        public frmPublicNestHtml(string title, string url, int width, int heigth, object tag = null)
        {
            this.InitializeComponent();
            this.Tag = tag;
            this.Title = title;
            this.Width = width;
            this.Height = heigth + 3;
            if (url.Contains("about:"))
            {
                // Drops the first six characters, the length of "about:", so "about:host/page"
                // becomes "host/page".
                url = url.Substring(6);
            }
            if (!url.Contains("http://") && !url.Contains("https://"))
            {
                url = "http://" + url;
            }
            if (UserConfig.LoginUserID > 0)
            {
                // When a user is logged in, that user's list data is serialized to JSON and passed
                // to a page script.
                this.wb1.InvokeScript("user.writeAndChangeTitle()",
                    new object[]
                    {
                        new JavaScriptSerializer().Serialize(UserConfig.LoggedData[UserConfig.LoginUserID].GetList())
                    });
            }
            wb1.Navigate(url);
            // The helper wraps the inner browser so that its new-window requests can be handled
            // here.
            WebBrowserHelper helper = new WebBrowserHelper(this.wb1.pwb);
            helper.NewWindow += WebBrowserHelper_NewWindow;

        }
        private void WebBrowserHelper_NewWindow(object sender, CancelEventArgs e)
        {
            dynamic browser = sender;
            string url = browser.Document.activeElement.ToString();
            if (url.Contains("/item"))
            {
                if (!url.Contains("from=sjb.webbrowser"))
                {
                    // The marker is joined with "&" if a query string already exists, otherwise
                    // with "?".
                    if (url.IndexOf("?") > 0)
                        url += "&from=sjb.webbrowser";
                    else
                        url += "?from=sjb.webbrowser";
                }
                Card.ShowProductInfo(url);
                e.Cancel = true;
            }
            else if (url.Trim('/').EndsWith("parts-portal.example"))
            {
                string spUrl = url.ToString().Substring(url.IndexOf("//") + 2);
                Card.ShowCompanyBigCard(spUrl.Substring(0, spUrl.IndexOf('.')));
                e.Cancel = true;
            }
            else
            {
                if (url.EndsWith("from=sjb.webbrowser"))
                {
                    // Cuts at the last "&" or "?", so "x?a=1&from=sjb.webbrowser" becomes "x?a=1".
                    int cut = Math.Max(url.LastIndexOf('&'), url.LastIndexOf('?'));
                    if (cut >= 0)
                        url = url.Substring(0, cut);
                }
                AppUtility.OpenUrl(url);
                // Every branch cancels the browser's own new window.
                e.Cancel = true;
            }
        }
    
        #endregion

        #region System.Runtime.InteropServices

        [DllImport("wininet.dll",
           CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool InternetSetCookie(string lpszUrlName, string lbszCookieName, string lpszCookieData);
        #endregion

       

        #region 界面事件
        private void wb1_Navigated(object sender, RoutedEventArgs e)
        {
           
            // After each navigation, the window title follows the page title.
            this.Title = wb1.Title;

            
        }

   
        #endregion

        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {

        }
    }
}
