/*
 * Fills the ICS shared-network combo with the descriptions of the machine's interfaces, leaving
 * out loopback, tunnel and virtual Wi-Fi miniport adapters, and selects the one stored in
 * IcsSharedNetId.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Pritebex.P2PUIMain;
using Pritebex.P2PUIMain.UILib;
using System.Net.NetworkInformation;

namespace Pritebex.P2PUIMain.DCSettings
{
    /// <summary>
    /// Interaction logic for CtrlIcsPage.xaml
    /// </summary>
    public partial class CtrlIcsPage : AdvSettingControlBase
    {
        public CtrlIcsPage()
            :base()
        {
            InitializeComponent();
            this.DataContext = ConfigurationManager.Instance.NetworkConfigurationManager;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            FillInterfaceList();
        }

        private void FillInterfaceList()
        {
            // Relies on the constructor having set DataContext to the network configuration
            // manager.
            NetworkConfigurationManager cfgMgr = (NetworkConfigurationManager)DataContext;

            NetworkInterface[] allNif = NetworkInterface.GetAllNetworkInterfaces();

            int i = 0;
            int index = 0;
            // make sure current selection is valid.
            string selected = cfgMgr.IcsSharedNetId;

            foreach (NetworkInterface nif in allNif)
            {
                if (nif.NetworkInterfaceType != NetworkInterfaceType.Loopback 
                    && nif.NetworkInterfaceType != NetworkInterfaceType.Tunnel
                    && nif.Description.Contains("Microsoft Virtual WiFi Miniport Adapter") == false)
                {
                    // exclude any duplicated Name.
                    if (combIcsSharedNet.Items.Contains(nif.Description) == false)
                    {
                        // This check also stops a repeated Loaded event from listing entries
                        // twice.
                        combIcsSharedNet.Items.Add(nif.Description);
                    }

                    // i counts each eligible interface, and with no match index stays 0, selecting
                    // the first entry. Example: Ethernet, loopback and Wi-Fi with Wi-Fi stored
                    // give index 1.
                    if (selected == nif.Description)
                    {
                        index = i;
                    }

                    i++;
                }
            }

            combIcsSharedNet.SelectedIndex = index;
        }
    }
}
