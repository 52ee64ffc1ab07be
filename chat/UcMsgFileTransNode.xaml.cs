/*
 * A WPF user control for a file-transfer chat message whose two click handlers read the path shown
 * in txtFilePath. They either open the file with its associated program or open its folder in
 * Explorer, and show a message box when the target is missing.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Diagnostics;

namespace Galrarix.B
{
	/// <summary>
	/// UcMsgFileTransNode.xaml 的交互逻辑
	/// </summary>
	public partial class ucMsgFileTransNode : UserControl
	{
		public ucMsgFileTransNode()
		{
			this.InitializeComponent();
		}



        /// <summary>
        /// Opens the file through the shell only if the path is non-empty and exists; any exception
        /// from Process.Start is caught and ignored, so a failed launch shows nothing.
        /// </summary>
        private void linkOpenFile_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            string filePath = txtFilePath.Text;
            if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
            {
                try
                {
                    Process.Start(filePath);
                }
                catch (Exception)
                {
                }
            }
            else
            {
                MessageBoxEx.Show("该文件不存在，可能已经被移动到其他位置或删除！", "打开文件", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        private void linkOpenDir_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            string filePath = txtFilePath.Text;
            if (!string.IsNullOrEmpty(filePath))
            {
                if (File.Exists(filePath))
                {
                    // The "/select," argument makes Explorer open the containing folder with the
                    // file highlighted.
                    Process.Start("Explorer", "/select," + filePath);
                    return;
                }
                // If the file is gone, the user is asked before its parent folder is opened; an
                // empty path or a missing folder falls through to the final message.
                string dirPath = Path.GetDirectoryName(filePath);
                if (Directory.Exists(dirPath))
                {
                    if (MessageBoxEx.Show("文件夹中无该文件，是否继续打开文件夹？", "打开文件夹", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        Process.Start(dirPath);
                    }
                    return;
                }
            }
            MessageBoxEx.Show("文件夹不存在，可能已经被移动其他位置或删除！", "打开文件夹", MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }
    }
}
