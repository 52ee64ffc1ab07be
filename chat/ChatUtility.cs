/*
 * Opens, finds and reactivates chat windows among the application's open windows, and lets
 * controls find the chat window or chat control that holds them. UserConfig.ChartMerge picks the
 * mode: when it is 0 every conversation shares one frmChat window, otherwise windows are looked up
 * per user, or per company for group chats. StartChat looks for a window with GetOpenedChatWindow,
 * creates and shows one if none is found, restores it if minimized, then passes the conversation
 * to the window's own StartChat.
 */
using System;
using System.Linq;
using System.Windows;

namespace Galrarix.B
{
    public static class ChatUtility
    {
        /// <summary>
        /// 打开或激活一个聊天窗口
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="compId"></param>
        /// <returns></returns>
        public static frmChat StartChat(int userId, int compId)
        {
            // Any exception is swallowed, and the method then returns null.
            try
            {
                frmChat frm = null;
                if (UserConfig.ChartMerge == 0)
                {
                   
                    // With IsMerge true, any open frmChat matches, so the first one found is
                    // reused for every conversation.
                    frm = GetOpenedChatWindow(true);
                }
                else
                {
                    frm = GetOpenedChatWindow(false, userId, compId);
                }
                if (frm == null)
                {
                    frm = new frmChat();
                    // IDs are stored only in per-user mode, so a later per-user lookup in
                    // GetOpenedChatWindow can find this window again.
                    if (UserConfig.ChartMerge == 1)
                    {
                        frm.UserID = userId;
                        frm.CompID = compId;
                    }
                    frm.Show();
                }
                // Only a minimized window is restored and activated here; a window already in
                // normal state is left as it is.
                if (frm.WindowState == WindowState.Minimized)
                {
                    frm.WindowState = WindowState.Normal;
                    frm.Activate();
                }
                // This runs for both reused and newly created windows.
                frm.StartChat(userId, compId);
                return frm;
            }
            catch
            {

            }
            return null;
        }

        public static Boolean IsOpenedChatForm(int userId)
        {
            // Answers from TempMessage.CurrentChatUsers rather than by scanning the open windows.
            return TempMessage.CurrentChatUsers.Contains(userId);
        }

        /// <summary>
        /// 从当前应用程序已打开的窗口中获取对应的聊天窗口，如果不存在返回null
        /// </summary>
        /// <param name="userId">为0时按照群聊窗口处理</param>
        /// <param name="compId"></param>
        /// <returns></returns>
        public static frmChat GetOpenedChatWindow(bool IsMerge, int userId = 0, int compId = 0)
        {
            try
            {
                foreach (var item in Application.Current.Windows)
                {
                    if (item is frmChat)
                    {
                        frmChat f = (frmChat)item;
                        // Example: userId 5 matches a window whose UserID is 5, whatever its
                        // CompID is; userId 0 with compId 3 matches only a window with UserID 0
                        // and CompID 3.
                        if (IsMerge || ((userId != 0 && f.UserID == userId) || (userId == 0 && f.UserID == 0 && f.CompID == compId)))
                        {
                            return f;
                        }
                    }
                }
                return null;
            }
            catch (Exception)
            {
                // An exception while scanning is reported the same way as no match.
                return null;
            }
        }

        //获取指定控件所属的父窗口 frmChat
        internal static frmChat Owner(this FrameworkElement child)
        {
            return Window.GetWindow(child) as frmChat;
        }
        //在指定控件的可视化树中，自下而上搜索ChatControl控件
        internal static ucChat ChatControl(this FrameworkElement child)
        {
            // Walks up the logical Parent chain, one level per recursive call, until the direct
            // parent is a ucChat.
            ucChat chatControl = child.Parent as ucChat;
            if (chatControl != null)
            {
                return chatControl;
            }
            return ChatControl(child.Parent as FrameworkElement);
        }
        internal static ucChatMain ChatMainControl(this FrameworkElement child)
        {
            return child.ChatControl().chatMain;
        }
    }
}
