/*
 * Finds installed plugins by GUID under StartupPath\plugin\GUID and launches them, either as an
 * external pgrun.exe process or by loading app.dll into a separate AppDomain. PluginOper reads
 * plugin metadata by reflection and chooses the launch path. Its static lists are shared by every
 * instance. LocalLoader builds an AppDomain whose private bin path is the plugin folder, then
 * creates a RemoteLoader inside it. Calls on LocalLoader reach that RemoteLoader by reference, and
 * it loads the assembly and calls Run. A LocalLoader must be constructed before LoadAssembly or
 * FullName is used.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.IO;
using System.Drawing.Imaging;
using System.Drawing;
using System.Diagnostics;
using System.Windows.Threading;
using System.ComponentModel;
using Galrarix;
using System.Reflection;


namespace Galrarix.B
{
    public class PluginOper
    {

        /// <summary>
        /// Static, so the list outlives any one PluginOper; frmPluginMain clears it when it closes.
        /// </summary>
        public static List<ucPluginListItem> listBusy = new List<ucPluginListItem>();
        public static StackPanel panelold = null;
        /// <summary>
        /// Keeps every process that Run starts successfully; nothing shown here removes entries.
        /// </summary>
        public static List<Process> pluginProc = new List<Process>();
        
        /// <summary>
        /// 通过GUID获得插件对象
        /// </summary>
        public PluginObj GetObjByGuid(string GUID)
        {

            return Plugin.GetPluginObjByPath(MdUtility.StartupPath + "plugin\\" + GUID + "\\app.dll");
        }
        /// <summary>
        /// 通过GUID获得插件对象
        /// </summary>
        public PluginObj GetObjByGuid2(string GUID)
        {
            // The metadata is read from app.dll directly in the plugin's folder, with no version
            // subfolder.
            string path = MdUtility.StartupPath + "plugin\\" + GUID + "\\app.dll";
            if (File.Exists(path))
            { 
                Assembly assem = Assembly.LoadFrom(path);
                Type[] types = assem.GetExportedTypes();
                foreach (Type item in types)
                {
                    PluginObj pobj = new PluginObj();
                    // Keeps only the part from the last "plugin" onward, e.g.
                    // "C:\app\plugin\X\app.dll" becomes "plugin\X\app.dll", so that Run can prefix
                    // StartupPath again.
                    pobj.PluginPath = path.Substring(path.LastIndexOf("plugin"));
                    // The interface is matched by simple name, and only the first exported type
                    // that implements it is used; earlier non-matching types just discard their
                    // PluginObj.
                    if (item.GetInterface("IPlugin") != null)
                    {
                        // Creating the instance needs a public parameterless constructor and runs
                        // the plugin's constructor in the host's own AppDomain.
                        object mInstance = Activator.CreateInstance(item);
                        foreach (PropertyInfo p in item.GetProperties())
                        {
                            switch (p.Name.ToString().ToUpper())
                            {
                                case "NAME":
                                    // ToString is called on the value, so a null Name, GUID or
                                    // Version throws, while a null Description becomes an empty
                                    // string through Convert.ToString.
                                    pobj.Name = p.GetValue(mInstance, null).ToString();
                                    break;
                                case "GUID":
                                    pobj.GUID = p.GetValue(mInstance, null).ToString();
                                    break;
                                case "DESCRIPTION":
                                    pobj.Description = Convert.ToString(p.GetValue(mInstance, null));
                                    break;
                                case "VERSION":
                                    pobj.Version = p.GetValue(mInstance, null).ToString();
                                    break;
                                case "ICON":
                                    pobj.Icon = p.GetValue(mInstance, null) as System.Drawing.Image;
                                    break;
                                default:
                                    break;
                            }
                        }
                        return pobj;
                    }
                }
            }
            // Returned both when app.dll is missing and when no exported type implements IPlugin.
            return null;

        }
        /// <summary>
        /// 启动插件
        /// </summary>
        /// <param name="plugin">指定插件</param>
        public bool Run(PluginObj plugin)
        {
            // When the plugin is not fixed and a downloaded entry has the same GUID, the
            // downloaded entry replaces it, so its PluginPath is the one that gets launched.
            PluginObj temp = PluginDown.GetDownList().Find(x => x.GUID == plugin.GUID);
            if (!Plugin.IsFixed(plugin.GUID) && temp != null)
            {
                plugin = temp;
            }

 
            if (plugin.GUID == "0108")
            {
                SingleWindowHelper.Show(new frmOnlineLibrary());
                return true;
            }
            // PluginPath is relative to StartupPath; if the file it names is gone, the plugin is
            // treated as damaged.
            string exePath = MdUtility.StartupPath + plugin.PluginPath;
            if (!File.Exists(exePath))
            {
                MessageBoxEx.Show("插件被损坏，请重新下载该插件！","插件", MessageBoxButton.OK, MessageBoxImage.Error);
                // Removes the plugin record and its download log, then reopens the plugin window
                // so the user can download it again; the method returns false.
                Plugin.DeletePluginByGuid(plugin.GUID);
                Galrarix.B.PluginDown.DeleteDownLog(plugin.GUID);
                SingleWindowHelper.Show(new frmPluginMain());
                return false;
            }
            try
            {
                
                // Four-character GUIDs are bundled with the client. The three listed use pgrun.exe
                // without a version folder; the others use the pgrun.exe in the folder PluginPath
                // names (plugin\GUID\<version>\).
                if (plugin.GUID.Length == 4)
                {//客户端自带的客户端
                    if(plugin.GUID=="0109" || plugin.GUID=="0501" || plugin.GUID=="0101")
                    {
                        exePath = MdUtility.StartupPath + "plugin\\" + plugin.GUID + "\\pgrun.exe";
                    }
                    else
                    {
                        exePath = Path.GetDirectoryName(exePath) + "\\pgrun.exe";
                    }
                   
                }
                // GUIDs that are not four characters long start the PluginPath file itself. A
                // failure to start, such as a missing pgrun.exe, lands in the catch and returns
                // false.
                Process proc = System.Diagnostics.Process.Start(exePath);
                // The Exited event is raised only when EnableRaisingEvents is true, so it is set
                // before subscribing.
                proc.EnableRaisingEvents = true;
                proc.Exited += new EventHandler(proc_Exited);
                pluginProc.Add(proc);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// 读取客户端插件
        /// </summary>
        /// <returns></returns>
        public List<Galrarix.B.PluginObj> GetLocalPlugin()
        {
            return null;
        }
         
        void proc_Exited(object sender, EventArgs e)
        {
           
        }
        /// <summary>
        /// 启动插件
        /// </summary>
        /// <param name="guid">指定插件GUID</param>
        public bool RunPlugin(string guid)
        {
            try
            {
                // This GUID opens an in-client window instead of loading a plugin assembly.
                if (guid == "0108")
                {
                    SingleWindowHelper.Show(new frmOnlineLibrary());
                    return true;
                }
                string path = MdUtility.StartupPath + "plugin\\" + guid + "\\app.dll";
                // If app.dll is absent nothing is loaded, yet the method still returns true.
                if (File.Exists(path))
                {
                    // Loading runs synchronously on the calling thread. If the plugin opens
                    // WinForms windows, this call does not return until the last one closes.
                    LocalLoader loacLoader = new LocalLoader(guid);
                    loacLoader.LoadAssembly(path);
                }
                return true;
            }
            catch (Exception)
            {

                return false;
            }
        }
        public bool IsNew(string softKey)
        {
            // Returns true only when an update entry exists for softKey and its IsUpdate is false;
            // a missing entry gives false.
            PluginUpdateObj isNew = Plugin.CheckPluginUpdate().Find(x => x.SoftKey == softKey);
            if (isNew != null )
            {
                if (!isNew.IsUpdate)
                {
                    return true;
                }
            }
            return false;
        }
        public void CheckNewPlugin()
        {

            // Never returns, so it must run on its own thread. It checks once, then sleeps eight
            // hours, and exceptions are ignored so the loop keeps going.
            while (true)
            {
                try
                {
                    CheckPluginUpdate();
                }
                catch (Exception)
                {
                }
                System.Threading.Thread.Sleep(new TimeSpan(8, 0, 0));
            }

        }
        /// <summary>
        /// 检查软件中心插件更新
        /// </summary>
        public static void CheckPluginUpdate()
        {
            try
            {
                Galrarix.B.Plugin.CheckPluginUpdate();
            }
            catch (Exception)
            {
            }
        }

        public static List<string> LockGUID = new List<string>();
       
    }


    /// <summary>
    /// Derives from MarshalByRefObject, so the instance lives in the plugin's AppDomain and
    /// LocalLoader only holds a proxy to it. The plugin assembly is therefore loaded into that
    /// domain alone.
    /// </summary>
    public class RemoteLoader : MarshalByRefObject
    {
        private Assembly assembly;
        public void LoadAssembly(string fullName)
        {
            assembly = Assembly.LoadFrom(fullName);
            foreach (Type type in assembly.GetExportedTypes())//获取程序集元数据
            {
                if (type.GetInterface("Galrarix.Plugin.IPlugin") != null)//返回对象继承的接口
                {
                    // Late-bound through dynamic: the type needs a public parameterless
                    // constructor and a public Run method, or a runtime binder exception is
                    // thrown.
                    dynamic o = assembly.CreateInstance(type.FullName);
                    o.Run();
                    // 插件以 Show 打开的 WinForms 窗口（如 017 的 Tools.Open）要有消息循环，直到最后一个窗口关闭
                    if (System.Windows.Forms.Application.OpenForms.Count > 0)
                    {
                        // On each idle pass the loop exits once no WinForms form remains open.
                        System.Windows.Forms.Application.Idle += delegate { if (System.Windows.Forms.Application.OpenForms.Count == 0) System.Windows.Forms.Application.ExitThread(); };
                        System.Windows.Forms.Application.Run();
                    }
                    // Only the first type that implements the full interface name is run.
                    break;
                }
            }
        }

        public string FullName
        {
            // Valid only after LoadAssembly has assigned the assembly field.
            get { return assembly.FullName; }
        }
    }
    public class LocalLoader
    {
        AppDomain appDomain;
        RemoteLoader remoteLoader;
        public LocalLoader(string GUID)
        {
            AppDomainSetup appDomainSetup = new AppDomainSetup();
            string path = MdUtility.StartupPath + "plugin\\" + GUID;
            // Both the application name and the domain name are "app" followed by the GUID.
            appDomainSetup.ApplicationName = "app" + GUID;
            // The base directory is the host's, so the assembly containing RemoteLoader resolves
            // in the new domain, and PrivateBinPath adds the plugin folder for the plugin's own
            // dependencies.
            appDomainSetup.ApplicationBase = AppDomain.CurrentDomain.BaseDirectory;//AppDomain主目录
            appDomainSetup.PrivateBinPath = path; //目录 
            appDomainSetup.CachePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CachePath");
            
            // With shadow copying, assemblies run from copies under CachePath, so the plugin's own
            // files are not locked. Mono locks none, and from the copies it would not find the native libraries beside them.
            appDomainSetup.ShadowCopyFiles = Type.GetType("Mono.Runtime") == null ? "true" : "false";
            //创建自定义设置的AppDomain对象
            appDomain = AppDomain.CreateDomain("app" + GUID, null, appDomainSetup);
            // The executing assembly is the one that declares RemoteLoader, so the new domain can
            // load it by this name.
            string remoteLoaderFullName = Assembly.GetExecutingAssembly().GetName().FullName; //获取RemoteLoader所在程序集的完全限定名
            remoteLoader = (RemoteLoader)appDomain.CreateInstanceAndUnwrap(remoteLoaderFullName, typeof(RemoteLoader).FullName);//创建RemoteLoader类型的实例
        }
        /// <summary>
        /// 加载插件程序集
        /// </summary>
        /// <param name="fullName"></param>
        public void LoadAssembly(string fullName)
        {
            remoteLoader.LoadAssembly(fullName);
        }

        /// <summary>
        /// 卸载插件的AppDomain对象
        /// </summary>
        public void Unload()
        {
            AppDomain.Unload(appDomain);
            appDomain = null;
        }

 
        public string FullName
        {
            get { return remoteLoader.FullName; }//获取并显示通过反射加载的插件程序集的完全限定名
        }
    }
     
}
