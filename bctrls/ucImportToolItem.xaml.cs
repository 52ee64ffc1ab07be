/*
 * Shows one plug-in entry in a list. It keeps the plug-in's full path and displays the file name
 * without its extension, along with an info text and tooltip. Its small button removes the entry
 * from its parent ListBox.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace Galrarix.B
{
    /// <summary>
    /// ucImportToolItem.xaml 的交互逻辑
    /// </summary>
    public partial class ucImportToolItem : UserControl
    {
        /// <summary>
        /// Starts as an empty string, so PlugInPath returns "" rather than null before
        /// SetPlugInPath is called.
        /// </summary>
        private string  m_Path="";
        public ucImportToolItem()
        {
            InitializeComponent();
        }
        public string PlugInPath
        {
            get
            {
               return  m_Path;
            }
        }
        public string PlugInName
        {
            get
            {
                // The name is read back from the displayed text and trimmed.
                return this.txtPlugInName.Text.Trim();
            }
        }
        public void SetPlugInfo(string strInfo)
        {
            this.txtPlugInfo.Text = strInfo;
        }
        public void SetInfoToolTips(string strInfo)
        {
            this.txtPlugInfo.ToolTip = strInfo;
        }
        public void SetPlugInPath(string strPath)
        {
            this.m_Path = strPath;
            // For example, a path ending in "Foo.dll" stores the full path and displays "Foo".
            this.txtPlugInName.Text =System.IO.Path.GetFileNameWithoutExtension(strPath);
        }

        private void smallIconButton_Click(object sender, RoutedEventArgs e)
        {
            // Nothing is removed when the control's Parent is not a ListBox.
            ListBox wrapPanel = this.Parent as ListBox;
            if (wrapPanel != null)
            {
                wrapPanel.Items.Remove(this);
            }

        }
    }
}
