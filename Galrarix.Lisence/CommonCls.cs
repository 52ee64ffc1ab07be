using System;
using System.Windows;
using System.Windows.Controls;
using Galrarix.Lisence;

namespace Galrarix
{
    /// <summary>
    /// 生成模型前的检查（021 MainWindow.MakeModel、024 frmProductInfo 调用）。
    /// </summary>
    public static class CommonCls
    {
        /// <summary>
        /// 检查授权（调用方已设好 SoftReg.ProdID、SoftName、isMain）：已注册或在试用期内返回 0；
        /// 否则显示注册页，关闭后再检查一次，仍未通过返回 1（调用方就此不生成模型）。
        /// </summary>
        public static int MdFileCheckList()
        {
            if (LisenceOk())
                return 0;
            var page = new PageCode();
            var tabs = new TabControl();
            tabs.Items.Add(new TabItem { Header = "注册", Content = page });
            tabs.Items.Add(new TabItem { Header = "如何注册", Content = new PageReg() });
            tabs.Items.Add(new TabItem { Header = "购买方式", Content = new PageWay() });
            tabs.Items.Add(new TabItem { Header = "汇款", Content = new PageRemitMoney() });
            var win = new Window { Title = SoftReg.SoftName, Content = tabs, Width = 480, Height = 300, WindowStartupLocation = WindowStartupLocation.CenterScreen };
            // 注册成功（PageCode.RefreshUI）即关闭
            page.RefreshUI += win.Close;
            win.ShowDialog();
            return LisenceOk() ? 0 : 1;
        }

        // 99 已注册，2、3 试用中；其余（过期、时间倒退、非法证书、检查出错）都不通过
        private static bool LisenceOk()
        {
            DateTime? date = null;
            int code = 0;
            try
            {
                code = SoftReg.GetInstance().CheckLisence(ref date);
            }
            catch (Exception)
            {
            }
            return code == 99 || code == 2 || code == 3;
        }
    }
}
