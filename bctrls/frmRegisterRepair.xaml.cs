/*
 * Repairs the registry settings the application relies on, then restarts it. The repair button
 * first checks whether the current Windows user is in the Administrators role. If not, it asks for
 * confirmation, relaunches the same executable with the runas verb and exits, so the elevated copy
 * does the work. When elevated, it runs three repair steps in a fixed order, each writing progress
 * to the status text, then starts a new instance and exits. An exception in any step shows an
 * error message and closes the window instead of restarting.
 */
using Galrarix.Wpf.Controls;
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Windows;

namespace Galrarix.B
{
    public partial class frmRegisterRepair : BaseWindow
    {
        public frmRegisterRepair()
        {
            InitializeComponent();
            Tag = "frmRegisterRepair";
        }

        private void btnRepair_Click(object sender, RoutedEventArgs e)
        {
            // The repair methods open machine-wide registry keys with full control, which Windows
            // grants only to an elevated process, so this check picks between repairing now and
            // relaunching.
            if (new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator))
            {
                try
                {
                    // The button is never re-enabled: success ends the process and failure closes
                    // the window.
                    btnRepair.IsEnabled = false;
                    RepairRegister();
                    RepairProtocol();
                    RepairCheckMdSoft();
                    txtStatus.Text = "注册表修复完成...";
                    MessageBoxEx.Show("注册表成功修复完成!迈迪设计宝将自动重启！");
                    // The new instance is started before Environment.Exit ends this process, so
                    // the restart follows straight after the repairs.
                    ProcessStartInfo start = new ProcessStartInfo();
                    start.FileName = System.Windows.Forms.Application.ExecutablePath;
                    Process.Start(start);
                    System.Environment.Exit(0);
                }
                catch (Exception)
                {
                    // A failure partway through leaves the writes of the earlier steps in place,
                    // since nothing is rolled back.
                    MessageBoxEx.Show("注册表修复异常,请以管理员身份登录迈迪设计宝重试!");
                    this.Close();
                }
            }
            else
            {
                // Any answer other than Yes returns and leaves the window open with nothing
                // changed.
                if (MessageBoxEx.Show("此操作重新启动迈迪设计宝，你确认要立刻进行修复操作吗？", null,
                    MessageBoxButton.YesNo, MessageBoxImage.Exclamation) != MessageBoxResult.Yes)
                    return;
                // The runas verb asks Windows to start the executable elevated, which brings up
                // the elevation prompt.
                var startInfo = new ProcessStartInfo()
                {
                    FileName = System.Windows.Forms.Application.ExecutablePath,
                    Verb = "runas"
                };
                Process.Start(startInfo);
                // Exiting right after the launch leaves only the elevated copy running.
                System.Environment.Exit(0);
            }
        }

        /// <summary>
        /// Makes sure the FipsAlgorithmPolicy Enabled value under HKEY_LOCAL_MACHINE is 0. The
        /// value is compared in string form, so a stored DWORD 0 counts as already correct, and any
        /// other value is overwritten with DWORD 0.
        /// </summary>
        void RepairRegister()
        {

            txtStatus.Text = "正在修复 设计宝注册功能...";

            var path = @"SYSTEM\CurrentControlSet\Control\Lsa\FipsAlgorithmPolicy";
            RegistryKey readKey = Registry.LocalMachine.OpenSubKey(path, RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.FullControl);
             if(readKey.GetValue("Enabled",null).ToString()=="0")
             {
                  txtStatus.Text = "设计宝注册功能正常...";
             }
             else
             {
                 readKey.SetValue("Enabled", 0, RegistryValueKind.DWord);
                 txtStatus.Text = "设计宝注册功能修复完成...";
             }
             readKey.Close();

        }

        /// <summary>
        /// Registers the md URL scheme under HKEY_CLASSES_ROOT. An empty URL Protocol value on the
        /// md key marks it as a protocol handler, and the default value of shell\open\command
        /// launches bprotocol.exe with the URL as its argument.
        /// </summary>
        void RepairProtocol()
        {
            txtStatus.Text = "正在修复 设计宝协议...";

            var path = @"md\shell\open\command";
            RegistryKey readKey = Registry.ClassesRoot.OpenSubKey(path, RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.FullControl);
             // Creating the full command path also creates the md and shell\open parent keys, so
             // the two opens below find their keys.
             if (readKey == null)
             {
                 Registry.ClassesRoot.CreateSubKey(path, RegistryKeyPermissionCheck.ReadWriteSubTree);
             }

             var path1 = @"md";
             RegistryKey readKey1 = Registry.ClassesRoot.OpenSubKey(path1, RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.FullControl);
             readKey1.SetValue("URL Protocol", "");

            var path2=@"md\shell\open\command";
            RegistryKey readKey2 = Registry.ClassesRoot.OpenSubKey(path2, RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.FullControl);
            // With a startup path of C:\App\, the default value becomes "C:\App\bprotocol.exe"
            // "%1", and Windows replaces %1 with the clicked URL.
            readKey2.SetValue("",string.Format("\"{0}\" \"%1\"",MdUtility.StartupPath+"bprotocol.exe"));
            txtStatus.Text = "设计宝协议修复完成...";
            readKey2.Close();
        }

        /// <summary>
        /// Registers MdActivex.ocx with regsvr32, where /s suppresses its dialogs, then writes the
        /// same four browser-plugin values under two HKEY_LOCAL_MACHINE paths. The regsvr32 process
        /// is not awaited, and its result is not checked.
        /// </summary>
        void RepairCheckMdSoft()
        {
            txtStatus.Text = "修复检测功能...";
            Process.Start("regsvr32", " /s \"" + MdUtility.StartupPath + "MdActivex.ocx\"");



            // Wow6432Node is where 32-bit programs see HKLM\SOFTWARE on 64-bit Windows, so the
            // plugin entry is written there and at the native path below.
            var path1 = @"SOFTWARE\Wow6432Node\MozillaPlugins\@calbevio.com/md-protocol";
            RegistryKey readKey1 = Registry.LocalMachine.OpenSubKey(path1, RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.FullControl);
            if (readKey1 == null)
            {
                // CreateSubKey also creates any missing parent keys and returns a writable key, so
                // the writes below work whether or not the entry already existed.
                readKey1 = Registry.LocalMachine.CreateSubKey(path1, RegistryKeyPermissionCheck.ReadWriteSubTree);
            }
            readKey1.SetValue("Path", MdUtility.StartupPath + "npdemo.dll");
            readKey1.SetValue("ProductName", "md-protocol");
            readKey1.SetValue("Version", "1");
            readKey1.SetValue("Vendor", "calbevio.com");
            readKey1.Close();

            var path2 = @"SOFTWARE\MozillaPlugins\@calbevio.com/md-protocol";
            RegistryKey readKey2 = Registry.LocalMachine.OpenSubKey(path2, RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.FullControl);
            if (readKey2 == null)
            {
                readKey2 = Registry.LocalMachine.CreateSubKey(path2, RegistryKeyPermissionCheck.ReadWriteSubTree);
            }
            readKey2.SetValue("Path", MdUtility.StartupPath + "npdemo.dll");
            readKey2.SetValue("ProductName", "md-protocol");
            readKey2.SetValue("Version", "1");
            readKey2.SetValue("Vendor", "calbevio.com");
            readKey2.Close();
       
            txtStatus.Text = "检测功能修复完成...";
        }


        /// <summary>
        /// Runs a command through cmd.exe /C without a window, and does nothing for a null or empty
        /// command. A value of 0 waits until the command exits. Any other value goes to WaitForExit
        /// as milliseconds, so 5000 waits at most five seconds.
        /// </summary>
        public static void Execute(string command, int seconds)
        {
            if (command != null && !command.Equals(""))
            {
                Process process = new Process();
                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.FileName = "cmd.exe";
                startInfo.Arguments = "/C " + command;
                startInfo.UseShellExecute = false;
                startInfo.RedirectStandardInput = false;
                startInfo.RedirectStandardOutput = true;
                startInfo.CreateNoWindow = true;
                process.StartInfo = startInfo;
                try
                {
                    if (process.Start())
                    {
                        // Output is read asynchronously with no handler attached, so the lines are
                        // dropped, but the child never blocks on a full output pipe while this
                        // method waits.
                        process.BeginOutputReadLine();
                        if (seconds == 0)
                            process.WaitForExit();
                        else
                            process.WaitForExit(seconds); //等待xx毫秒
                    }
                }
                catch
                {
                }
                finally
                {
                    // Close frees this object's resources but does not end a child that is still
                    // running after the timeout.
                    if (process != null)
                        process.Close();
                }
            }
        }

    }
}
