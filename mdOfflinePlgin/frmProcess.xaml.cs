/*
 * A plain WPF window whose Loaded and timer Tick handlers have empty bodies, so beyond its XAML it
 * performs no work.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Galrarix.B.Offline.Plgin
{
    /// <summary>
    /// frmProcess.xaml 的交互逻辑
    /// </summary>
    public partial class frmProcess : System.Windows.Window
    {
        public frmProcess()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
           
        }
        private void M_Timer_Tick(object sender, EventArgs e)
        {
            
        }
    }
}
