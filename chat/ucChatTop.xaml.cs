/*
 * Header strip of a chat window. Init fills in the contact's name, number, signature, logo and a
 * label line, then sets the host window's title and icon from them and decides whether the
 * add-contact button shows. It also subscribes to contact add and delete notices until CloseMe
 * detaches it. The sign of the user ID picks what is loaded: negative IDs are LAN peers, positive
 * IDs are regular users, and zero means a company representative found by compId. UI changes go
 * through Dispatcher.Invoke, and the file button passes a chosen path to SendFileEvent.
 */
using Galrarix.Net;
using Galrarix.Wpf;
using Galrarix.Wpf.Utility;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Interop;
namespace Galrarix.B
{
    /// <summary>
    /// ucChatTop.xaml 的交互逻辑
    /// </summary>
    public partial class ucChatTop : DockPanel
    {
        public ucChatTop()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Raised with the session's user ID and the chosen file path once the open-file dialog
        /// returns OK; this control sends nothing itself.
        /// </summary>
        public event SendFileEventHandler SendFileEvent;
        /// <summary> 
        ///  是否已经加载了数据
        /// </summary>
        bool IsDataLoaded = false;
        /// <summary>
        /// 当前会话用户的ID
        /// </summary> 
        int UserID { get; set; }

        /// <summary>
        /// 通过初始化函数传递会话的UserID与CompID
        /// </summary> 
        public void Init(int userId, int compId)
        {
            try
            {
                this.UserID = userId;
                // Zero is the representative case; btnOpenFile_Click also returns at once for it,
                // so the disabled button and that check agree.
                if (userId == 0)
                {
                    //客户代表,设置不可以发送文件
                    this.Dispatcher.Invoke((Action)delegate()
                    {
                        this.btnOpenFile.IsEnabled = false;
                    });
                }
                if (!IsDataLoaded)
                {
                    this.IsDataLoaded = true;
                    LoadChatInfo(userId, compId);
                }

                //设置窗口标题与图标
                this.Dispatcher.Invoke((Action)delegate()
                {
                    // Runs after LoadChatInfo so the title comes from the name placed on the card
                    // button; an empty button gives an empty title.
                    Window win = Window.GetWindow(this);
                    win.Title = (this.btnOpenCompanyCard.Content == null ? "" : this.btnOpenCompanyCard.Content.ToString());
                    win.Icon = this.imgLogo.IconUrl;
                });

                //好友
                if (UserConfig.LoginUserID < 0)
                {
                    this.Dispatcher.Invoke((Action)delegate()
                    {
                        this.btnAddFriend.Visibility = Visibility.Hidden;
                    });
                }
                else if (CheckIsFriend(userId))
                {
                    this.Dispatcher.Invoke((Action)delegate()
                    {
                        this.btnAddFriend.Visibility = Visibility.Hidden;
                    });
                }
                else
                {
                    this.Dispatcher.Invoke((Action)delegate()
                    {
                        this.btnAddFriend.Visibility = Visibility.Visible;
                    });
                }

                // Keeps the add-contact button in step when this contact is added or removed
                // elsewhere, until CloseMe.
                CommonDeleteEvent.SetChangeResFriend += new CommonDeleteEvent.ChangeResFriend(CommonDeleteEvent_SetChangeResFriend);
            }
            catch (Exception err)
            {
                // Any exception from loading, lookup or the window calls ends up in a warning box
                // tied to the host window and does not leave Init.
                MessageBoxEx.Show(Window.GetWindow(this), err.Message, "沟通", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }


        /// <summary>
        /// 关闭会话：不再跟随联系人的增删
        /// </summary>
        public void CloseMe()
        {
            // The event is reached through its type, so until this runs it keeps calling this
            // handler and keeps a reference to this control.
            CommonDeleteEvent.SetChangeResFriend -= CommonDeleteEvent_SetChangeResFriend;
        }

        /// <summary>
        /// Notices for other users are ignored; for this user an add hides the button and a delete
        /// shows it again. The user argument is cast to UserObj, so any other object type throws.
        /// </summary>
        void CommonDeleteEvent_SetChangeResFriend(object user, global::ActionType type)
        {
            if (((UserObj)user).ID != UserID)
            {
                return;
            }
            if (type == global::ActionType.Add)
            {
                this.btnAddFriend.Visibility = Visibility.Hidden;
            }
            else if (type == global::ActionType.Delete)
            {
                this.btnAddFriend.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// 是否是 联系人
        /// </summary> 
        private bool CheckIsFriend(int userId)
        {
            // Positive IDs are matched against the friend list by ID, one entry at a time; zero
            // and negative IDs count as friends so no add button appears.
            if (userId > 0)
            {
                var friends = User.GetFriendList(false);
                foreach (var item in friends)
                {
                    if (item.ID == userId)
                    {
                        return true;
                    }
                }
                return false;
            }
            else
            {
                return true;//不是普通用户,不用设置成 "添加联系人"
            }
        }

        /// <summary>
        /// 获取与当前聊天用户相关的信息
        /// </summary> 
        private void LoadChatInfo(int userId, int compId)
        {
            // For a LAN peer the header gets the default logo, the peer's IP address as name and a
            // LAN label; an ID the queue does not know leaves the header blank.
            if (userId < 0)
            {
                //局域网用户
                System.Net.IPEndPoint lan = Net.LanUserQueue.Get(userId);
                if (lan != null)
                {
                    this.Dispatcher.Invoke((Action)delegate()
                    {
                        this.imgLogo.IconUrl = Wpf.Utility.ImageSourceHelper.GetImageSourceByFile("pack://application:,,,/butility;component/images/userDefaultLogo.jpg");
                        this.btnOpenCompanyCard.Content = lan.Address.ToString();
                        this.txtSign.Text = "局域网";
                    });
                }
                return;
            }

            if (userId > 0)
            {
                // Positive IDs load the user's basic details; a null result leaves the header
                // blank.
                UserObj user = User.GetInfo(userId, DataLevel.Level1, false);
                if (user == null)
                {
                    return;
                }
                this.Dispatcher.Invoke((Action)delegate()
                {
                    this.btnOpenCompanyCard.Content = user.ViewName;
                    this.txtMelvaria.Text = user.MelvariaNumber;
                    this.txtSubName.Text = user.Signature;
                    //设置头像
                    this.imgLogo.IconUrl = Wpf.Utility.ImageSourceHelper.GetImageSourceByFile(ImageUtility.GetUserLogoPath(userId, user.CompID, false, ""));

                    // With a company, the label is the colleague text plus "·" and the duty for
                    // the login's own company, or else the other company's name; without a company
                    // it is the personal label.
                    if (user.CompID > 0)
                    {
                        if (UserConfig.LoginCompanyID == user.CompID)//就是自己的公司
                        {
                            this.txtSign.Text = "同事" + (string.IsNullOrEmpty(user.Duty) ? "" : "·" + user.Duty);
                        }
                        else
                        {
                            CompanyObj comp = Company.GetInfo(user.CompID, DataLevel.Level1);
                            this.txtSign.Text = comp.Name;
                        }
                        // Each call adds another Click handler; because IsDataLoaded limits
                        // LoadChatInfo to one run, the card opens once per click.
                        this.btnOpenCompanyCard.Click += delegate(object sender, RoutedEventArgs e)
                        {
                           SingleWindowHelper.Show(new frmPersonBigCard(userId));
                        };
                    }
                    else
                    {
                        this.txtSign.Text = "个人";
                        this.btnOpenCompanyCard.Click += delegate(object sender, RoutedEventArgs e)
                        {
                            SingleWindowHelper.Show(new frmPersonBigCard(userId));
                        };
                    }
                });
            }
            else
            {
                //客户代表，添加一个客户代表
                CompanyObj comp = Company.GetInfo(compId, DataLevel.Level2);
                this.Dispatcher.Invoke((Action)delegate()
                {
                    this.btnOpenCompanyCard.Content = comp.Name;
                    this.txtMelvaria.Text = comp.MelvariaNumber;
                    this.txtSubName.Text = comp.MainProduct;
                    // The city alone is shown when province and city are equal; otherwise both
                    // appear separated by a space.
                    this.txtSign.Text = comp.Province == comp.City ? comp.City : comp.Province + " " + comp.City;
                    //设置头像
                    this.imgLogo.IconUrl = Wpf.Utility.ImageSourceHelper.GetImageSourceByFile(ImageUtility.GetCompLogoPath(compId, false));
                    // The company card is opened by "shop" followed by the ID, so compId 42 gives
                    // "shop42".
                    this.btnOpenCompanyCard.Click += delegate(object sender, RoutedEventArgs e)
                    {
                        Card.ShowCompanyBigCard("shop" + compId);
                    };
                });
            }
        }

        /// <summary>
        /// Replaced by a new tooltip for each offline warning; StaysOpen false lets it close on the
        /// next click elsewhere.
        /// </summary>
        private System.Windows.Controls.ToolTip tool = new System.Windows.Controls.ToolTip();

        private void btnOpenFile_Click(object sender, RoutedEventArgs e)
        {
            // Sending needs the login to be online or the contact to be a known LAN peer;
            // otherwise a tooltip below the button shows the offline message and nothing happens.
            if (!UserConfig.IsOnLine && Net.LanUserQueue.Get(UserID) == null)
            {
                tool = new System.Windows.Controls.ToolTip();
                tool.Content = UserConfig.offlinetip;
                tool.PlacementTarget = btnOpenFile;
                tool.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                tool.IsOpen = true;
                tool.StaysOpen = false;
                return;
            }
            // Representative sessions, user ID zero, never send files.
            if (this.UserID == 0)
            {
                return;
            }
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.Filter = "所有文件(*.*)|*.*";
            dialog.Title = "请选择需要发送的文件：";
            // ShowDialog returns a nullable bool, so only an explicit true goes on; with no
            // subscriber the chosen file is dropped.
            if (dialog.ShowDialog() == true)
            {
                if (SendFileEvent != null)
                {
                    SendFileEvent(this.UserID, dialog.FileName);
                }
            }
        }

        private void btnAddFriend_Click(object sender, RoutedEventArgs e)
        {
            // Loads the contact again to get the number for the friend request window; a null
            // result is reported as a network failure.
            UserObj user = User.GetInfo(UserID, DataLevel.Level1, false);
            if (user == null)
            {
                MessageBoxEx.Show("访问网络失败！", "添加联系人", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            frmFriendApply frm = new frmFriendApply(user.MelvariaNumber);
            frm.Show();
        }
    }
}
