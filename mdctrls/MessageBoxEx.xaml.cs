namespace Galrarix {
	using System;
	using System.Windows;
	using System.Windows.Controls;
	using System.Runtime.InteropServices;
	using System.Security.Permissions;
	using System.Security;
	using System.Windows.Interop;
	using Galrarix.Wpf.Utility;
	using Galrarix.Wpf.Controls;

	public partial class MessageBoxEx : BaseWindow {
		/// <summary>
		/// 对话框返回结果
		/// </summary>
		private MessageBoxResult dlgResult;

		/// <summary>
		/// 选中项返回结果
		/// </summary>
		private Nullable<bool> isChecked;

		/// <summary>
		/// 构造函数
		/// </summary>
		public MessageBoxEx() {
			InitializeComponent();
		}

		/// <summary>
		/// 获取屏幕上当前激活的窗口句柄
		/// </summary>
		/// <returns>激活的窗口句柄</returns>
		[DllImport("user32.dll")]
		static extern IntPtr GetForegroundWindow();

		/// <summary>
		/// 根据窗体句柄查找窗体
		/// </summary>
		/// <param name="hwnd">窗体句柄</param>
		/// <returns>窗体</returns>
		private static Window GetWindowFromHwnd(IntPtr hwnd) {
			try {
				// FromHwnd returns null when the handle does not belong to a WPF HwndSource in
				// this process, for example when another application is in front; the cast or
				// member access then throws and the catch turns it into null.
				return (Window)HwndSource.FromHwnd(hwnd).RootVisual;
			}
			catch {
				// Any failure, including a RootVisual that is not a Window, means "no owner", and
				// the dialog then opens without one.
				return null;
			}
		}

		/// <summary>
		/// 获取当前处于激活状态的窗口
		/// </summary>
		/// <returns>激活的Window</returns>
		private static Window GetOpener() {
			// GetForegroundWindow reports the foreground window for the whole desktop, not just
			// this application, so the result may be a handle that GetWindowFromHwnd cannot map.
			IntPtr hwnd = GetForegroundWindow();

			return GetWindowFromHwnd(hwnd);
		}

		/// <summary>
		/// 确定按钮
		/// </summary>
		private void btnYes_Click(object sender, RoutedEventArgs e) {
			// The Yes/OK meaning is read back from the button caption, so the caption set in Show
			// ("是" for YesNo and YesNoCancel) must match this literal exactly, or a Yes answer is
			// reported as OK.
			if (btnYes.Content.ToString() == "是") {
				dlgResult = MessageBoxResult.Yes;
			}
			else {
				dlgResult = MessageBoxResult.OK;
			}
			// Setting DialogResult on a window shown with ShowDialog already closes it; the Close
			// call that follows does no harm.
			this.DialogResult = true;
			this.Close();
		}

		/// <summary>
		/// 否/取消按钮
		/// </summary>
		private void btnNo_Click(object sender, RoutedEventArgs e) {
			// btnNo always keeps the caption "否" from the XAML, so under the current Show code
			// this branch always yields No; Cancel only comes from here if the caption is changed.
			if (btnNo.Content.ToString() == "否") {
				dlgResult = MessageBoxResult.No;
			}
			else {
				dlgResult = MessageBoxResult.Cancel;
			}
			this.DialogResult = true;
			this.Close();
		}

		/// <summary>
		/// 取消按钮
		/// </summary>
		private void btnCancel_Click(object sender, RoutedEventArgs e) {
			// Cancel still sets DialogResult to true so the result reaches the caller through
			// dlgResult; the button marked IsCancel would otherwise close the window with
			// DialogResult false.
			dlgResult = MessageBoxResult.Cancel;
			this.DialogResult = true;
			this.Close();
		}

		#region 有参数的Show方法

		/// <summary>
		/// Show方法
		/// </summary>
		/// <param name="messageBoxText">消息内容</param>
		/// <returns>MessageBoxResult</returns>
		[SecurityCritical]
		public static MessageBoxResult Show(string messageBoxText) {
			// Every short overload passes null for the owner and MessageBoxResult.None for the
			// default, so none of them moves focus and closing the window returns None.
			return MessageBoxEx.Show(null, messageBoxText, null, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None);
		}

		/// <summary>
		/// Show方法
		/// </summary>
		/// <param name="messageBoxText">消息内容</param>
		/// <param name="isCheck">是否选中</param>
		/// <param name="checkText">选中信息</param>
		/// <returns>MessageBoxResult</returns>
		[SecurityCritical]
		public static MessageBoxResult Show(string messageBoxText, ref Nullable<bool> isCheck, string checkText) {
			return MessageBoxEx.Show(null, messageBoxText, null, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None, ref isCheck, checkText);
		}

		#endregion

		#region 有所有者Window参数的Show方法

		/// <summary>
		/// Show方法
		/// </summary>
		/// <param name="owner">所有者</param>
		/// <param name="messageBoxText">消息内容</param>
		/// <returns>MessageBoxResult</returns>
		[SecurityCritical]
		public static MessageBoxResult Show(Window owner, string messageBoxText) {
			return MessageBoxEx.Show(owner, messageBoxText, null, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None);
		}

		/// <summary>
		/// Show方法
		/// </summary>
		/// <param name="owner">所有者</param>
		/// <param name="messageBoxText">消息内容</param>
		/// <param name="isCheck">是否选中</param>
		/// <param name="checkText">选中信息</param>
		/// <returns>MessageBoxResult</returns>
		[SecurityCritical]
		public static MessageBoxResult Show(Window owner, string messageBoxText, ref Nullable<bool> isCheck, string checkText) {
			return MessageBoxEx.Show(owner, messageBoxText, null, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None, ref isCheck, checkText);
		}

		#endregion

		#region 有标题参数的Show方法

		/// <summary>
		/// Show方法
		/// </summary>
		/// <param name="messageBoxText">消息内容</param>
		/// <param name="caption">标题</param>
		/// <returns>MessageBoxResult</returns>
		[SecurityCritical]
		public static MessageBoxResult Show(string messageBoxText, string caption) {
			return MessageBoxEx.Show(null, messageBoxText, caption, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None);
		

		}
		/// <summary>
		/// Show方法
		/// </summary>
		/// <param name="messageBoxText">消息内容</param>
		/// <param name="caption">标题</param>
		/// <param name="isCheck">是否选中</param>
		/// <param name="checkText">选中信息</param>
		/// <returns>MessageBoxResult</returns>
		[SecurityCritical]
		public static MessageBoxResult Show(string messageBoxText, string caption, ref Nullable<bool> isCheck, string checkText) {
			return MessageBoxEx.Show(null, messageBoxText, caption, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None, ref isCheck, checkText);
		}


		#endregion

		#region 有所有者Window和标题参数的Show方法

		/// <summary>
		/// Show方法
		/// </summary>
		/// <param name="owner">所有者</param>
		/// <param name="messageBoxText">消息内容</param>
		/// <param name="caption">标题</param>
		/// <returns>MessageBoxResult</returns>
		[SecurityCritical]
		public static MessageBoxResult Show(Window owner, string messageBoxText, string caption) {
			return MessageBoxEx.Show(owner, messageBoxText, caption, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None);
		}
		/// <summary>
		/// Show方法
		/// </summary>
		/// <param name="owner">所有者</param>
		/// <param name="messageBoxText">消息内容</param>
		/// <param name="caption">标题</param>
		/// <param name="isCheck">是否选中</param>
		/// <param name="checkText">选中信息</param>
		/// <returns>MessageBoxResult</returns>
		[SecurityCritical]
		public static MessageBoxResult Show(Window owner, string messageBoxText, string caption, ref Nullable<bool> isCheck, string checkText) {
			return MessageBoxEx.Show(owner, messageBoxText, caption, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None, ref isCheck, checkText);
		}

		#endregion

		#region 有按键类型参数的Show方法

		/// <summary>
		/// Show方法
		/// </summary>
		/// <param name="messageBoxText">消息内容</param>
		/// <param name="caption">标题</param>
		/// <param name="button">按键类型</param>
		/// <returns>MessageBoxResult</returns>
		[SecurityCritical]
		public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button) {
			return MessageBoxEx.Show(null, messageBoxText, caption, button, MessageBoxImage.None, MessageBoxResult.None);
		}

		/// <summary>
		/// Show方法
		/// </summary>
		/// <param name="messageBoxText">消息内容</param>
		/// <param name="caption">标题</param>
		/// <param name="button">按键类型</param>
		/// <param name="isCheck">是否选中</param>
		/// <param name="checkText">选中信息</param>
		/// <returns>MessageBoxResult</returns>
		[SecurityCritical]
		public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, ref Nullable<bool> isCheck, string checkText) {
			return MessageBoxEx.Show(null, messageBoxText, caption, button, MessageBoxImage.None, MessageBoxResult.None, ref isCheck, checkText);
		}

		#endregion

		#region 有所有者Window和按键类型参数的Show方法

		/// <summary>
		/// Show方法
		/// </summary>
		/// <param name="owner">所有者</param>
		/// <param name="messageBoxText">消息内容</param>
		/// <param name="caption">标题</param>
		/// <param name="button">按键类型</param>
		/// <returns>MessageBoxResult</returns>
		[SecurityCritical]
		public static MessageBoxResult Show(Window owner, string messageBoxText, string caption, MessageBoxButton button) {
			return MessageBoxEx.Show(owner, messageBoxText, caption, button, MessageBoxImage.None, MessageBoxResult.None);
		}

		/// <summary>
		/// Show方法
		/// </summary>
		/// <param name="owner">所有者</param>
		/// <param name="messageBoxText">消息内容</param>
		/// <param name="caption">标题</param>
		/// <param name="button">按键类型</param>
		/// <param name="isCheck">是否选中</param>
		/// <param name="checkText">选中信息</param>
		/// <returns>MessageBoxResult</returns>
		[SecurityCritical]
		public static MessageBoxResult Show(Window owner, string messageBoxText, string caption, MessageBoxButton button, ref Nullable<bool> isCheck, string checkText) {
			return MessageBoxEx.Show(owner, messageBoxText, caption, button, MessageBoxImage.None, MessageBoxResult.None, ref isCheck, checkText);
		}
		#endregion

		#region 有按键和图标参数的Show方法

		/// <summary>
		/// Show方法
		/// </summary>
		/// <param name="messageBoxText">消息内容</param>
		/// <param name="caption">标题</param>
		/// <param name="button">按键类型</param>
		/// <param name="icon">图标</param>
		/// <returns>MessageBoxResult</returns>
		[SecurityCritical]
		public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon) {
			return MessageBoxEx.Show(null, messageBoxText, caption, button, icon, MessageBoxResult.None);
		}

		/// <summary>
		/// Show方法
		/// </summary>
		/// <param name="messageBoxText">消息内容</param>
		/// <param name="caption">标题</param>
		/// <param name="button">按键类型</param>
		/// <param name="icon">图标</param>
		/// <param name="isCheck">是否选中</param>
		/// <param name="checkText">选中信息</param>
		/// <returns>MessageBoxResult</returns>
		[SecurityCritical]
		public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, ref Nullable<bool> isCheck, string checkText) {
			return MessageBoxEx.Show(null, messageBoxText, caption, button, icon, MessageBoxResult.None, ref isCheck, checkText);
		}

		#endregion

		#region 有所有者Window和按键和图标参数的Show方法

		/// <summary>
		/// Show方法
		/// </summary>
		/// <param name="owner">所有者</param>
		/// <param name="messageBoxText">消息内容</param>
		/// <param name="caption">标题</param>
		/// <param name="button">按键类型</param>
		/// <param name="icon">图标</param>
		/// <returns>MessageBoxResult</returns>
		[SecurityCritical]
		public static  MessageBoxResult Show(Window owner, string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon) {
			return MessageBoxEx.Show(owner, messageBoxText, caption, button, icon, MessageBoxResult.None);
		}

		/// <summary>
		/// Show方法
		/// </summary>
		/// <param name="owner">所有者</param>
		/// <param name="messageBoxText">消息内容</param>
		/// <param name="caption">标题</param>
		/// <param name="button">按键类型</param>
		/// <param name="icon">图标</param>
		/// <param name="isCheck">是否选中</param>
		/// <param name="checkText">选中信息</param>
		/// <returns>MessageBoxResult</returns>
		[SecurityCritical]
		public static  MessageBoxResult Show(Window owner, string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, ref Nullable<bool> isCheck, string checkText) {
			return MessageBoxEx.Show(owner, messageBoxText, caption, button, icon, MessageBoxResult.None, ref isCheck, checkText);
		}

		#endregion

		#region 有按键和图标和Result参数的Show方法

		/// <summary>
		/// Show方法
		/// </summary>
		/// <param name="messageBoxText">消息内容</param>
		/// <param name="caption">标题</param>
		/// <param name="button">按键类型</param>
		/// <param name="icon">图标</param>
		/// <param name="defaultResult">Result</param>
		/// <returns>MessageBoxResult</returns>
		[SecurityCritical]
		public static  MessageBoxResult Show(string messageBoxText, string caption,  MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult) {
			return MessageBoxEx.Show(null, messageBoxText, caption, button, icon, defaultResult);
		}

		/// <summary>
		/// Show方法
		/// </summary>
		/// <param name="messageBoxText">消息内容</param>
		/// <param name="caption">标题</param>
		/// <param name="button">按键类型</param>
		/// <param name="icon">图标</param>
		/// <param name="defaultResult">Result</param>
		/// <param name="isCheck">是否选中</param>
		/// <param name="checkText">选中信息</param>
		/// <returns>MessageBoxResult</returns>
		[SecurityCritical]
		public static  MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult, ref Nullable<bool> isCheck, string checkText) {
			return MessageBoxEx.Show(null, messageBoxText, caption, button, icon, defaultResult, ref isCheck, checkText);
		}

		#endregion

		#region 有所有者和按键和图标参数的Show方法

		/// <summary>
		/// Show方法
		/// </summary>
		/// <param name="owner">所有者</param>
		/// <param name="messageBoxText">消息内容</param>
		/// <param name="caption">标题</param>
		/// <param name="button">按键类型</param>
		/// <param name="icon">图标</param>
		/// <param name="defaultResult">Result</param>
		/// <returns>MessageBoxResult</returns>
		[SecurityCritical]
		public static  MessageBoxResult Show(Window owner, string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult) {
			// An empty Nullable<bool> keeps the checkbox hidden, so this overload and every
			// overload without isCheck show no checkbox and drop its state.
			Nullable<bool> check= new Nullable<bool>();
			return MessageBoxEx.Show(owner, messageBoxText, caption, button, icon, defaultResult, ref check, null);
		}

		/// <summary>
		/// Show方法
		/// </summary>
		/// <param name="owner">所有者</param>
		/// <param name="messageBoxText">消息内容</param>
		/// <param name="caption">标题</param>
		/// <param name="button">按键类型</param>
		/// <param name="icon">图标</param>
		/// <param name="defaultResult">Result</param>
		/// <param name="isCheck">是否选中</param>
		/// <param name="checkText">选中信息</param>
		/// <returns>MessageBoxResult</returns>
		[SecurityCritical]
		public static  MessageBoxResult Show(Window owner, string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult, ref Nullable<bool> isCheck, string checkText) {
			// With no owner given, the window that has the foreground is used as the owner, so the
			// dialog centres over it (CenterOwner) and takes its title when no caption is passed.
			if (owner == null) {
				owner = MessageBoxEx.GetOpener();
			}

			MessageBoxEx frm = new MessageBoxEx();
			frm.Owner = owner;
			frm.txtMsg.Text = messageBoxText;
			// A null caption falls back to the owner's title; an empty string is kept as given and
			// shows a blank title.
			if (caption != null) {
				frm.Title = caption;
			}
			else if (owner != null) {
				frm.Title = owner.Title;
			}

			// Only the visible buttons differ between modes. For OK and OKCancel the first button
			// keeps its XAML caption "确定", which btnYes_Click maps to OK; for YesNo and
			// YesNoCancel it is relabelled "是", which maps to Yes.
			if (button == MessageBoxButton.OK) {
				frm.btnNo.Visibility = Visibility.Collapsed;
				frm.btnCancel.Visibility = Visibility.Collapsed;
			}
			else if (button == MessageBoxButton.OKCancel) {
				frm.btnNo.Visibility = Visibility.Collapsed;
			}
			else if (button == MessageBoxButton.YesNo) {
				frm.btnYes.Content = "是";
				frm.btnCancel.Visibility = Visibility.Collapsed;
			}
			else if (button == MessageBoxButton.YesNoCancel) {
				frm.btnYes.Content = "是";
			}

			// The checkbox row appears only when the caller passes a non-null isCheck; a null
			// isCheck keeps it collapsed and isChecked stays null, so the ref argument comes back
			// null.
			if (isCheck.HasValue) {
				frm.chkOption.Visibility = Visibility.Visible;
				frm.chkOption.Content = checkText;
				frm.chkOption.IsChecked = isCheck;
				// isChecked is seeded with the starting value because the Checked and Unchecked
				// handlers below only fire on a change; without this an untouched box would report
				// null.
				frm.isChecked = isCheck;

				// Pushing the buttons to the right leaves the checkbox docked on the left side of
				// the same row, instead of the buttons staying centred over it.
				frm.grid.HorizontalAlignment = HorizontalAlignment.Right;
				frm.chkOption.Checked += delegate(object d, RoutedEventArgs e) {
					frm.isChecked = true;
				};
				frm.chkOption.Unchecked += delegate(object d, RoutedEventArgs e) {
					frm.isChecked = false;
				};
			}
			// MessageBoxImage.Information, Error, Stop, Warning and Question share values with the
			// four named members, so each case also covers its aliases; None and any other value
			// hide the image column.
			switch (icon) {
				case MessageBoxImage.Asterisk:
					frm.imgIcon.Source = ImageSourceHelper.GetImageSourceByFile("pack://application:,,,/mdctrls;component/images/msg/msgInfo.png");
					break;
				case MessageBoxImage.Hand:
					frm.imgIcon.Source = ImageSourceHelper.GetImageSourceByFile("pack://application:,,,/mdctrls;component/images/msg/msgError.png");
					break;
				case MessageBoxImage.Exclamation:
					frm.imgIcon.Source = ImageSourceHelper.GetImageSourceByFile("pack://application:,,,/mdctrls;component/images/msg/msgWarn.png");
					break;
				case MessageBoxImage.Question:
					frm.imgIcon.Source = ImageSourceHelper.GetImageSourceByFile("pack://application:,,,/mdctrls;component/images/msg/msgQA.png");
					break;
				default:
					frm.imgIcon.Visibility = Visibility.Collapsed;
					break;
			}

			// Focus only moves keyboard focus; the Enter key still triggers btnYes through
			// IsDefault and Esc triggers btnCancel through IsCancel, whichever default is asked
			// for.
			if (defaultResult == MessageBoxResult.Yes || defaultResult == MessageBoxResult.OK) {
				frm.btnYes.Focus();
			}
			else if (defaultResult == MessageBoxResult.No) {
				frm.btnNo.Focus();
			}
			else if (defaultResult == MessageBoxResult.Cancel) {
				frm.btnCancel.Focus();
			}
			// ShowDialog returns true only when a button handler set DialogResult; closing by the
			// title bar or Alt+F4 leaves it false, so the caller gets defaultResult back instead
			// of dlgResult, which in that case is still its initial value MessageBoxResult.None.
			if (frm.ShowDialog() == true) {
				// The checkbox state is copied back on either path, so a caller learns about a
				// toggled "don't ask again" box even when the dialog was closed without choosing a
				// button.
				isCheck = frm.isChecked;
				return frm.dlgResult;
			}
			isCheck = frm.isChecked;
			return defaultResult;
		}

		#endregion

	}
}
