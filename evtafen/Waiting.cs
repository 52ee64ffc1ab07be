using System.Windows;

namespace Galrarix.B
{
    /// <summary>
    /// 等待提示：在 owner 上显示 frmWait，CloseWait 关闭
    /// </summary>
    public class Waiting
    {
        private string text;
        private Window owner;
        private frmWait frm;

        public Waiting(string text, Window owner)
        {
            this.text = text;
            this.owner = owner;
        }

        public void ShowWait()
        {
            if (frm != null)
                return;
            frm = new frmWait(text);
            frm.Owner = owner;
            frm.Show();
        }

        public void CloseWait()
        {
            if (frm == null)
                return;
            frm.Close();
            frm = null;
        }
    }
}
