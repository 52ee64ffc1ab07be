/*
 * Builds an emoticon picker from the files in the Emotion\Thumb folder under the application base,
 * adding one ucChatMainEmotion per file. Choosing an item passes it to ChooseEmotionEvent
 * subscribers, then clears the selection and hides the window.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;

using Galrarix.Net;

using Microsoft.Win32;

namespace Galrarix.B
{
    /// <summary>
    /// 选择表情窗体
    /// </summary>
    public partial class frmEmotion : Wpf.Controls.BaseWindow
    {
        public frmEmotion()
        {
            this.InitializeComponent();
            try
            {
                // Any failure, such as a missing folder, is swallowed by the empty catch, which
                // leaves the list empty or partly filled.
                DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "\\Emotion\\Thumb");
                FileInfo[] finfo = dir.GetFiles();
                for (int i = 0; i < finfo.Length; i++)
                {
                    // Keeps the text after the last backslash, so "C:\App\Emotion\Thumb\smile.gif"
                    // gives "smile.gif", extension included.
                    string displayname = finfo[i].FullName.Substring(finfo[i].FullName.LastIndexOf("\\") + 1);
                    ucChatMainEmotion uc = new ucChatMainEmotion(finfo[i].FullName, displayname);
                    listbox.Items.Add(uc);
                }
            }
            catch { }
            
        }

        public delegate void ChooseEmotion(ucChatMainEmotion uce);
        public event ChooseEmotion ChooseEmotionEvent;

        private void ChooseE(ucChatMainEmotion uc)
        {
            // Without subscribers the event is null, so it is not invoked.
            if (ChooseEmotionEvent != null)
            {
                ChooseEmotionEvent(uc);
            }
        }

        private void listbox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The selection is cleared after each choice, so the same emoticon can be picked again;
            // clearing it raises this event with null, which is ignored.
            ucChatMainEmotion uc = (ucChatMainEmotion)listbox.SelectedItem;
            if (uc == null) return;
            this.ChooseE(uc);
            listbox.SelectedItem = null;
            this.Hide();
        }

        private void BaseWindow_Deactivated(object sender, EventArgs e)
        {
            // Hiding keeps the window and its loaded list for later display.
            this.Hide();
        }


    }

}
