/*
 * A user control that exposes a discovered DCP2PDevice as the Device dependency property, which
 * defaults to null, for its markup to display.
 */
using System.Windows;
using System.Windows.Controls;
using Pritebex.DCWlan;

namespace Pritebex.P2PUIMain.UILib
{
    /// <summary>
    /// Interaction logic for CtrlDiscoverDeviceIcon.xaml
    /// </summary>
    public partial class CtrlDiscoverDeviceIcon : UserControl
    {
        public static readonly DependencyProperty DeviceProperty = DependencyProperty.Register ("Device", typeof (DCP2PDevice), typeof (CtrlDiscoverDeviceIcon), new UIPropertyMetadata (null));

        public DCP2PDevice Device
        {
            get { return (DCP2PDevice) GetValue (DeviceProperty); }
            set { SetValue (DeviceProperty, value); }
        }

        public CtrlDiscoverDeviceIcon ()
        {
            // Set before InitializeComponent so that bindings in the markup resolve against this
            // control's own properties, such as Device.
            this.DataContext = this;
            InitializeComponent ();
        }
    }
}
