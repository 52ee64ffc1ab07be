using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace Galrarix.Wpf.Controls
{
    /// <summary>
    /// 内嵌网页：包装 WebBrowser（pwb），页面加载完成后引发 Navigated
    /// </summary>
    public class WebBrowserEx : ContentControl
    {
        /// <summary>
        /// 内部的 WebBrowser
        /// </summary>
        public readonly WebBrowser pwb;

        public WebBrowserEx()
        {
            pwb = new WebBrowser();
            pwb.Navigating += (s, e) => { if (Navigating != null) Navigating(this, e); };
            pwb.LoadCompleted += (s, e) =>
            {
                if (e.Uri != null)
                    NavigateUrl = e.Uri.ToString();
                RaiseEvent(new RoutedEventArgs(NavigatedEvent, this));
            };
            Content = pwb;
        }

        /// <summary>
        /// 当前地址
        /// </summary>
        public string NavigateUrl { get; private set; }

        /// <summary>
        /// 当前页面标题
        /// </summary>
        public string Title
        {
            get
            {
                object doc = pwb.Document;
                if (doc == null)
                    return "";
                return Convert.ToString(doc.GetType().InvokeMember("title", BindingFlags.GetProperty, null, doc, null));
            }
        }

        public event NavigatingCancelEventHandler Navigating;

        public static readonly RoutedEvent NavigatedEvent = EventManager.RegisterRoutedEvent("Navigated", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(WebBrowserEx));

        /// <summary>
        /// 页面加载完成
        /// </summary>
        public event RoutedEventHandler Navigated
        {
            add { AddHandler(NavigatedEvent, value); }
            remove { RemoveHandler(NavigatedEvent, value); }
        }

        public void Navigate(string url)
        {
            NavigateUrl = url;
            pwb.Navigate(url);
        }

        /// <summary>
        /// 在当前页面中执行脚本；还没有页面时不执行，返回 null
        /// </summary>
        public object InvokeScript(string scriptName, params object[] args)
        {
            if (pwb.Document == null)
                return null;
            return pwb.InvokeScript(scriptName, args);
        }
    }
}
