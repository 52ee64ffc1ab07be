using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Windows.Controls;

namespace Galrarix.B
{
    /// <summary>
    /// 拦截内嵌网页（WPF WebBrowser 所包的 IE 控件）要打开的新窗口：NewWindow 的 sender 是该 WebBrowser，
    /// 设 Cancel 则不打开
    /// </summary>
    public class WebBrowserHelper
    {
        public event CancelEventHandler NewWindow;

        private readonly WebBrowser browser;
        private bool connected;

        public WebBrowserHelper(WebBrowser browser)
        {
            this.browser = browser;
            // IE 控件在第一次导航时才建好，建好后再接上它的事件
            browser.Navigated += (s, e) => Connect();
        }

        private void Connect()
        {
            if (connected)
                return;
            object ax = typeof(WebBrowser).GetProperty("AxIWebBrowser2", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(browser, null);
            IConnectionPoint point;
            Guid guid = typeof(DWebBrowserEvents2).GUID;
            ((IConnectionPointContainer)ax).FindConnectionPoint(ref guid, out point);
            int cookie;
            point.Advise(new EventSink(this), out cookie);
            connected = true;
        }

        private bool OnNewWindow()
        {
            CancelEventArgs e = new CancelEventArgs();
            if (NewWindow != null)
                NewWindow(browser, e);
            return e.Cancel;
        }

        [ComImport, Guid("34A715A0-6587-11D0-924A-0020AFC7AC4D"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
        public interface DWebBrowserEvents2
        {
            [DispId(251)]
            void NewWindow2([In, Out, MarshalAs(UnmanagedType.IDispatch)] ref object ppDisp, [In, Out] ref bool Cancel);
        }

        [ClassInterface(ClassInterfaceType.None)]
        public class EventSink : DWebBrowserEvents2
        {
            private readonly WebBrowserHelper helper;

            public EventSink(WebBrowserHelper helper)
            {
                this.helper = helper;
            }

            public void NewWindow2(ref object ppDisp, ref bool Cancel)
            {
                Cancel = helper.OnNewWindow();
            }
        }
    }
}
