/*
 * Modal dialog that asks for one name, prefilled by the caller, and returns the trimmed entry in
 * returnname with DialogResult true. Cancel and the bound command both end with DialogResult false
 * and leave returnname empty, so callers should read it only after a true result.
 */
using Galrarix;
using Galrarix.Wpf;
using Galrarix.Wpf.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
namespace Galrarix.B
{
    public partial class frmChangeName : BaseWindow
    {
        public enum OpType
        {
            Mag,
            Plugin
        }
        public string returnname = "";
        public frmChangeName(string tempname = "")
        {
            InitializeComponent();
            txtName.Text = tempname;
        }

        /// <summary>
        /// Mag keeps the default title and leaves the box empty. Plugin centres the window on its
        /// owner, retitles it and prefills the name only when it is non-empty.
        /// </summary>
        public frmChangeName(OpType type,string tempname = "")
        {
            InitializeComponent();
            switch (type)
            {
                case OpType.Mag:
                    break;
                case OpType.Plugin:
                    this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    this.Title = "插件分组";
                    if (MdConvert.ToString(tempname, "") != "")
                    {
                        txtName.Text = tempname;
                    }
                    break;
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Whitespace-only input is refused with a warning, and the dialog stays open.
            if (string.IsNullOrEmpty(txtName.Text.Trim()))
            {
                MessageBoxEx.Show("请输入名称",null,MessageBoxButton.OK,MessageBoxImage.Warning);
                return;
            }
            // returnname is set before DialogResult, so it is ready when ShowDialog returns.
            returnname = txtName.Text.Trim();
            this.DialogResult = true;
            this.Close();
        }

        private void btnCancle_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            this.txtName.Focus();
        }

        private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
    }
}
