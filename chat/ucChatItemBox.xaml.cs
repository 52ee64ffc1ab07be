using System;
using System.Windows;
using System.Windows.Controls;
using Galrarix.Net;

namespace Galrarix.B
{
    /// <summary>
    /// 会话列表: one button per conversation open in a frmChat (Tag = user and company). Clicking one shows its
    /// conversation; the list is shown from two conversations on.
    /// </summary>
    public partial class ucChatItemBox : StackPanel
    {
        private const int ListWidth = 150;

        public ucChatItemBox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Adds the conversation if it is not listed yet, then shows it.
        /// </summary>
        public void Init(int userId, int compId)
        {
            Button item = GetItem(userId, compId);
            if (item == null)
            {
                item = new Button() { Tag = new int[] { userId, compId }, Content = "", HorizontalContentAlignment = HorizontalAlignment.Left, Margin = new Thickness(2) };
                item.Click += (s, e) => ShowItem(userId, compId);
                this.Children.Add(item);
                Button named = item;
                System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    string name = GetName(userId, compId);
                    this.Dispatcher.Invoke(new Action(() => { named.Content = name; }));
                });
            }
            ShowItem(userId, compId);
        }

        /// <summary>
        /// Takes the conversation off the list and shows the last one left.
        /// </summary>
        public void CloseChatItem(int userId, int compId)
        {
            Button item = GetItem(userId, compId);
            if (item != null)
            {
                this.Children.Remove(item);
            }
            if (this.Children.Count > 0)
            {
                int[] last = (int[])((Button)this.Children[this.Children.Count - 1]).Tag;
                ShowItem(last[0], last[1]);
            }
        }

        private void ShowItem(int userId, int compId)
        {
            foreach (Button child in this.Children)
            {
                int[] ids = (int[])child.Tag;
                child.FontWeight = ids[0] == userId && ids[1] == compId ? FontWeights.Bold : FontWeights.Normal;
            }
            this.Visibility = this.Children.Count >= 2 ? Visibility.Visible : Visibility.Collapsed;
            frmChat owner = this.Owner();
            owner.SetChatListWidth(this.Children.Count >= 2 ? ListWidth : 0);
            owner.ShowChat(userId, compId);
        }

        private Button GetItem(int userId, int compId)
        {
            foreach (Button child in this.Children)
            {
                int[] ids = (int[])child.Tag;
                if (ids[0] == userId && ids[1] == compId)
                {
                    return child;
                }
            }
            return null;
        }

        /// <summary>
        /// The user's name, a LAN user's address, or for a customer representative (user 0) the company's name.
        /// </summary>
        private static string GetName(int userId, int compId)
        {
            try
            {
                if (userId > 0)
                {
                    UserObj user = User.GetInfo(userId);
                    return user == null ? userId.ToString() : user.ViewName;
                }
                if (userId < 0)
                {
                    System.Net.IPEndPoint lan = LanUserQueue.Get(userId);
                    return lan == null ? "局域网" : lan.Address.ToString();
                }
                CompanyObj comp = Company.GetInfo(compId, DataLevel.Level1);
                return comp == null ? "" : comp.Name;
            }
            catch (Exception)
            {
                return userId.ToString();
            }
        }
    }
}
