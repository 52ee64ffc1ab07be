/*
 * Feedback form that validates a suggestion, a contact name and a phone number, posts them with
 * the user id to the feedback API, and shows the server's reply. CheckInput stops at the first bad
 * field and focuses it. The phone box is guarded in layers: key filtering, digit checks on typed
 * and pasted text, and a TextChanged undo of any insertion that leaves the text non-numeric.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Galrarix.Wpf.Controls;
using Galrarix.Net;
using Galrarix;
using System.Text.RegularExpressions;
using Galrarix.Wpf;
namespace Galrarix.B
{
    /// <summary>
    /// frmFeedback.xaml 的交互逻辑
    /// </summary>
    public partial class frmFeedback : BaseWindow
    {
        /// <summary>
        /// 默认输入字符
        /// </summary>
        public static string g_str = "请在此输入您需要反馈的信息，我们会尽快与您联系！";
        public frmFeedback()
        {
            InitializeComponent();
            this.Tag = "frmFeedback";
        }

        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            
        }

        private void btnSubmit_Click(object sender, RoutedEventArgs e)
        {
            if(!CheckInput())
            {
                return;
            }


            Dictionary<string, string> _dic = new Dictionary<string, string>();
            // "-1" is sent when no user is logged in, that is, when LoginUserID is 0 or less.
            string userid = "-1";
            string contact = this.txtContact.Text.Trim();
            string tel = this.txtTel.Text.Trim();
            if (UserConfig.LoginUserID > 0)
            {
                userid = UserConfig.LoginUserID.ToString();
                
            }            
            _dic.Add("UserID", userid);
            _dic.Add("Contact", contact);
            _dic.Add("Tel", tel);
            // The suggestion is sent untrimmed, although CheckInput judged its trimmed form.
            _dic.Add("Suggestion", this.txtSuggestions.Text);
            JsonObj _retOBJ = WebAPI.Post(InterfaceUrl.IUrl + InterfaceUrl.IFeedbackInfo, _dic);
            // State "1" counts as success: Data is shown and the form closes. Otherwise Message is
            // shown and the form stays open for another try.
            if (MdConvert.ToString(_retOBJ.Get("State"), "") == "1")
            {
                MessageBoxEx.Show(MdConvert.ToString(_retOBJ.Get("Data"), ""));
                this.Close();
            }
            else
            {
                MessageBoxEx.Show(MdConvert.ToString(_retOBJ.Get("Message"), ""));
            }
        }

        private void txtTel_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if(!isNumberic(e.Text))
            {
                e.Handled = true;
            }
            else
            {
                
                e.Handled = false;
            }
        }

        /// <summary>
        /// 验证手机/电话的格式
        /// </summary>
        /// <param name="str_telephone"></param>
        /// <returns></returns>
        public  bool IsTelephone(string str_telephone)
        {
            // There are three alternatives: 0 plus 2–3 digits, a hyphen and 7–8 digits; the same
            // code in parentheses; or 0 followed by 9–11 digits as the whole string. Only the last
            // is anchored, so the first two also match inside longer text; for example,
            // "010-12345678" matches the first.
            return Regex.IsMatch(str_telephone, @"0\d{2,3}-\d{7,8}|\(0\d{2,3}\)\d{7,8}|^0\d{9,11}$");
        }
        /// <summary>
        /// 验证手机/电话格式
        /// </summary>
        /// <param name="str_handset"></param>
        /// <returns></returns>
        public  bool IsHandset(string str_handset)
        {
            // Requires a leading 1, one character from the bracket class, one digit and 4–8 more,
            // so 7 to 11 characters in all. For example, "13812345678" is 1, 3, 8 and eight
            // digits.
            return Regex.IsMatch(str_handset, @"^1[3|4|5|8][0-9]\d{4,8}$");
        }
        /// <summary>
        /// 检查输入数据
        /// </summary>
        /// <returns></returns>        
        public bool CheckInput()
        {

            // Fields are checked in the order suggestion, contact, phone. An empty field only gets
            // focus, while length and format failures also show a message.
            string suggestionStr = this.txtSuggestions.Text.Trim();
          
            //验证反馈
            if (suggestionStr=="")
            {
                this.txtSuggestions.Focus();
                return false;
            }

            if (suggestionStr.Length > 1000)
            {
                MessageBoxEx.Show("反馈字数超过1000字。");
                this.txtSuggestions.Focus();
                return false;
            }

            //反馈默认文字
            if (suggestionStr.Equals(g_str))
            {
                // The untouched placeholder counts as no feedback.
                this.txtSuggestions.Focus();
                return false;
            }

            string contactStr = this.txtContact.Text.Trim();
            //验证联系人
            if (contactStr== "")
            {
                this.txtContact.Focus();
                return false;
            }

            if (contactStr.Length > 25)
            {
                MessageBoxEx.Show("联系人名最多为20个字符。");
                this.txtContact.Focus();
                return false;
            }

            string telStr = this.txtTel.Text.Trim();
            if (telStr=="")
            {
                this.txtTel.Focus();
                return false;
            }
            else
            {
                // The phone passes if either the mobile pattern or the landline pattern accepts
                // it.
                if (!this.IsHandset(telStr) && !this.IsTelephone(telStr))
                {
                    this.txtTel.Focus();
                    MessageBoxEx.Show("手机/电话的格式不正确。");
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// 判断是否为整数
        /// </summary>
        /// <param name="_string">自由数字和非数字共存的字符串</param>
        /// <returns>是否全为数字</returns>
        public static bool isNumberic(string _string)
        {
            // Null or empty is not numeric. char.IsDigit also accepts non-ASCII decimal digits;
            // for example, "12a" fails at 'a'.
            if (string.IsNullOrEmpty(_string))
                return false;
            foreach (char c in _string)
            {
                if (!char.IsDigit(c))
                    return false;
            }
            return true;
        }

        private void txtTel_Pasting(object sender, DataObjectPastingEventArgs e)
        {
            // Pasted text must be all digits, and a paste without string data is refused.
            if (e.DataObject.GetDataPresent(typeof(string)))
            {
                if (!isNumberic((String)e.DataObject.GetData(typeof(string))))
                {
                    e.CancelCommand();
                }
            }
            else
            {
                e.CancelCommand();
            }
        }

        private void txtTel_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
                e.Handled = true;
            }

        }

        private void txtTel_KeyDown(object sender, KeyEventArgs e)
        {
            TextBox tb = sender as TextBox;
            // Allows numpad digits and decimal, and top-row digits and period without Shift, but
            // refuses a second '.'. Every other key is marked handled.
            if ((e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) || (e.Key == Key.Decimal))
            {
                if (tb.Text.Contains(".") && e.Key == Key.Decimal)
                    e.Handled = true;
                else
                    e.Handled = false;
            }
            else if (((e.Key >= Key.D0 && e.Key <= Key.D9) || e.Key == Key.OemPeriod) && e.KeyboardDevice.Modifiers != ModifierKeys.Shift)
            {
                if (tb.Text.Contains(".") && e.Key == Key.OemPeriod)
                    e.Handled = true;
                else
                    e.Handled = false;
            }
            else
            {
                e.Handled = true;
            }
        }

        private void txtTel_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox tb = sender as TextBox;
            TextChange[] tc = new TextChange[e.Changes.Count];
            e.Changes.CopyTo(tc, 0);
            // Only the first change is examined. If an insertion leaves text that does not parse
            // as a double, it is removed and the caret returns to its start; for example, "123a"
            // reverts to "123" with the caret at 3. That removal raises TextChanged again with
            // nothing added, so it passes.
            int offset = tc[0].Offset;
            if (tc[0].AddedLength > 0)
            {
                double num = 0;
                if (!Double.TryParse(tb.Text, out num))
                {
                    tb.Text = tb.Text.Remove(offset, tc[0].AddedLength);
                    tb.Select(offset, 0);
                }
            }
        }

        private void txtSuggestions_GotFocus(object sender, RoutedEventArgs e)
        {
            // Clears the placeholder on focus and switches the text colour to black.
            if (this.txtSuggestions.Text.Trim().Equals(g_str))
            {
                this.txtSuggestions.Text = "";
                this.txtSuggestions.Foreground = new SolidColorBrush(Color.FromRgb(0, 0, 0));
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

    }
}
