/*
 * Base class for advanced-settings pages. It registers a PageParent dependency property, default
 * null, that holds the owning WinAdvSettings window so each page can reach it, for example as a
 * dialog owner.
 */
using System.Windows;
using System.Windows.Controls;

namespace Pritebex.P2PUIMain.DCSettings
{
    public class AdvSettingControlBase : UserControl 
    {
        public static readonly DependencyProperty PageParentProperty =
                DependencyProperty.Register("PageParent",
                typeof(WinAdvSettings),
                typeof(AdvSettingControlBase),
                // default meta data
                new UIPropertyMetadata(null));

        public WinAdvSettings PageParent
        {
            get { return (WinAdvSettings)GetValue(PageParentProperty); }
            set { SetValue(PageParentProperty, value); }
        }
    }
}
