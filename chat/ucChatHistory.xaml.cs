using System.Windows.Controls;
using Galrarix.B;

namespace Galrarix.B
{
    /// <summary>
    /// ucChatHistory.xaml 的交互逻辑
    /// </summary>
    public partial class ucChatHistory : UserControl
    {
    }
}
