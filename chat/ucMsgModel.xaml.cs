using System.Windows.Controls;

namespace Galrarix.B
{
    /// <summary>
    /// 共享模型消息: the card of a shared smart-template model in a chat bubble (its name, the id as tip).
    /// </summary>
    public partial class ucMsgModel : UserControl
    {
        public ucMsgModel(string modelId, string modelName)
        {
            InitializeComponent();
            this.txtModelName.Text = modelName;
            this.ToolTip = modelId;
        }
    }
}
