using System.Windows;
using Galrarix.B.DAL;
using Galrarix.Data;

namespace OfflineLibraryDataBase
{
    /// <summary>
    /// App.xaml 的交互逻辑：按启动参数导入离线包
    /// </summary>
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // 离线库的 DAL 经 "default" 读写 offline.db
            ConnectionManager.Add("default", DataConn.GetSingle("offline.db", true));
            StartArgs args = new StartArgs(e.Args[0]);
            MainWindow window = new MainWindow();
            window.ZipPath = args.ZipPath;
            window.IsDeleteZipFile = args.IsDeleteZipFile;
            window.IsMakeModel = args.IsMakeModel;
            window.ImPortType = args.ImPortType;
            window.StuName = args.StuName;
            window.DictionaryValues = args.DictionaryValues;
            window.Show();
        }
    }
}
