/*
 * A tree view that meets IScrollPanelItem with an empty ScrollToView, so bringing it into view
 * loads nothing.
 */
using System.Windows;
using System.Windows.Controls;
using Galrarix;
using Galrarix.Wpf.Controls;
using System.ContinuousRun;

namespace Galrarix.B.controls
{
    internal class ucLan : TreeViewEx, IScrollPanelItem
    {
        bool IsBound;
        #region IScrollPanelItem Members

        public void ScrollToView()
        {
        }

        #endregion
    }
}
