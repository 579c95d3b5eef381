/*
 * Shows a device's properties window. The General tab is data-bound to the device, and the
 * device's start time is shown as a date and time. When the window loads, one tab per entry of the
 * device's properties collection is added. The OK and Cancel buttons only close the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Pritebex.P2PUIMain.Utils;
using Pritebex.P2PUIMain.UILib;
using Pritebex.Trace;
using Pritebex.DCWlan;

namespace Pritebex.P2PUIMain.DevProperties
{
    /// <summary>
    /// Interaction logic for WinProperties.xaml
    /// </summary>
    public partial class WinProperties : Window
    {

        DeviceIcon _deviceIcon;

        public WinProperties(DeviceIcon devIcon)
        {
            _deviceIcon = devIcon;
            InitializeComponent();
            GeneralTab.DataContext = _deviceIcon.Device; 
            // StartTime is read as a tick count, the unit of the DateTime(long) constructor. The
            // text joins the culture's short date and short time with a space.
            DateTime start = new DateTime(_deviceIcon.Device.StartTime);
            txtStartTime.Text = start.ToShortDateString() + " " + start.ToShortTimeString();
        }

        void AddServiceTabItem(DCDeviceProperties service)
        {
            TabItem tabItem = new TabItem();
            tabItem.Content = new ServiceTabItem(service);
            // The tab header is the service's category value, and the tab body is a ServiceTabItem
            // built from the same entry.
            tabItem.Header = service.category;
            DevPropTabCtrl.Items.Add(tabItem);
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btnCanel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        void UpdateServiceTabs()
        {
            AthTrace.Debug("Checking Services");
            // Tabs are appended after those defined in XAML, in collection order. An empty
            // collection adds no tabs.
            foreach (DCDeviceProperties prop in _deviceIcon.Device.properties)
            {
                AthTrace.Debug("New service found = " + prop.category);
                AddServiceTabItem(prop);
            }
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            AthTrace.Debug("Device properties for '" + this._deviceIcon.Device.name + "' shown");
            // Service tabs are added on Loaded, after the constructor has already bound the
            // General tab.
            UpdateServiceTabs();
        }
                
        private void Window_Activated(object sender, EventArgs e)
        {
        }
    }
}
