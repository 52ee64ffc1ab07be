namespace Galrarix.B
{
    /// <summary>
    /// 网页视窗：在 frmPublicNestHtml 中打开地址
    /// </summary>
    public static class WebForm
    {
        /// <param name="isSingle">同一 tag 只开一个窗体（已打开时激活它）</param>
        public static void Show(string title, string url, int width, int height, bool isSingle, object tag)
        {
            frmPublicNestHtml frm = new frmPublicNestHtml(title, url, width, height, tag);
            if (isSingle)
                SingleWindowHelper.Show(frm);
            else
                frm.Show();
        }
    }
}
