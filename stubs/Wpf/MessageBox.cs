// Stand-in for WPF's System.Windows.MessageBox in the UI-free offline assembly (025 reports import errors with
// it): WPF can't be had under Mono, where the import and the service run. Where WPF is there (the Windows
// client), the message goes to WPF's MessageBox as before; elsewhere it is written to the error output.
namespace System.Windows
{
    internal static class MessageBox
    {
        public static void Show(string messageBoxText)
        {
            Type wpf = Type.GetType("System.Windows.MessageBox, PresentationFramework, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35");
            if (wpf != null)
                wpf.GetMethod("Show", new[] { typeof(string) }).Invoke(null, new object[] { messageBoxText });
            else
                Console.Error.WriteLine(messageBoxText);
        }
    }
}
