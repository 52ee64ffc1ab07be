/*
 * Supplies the key for looking up the split-button style, built fresh on each read; such keys
 * compare equal by type and id.
 */
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Galrarix.Wpf.Controls
{
    public class SplitButtonResources
    {
        public static ComponentResourceKey VistaSplitButtonStyleKey { get { return new ComponentResourceKey(typeof(SplitButtonResources), "vistaSplitButtonStyle"); } }
    }
}
