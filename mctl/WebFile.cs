using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using Microsoft.Win32;

namespace Melvaria
{
    /// <summary>
    /// 附件。一条记录的附件放在 Web 服务所在站点的 folder + id + "/" 目录下 (相对 WebSrv.srv.Url)：
    /// GET 目录地址返回文件名，每行一个；PUT 文件地址上传；DELETE 文件地址删除；GET 文件地址下载。
    /// 面板中每个附件是一个 DockPanel，Uid 为文件地址 (未上传的为本地路径)，Tag 为尚未上传的本地路径 (已在服务器上的为 null)。
    /// </summary>
    public static class WebFile
    {
        private static string Dir(string folder, string id)
        {
            return new Uri(new Uri(WebSrv.srv.Url), folder + id + "/").AbsoluteUri;
        }

        /// <summary>
        /// 列出服务器上的附件；editable 时每个附件带删除按钮。
        /// </summary>
        public static void FillControl(Panel panel, string folder, string id, bool editable)
        {
            string dir = Dir(folder, id);
            string list;
            using (WebClient client = new WebClient { Encoding = Encoding.UTF8 })
            {
                list = client.DownloadString(dir);
            }
            foreach (string name in list.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                AddItem(panel, name, null, dir + Uri.EscapeDataString(name), editable);
            }
        }

        /// <summary>
        /// 选择本地文件加入面板，待 Upload 上传。
        /// </summary>
        public static void Select(Panel panel)
        {
            OpenFileDialog dlg = new OpenFileDialog { Multiselect = true };
            if (dlg.ShowDialog() == true)
            {
                foreach (string file in dlg.FileNames)
                {
                    AddItem(panel, Path.GetFileName(file), file, file, true);
                }
            }
        }

        /// <summary>
        /// 上传面板中尚未上传的文件，progress 显示正在上传的文件名。服务器拒收一个文件时提示并返回 false，
        /// 已上传的不再重传。
        /// </summary>
        public static bool Upload(Panel panel, Label progress, string folder, string id)
        {
            string dir = Dir(folder, id);
            using (WebClient client = new WebClient())
            {
                for (int i = 0; i < panel.Children.Count; i++)
                {
                    FrameworkElement item = (FrameworkElement)panel.Children[i];
                    string file = item.Tag as string;
                    if (file == null) continue;
                    string name = Path.GetFileName(file);
                    progress.Content = "正在上传 " + name + " ...";
                    // 先让标签显示出来再上传
                    progress.Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate { }));
                    try
                    {
                        client.UploadData(dir + Uri.EscapeDataString(name), "PUT", File.ReadAllBytes(file));
                    }
                    catch (WebException err)
                    {
                        MessageBox.Show(name + "：" + err.Message, "上传附件", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return false;
                    }
                    item.Tag = null;
                    item.Uid = dir + Uri.EscapeDataString(name);
                }
            }
            return true;
        }

        private static void AddItem(Panel panel, string name, string file, string uid, bool editable)
        {
            DockPanel item = new DockPanel { Tag = file, Uid = uid, Margin = new Thickness(0, 0, 8, 0) };
            if (editable)
            {
                Button btnDel = new Button
                {
                    Content = "×",
                    Padding = new Thickness(2, 0, 2, 0),
                    Margin = new Thickness(2, 0, 0, 0),
                    ToolTip = "删除附件"
                };
                btnDel.Click += btnDel_Click;
                DockPanel.SetDock(btnDel, Dock.Right);
                item.Children.Add(btnDel);
            }
            Hyperlink link = new Hyperlink();
            link.Inlines.Add(name);
            link.Click += link_Click;
            TextBlock txt = new TextBlock();
            txt.Inlines.Add(link);
            item.Children.Add(txt);
            panel.Children.Add(item);
        }

        //打开附件
        private static void link_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                FrameworkElement item = (FrameworkElement)((TextBlock)((Hyperlink)sender).Parent).Parent;
                Process.Start(item.Uid);
            }
            catch (Exception err)
            {
                MessageBox.Show(err.Message, "附件", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        //删除附件：已在服务器上的先从服务器删除
        private static void btnDel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                FrameworkElement item = (FrameworkElement)((Button)sender).Parent;
                if (item.Tag == null)
                {
                    using (WebClient client = new WebClient())
                    {
                        client.UploadData(item.Uid, "DELETE", new byte[0]);
                    }
                }
                ((Panel)item.Parent).Children.Remove(item);
            }
            catch (Exception err)
            {
                MessageBox.Show(err.Message, "删除附件", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
    }
}
