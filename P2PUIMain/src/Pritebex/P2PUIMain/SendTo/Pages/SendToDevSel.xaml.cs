/*
 * Lets the user pick a neighbouring device as the destination for sending files, within a wizard
 * hosted by SendToMain. Each time the page becomes visible it resets the parent window's buttons
 * and heading, with Next disabled. Loading the page or pressing Search rebinds the device list.
 * Choosing a device that has a non-zero IP address stores a public-folder share path on
 * DCFTManager.Instance and enables Next. Double-clicking such a device stores the same path and
 * jumps straight to the completion page.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Pritebex.DCWlan;
using Pritebex.P2PUIMain.ObjLib;
using Pritebex.P2PUIMain.UILib;
using System.Net;

namespace Pritebex.P2PUIMain.SendTo.Pages
{
    /// <summary>
    /// SendToDevSel.xaml 的交互逻辑
    /// </summary>
    public partial class SendToDevSel : SendToWizardPage
    {
        public SendToDevSel()
        {
            InitializeComponent();
        }

        public SendToDevSel(SendToMain sendtoMain)
            : this()
        {
            this.DataContext = DCFTManager.Instance;
            ParentMainWindow = sendtoMain;

            // Handling visibility changes, rather than running once, re-applies the window
            // settings whenever the wizard returns to this page.
            IsVisibleChanged += new DependencyPropertyChangedEventHandler(SendToDevSel_IsVisibleChanged);
        }

        private void SendToDevSel_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (Visibility == System.Windows.Visibility.Visible)
            {
                #region configure main window
                SendToMain mainWindow = ParentMainWindow;
                if (mainWindow != null)
                {
                    mainWindow.Glyph = null;
                    mainWindow.MainInstruction = "Select to where to send the file(s)";
                    mainWindow.BlockDefaultNextPage = false;
                    mainWindow.NextBtnVisible = true;
                    mainWindow.BackButtonEnabledByUi = false;

                    // Next stays off until the selection handler finds a usable device.
                    mainWindow.NextBtn = false;

                    mainWindow.NextButtonCopy = "Next";
                    mainWindow.CancelButtonCopy = "Cancel";
                }
                #endregion configure main window
            }
        }

        private void SendTo_DevSel_Page_Loaded(object sender, RoutedEventArgs e)
        {
            RefreshDeviceList();
            Keyboard.Focus(SearchButton);
        }

        private void SearchButton_Click(object sender, RoutedEventArgs e)
        {
            RefreshDeviceList();
        }

        private void RefreshDeviceList()
        {
            // Rebinds to the current neighbors collection; the Search button only repeats this.
            NeighbourList.DevicelistAsDataSource = DCMainObj.Instance.neighbors;
        }

        private void NeighbourList_SelectionChangedEvent(object sender, SelectionChangedEventArgs e)
        {
            DCDevice dev = NeighbourList.SelectedDevice as DCDevice;
            IPAddress noAddress = IPAddress.Parse("0.0.0.0");

            if (dev != null && dev.ipAddress.ToString() != noAddress.ToString())
            {
                DCFTManager.Instance.DestFolderPath = @"\\" + dev.name + @"\Users\Public";
                ParentMainWindow.NextBtn = true;
            }
            else
            {
                ParentMainWindow.NextBtn = false;
            }
        }

        private void DeviceDoubleClicked(Object _device)
        {
            DCDevice dev = _device as DCDevice;
            IPAddress noAddress = IPAddress.Parse("0.0.0.0");
            if (dev != null && dev.ipAddress.ToString() != noAddress.ToString())
            {
                DCFTManager.Instance.DestFolderPath = @"\\" + dev.name + @"\Users\Public";
                if (ParentMainWindow != null)
                {
                    ParentMainWindow.GoToPage("SendTo_Complete");
                }
            }
        }
    }
}
