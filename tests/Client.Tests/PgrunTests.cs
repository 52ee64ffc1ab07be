using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using Microsoft.CSharp;
using Xunit;

namespace Client.Tests
{
    // pgrun as PluginOper.Run starts it: plugin\<GUID>\<version>\pgrun.exe, beside the plug-in's app.dll.
    public class PgrunTests : IDisposable
    {
        readonly string root = Path.Combine(Path.GetTempPath(), "pg" + Guid.NewGuid().ToString("N"));

        // The plug-in shows a form (as 017's Tools.Open does) that a timer closes; closed, it leaves the name of the AppDomain it runs in.
        const string PluginSource = @"
public class TestPlugin : Galrarix.Plugin.IPlugin
{
    public string Name { get { return ""test""; } }
    public string GUID { get { return ""ABCD""; } }
    public string Version { get { return ""1.2.0""; } }
    public string Description { get { return """"; } }
    public System.Drawing.Image Icon { get { return null; } }
    public void Load() { }
    public void UnLoad() { }
    public void Run()
    {
        System.Windows.Forms.Form form = new System.Windows.Forms.Form();
        System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
        timer.Tick += delegate { form.Close(); };
        form.FormClosed += delegate { System.IO.File.WriteAllText(System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, ""ran.txt""), System.AppDomain.CurrentDomain.FriendlyName); };
        form.Show();
        timer.Start();
    }
}";

        public void Dispose()
        {
            if (Directory.Exists(root))
                Directory.Delete(root, true);
        }

        [Fact]
        public void RunsThePluginBesideItUntilItsWindowCloses()
        {
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            string dir = Path.Combine(root, "plugin", "ABCD", "1.2.0");
            Directory.CreateDirectory(dir);
            // What pgrun loads: LocalLoader/RemoteLoader (evtafen, a dll or later the client's exe), MdUtility, IPlugin.
            foreach (string file in new[] { "pgrun.exe", "evtafen.dll", "evtafen.exe", "butility.dll", "Galrarix.Plugin.dll" })
                if (File.Exists(Path.Combine(bin, file)))
                    File.Copy(Path.Combine(bin, file), Path.Combine(dir, file));
            CompilerParameters options = new CompilerParameters(new[] { "System.dll", "System.Drawing.dll", "System.Windows.Forms.dll", Path.Combine(dir, "Galrarix.Plugin.dll") }, Path.Combine(dir, "app.dll"));
            CompilerResults compiled = new CSharpCodeProvider().CompileAssemblyFromSource(options, PluginSource);
            Assert.False(compiled.Errors.HasErrors);

            string exe = Path.Combine(dir, "pgrun.exe");
            ProcessStartInfo start = Type.GetType("Mono.Runtime") != null ? new ProcessStartInfo("mono", "\"" + exe + "\"") : new ProcessStartInfo(exe);
            start.UseShellExecute = false;
            using (Process run = Process.Start(start))
            {
                Assert.True(run.WaitForExit(60000));
                Assert.Equal(0, run.ExitCode);
            }
            Assert.Equal("appABCD", File.ReadAllText(Path.Combine(dir, "ran.txt")));
        }
    }
}
