using System;
using System.Windows.Controls;
using System.Diagnostics;
using System.Windows.Shell;
using System.Windows.Data;
using System.Windows;
using System.Windows.Input;
using System.ComponentModel;
using Pritebex.P2PUIMain.ObjLib;
using Pritebex.Trace;
using Pritebex.P2PUIMain.UILib;
using Pritebex.DCWlan;

namespace SimpleConnectWizard.Pages
{
    /// <summary>
    /// Interaction logic for Connect_Begin.xaml
    /// </summary>
    public partial class Connect_Begin : WizardPageBase
    {
        /// <summary>
        /// Length of discovery passed to StartDiscovery on each search.
        /// </summary>
        private readonly UInt32 DiscoverySeconds = 300;	
        /// <summary>
        /// Tracks whether a discovery session is open, so that Start and Stop are each sent only
        /// once per session.
        /// </summary>
        private bool _discoveryRunning = false;			

        public Connect_Begin()
        {
            PageTitle           = Pritebex.P2PUIMain.UILib.StrRes.strWizardTitleNormalConnect;
            PageGlyph           = "Images\\Shield.png";
            PageInstruction     = Pritebex.P2PUIMain.UILib.StrRes.strWizardInstrnDevToConn;
            InitializeComponent();
            BlockDefaultNextPage = true;
        }

        public Connect_Begin(WzMainWindow mw) : this()
        {
            ParentMainWindow = mw;
        }

        //=============================================
        // Trace and cleanups related code
        //=============================================
        void Connect_Begin_Loaded(object sender, RoutedEventArgs e)
        {
            AthTrace.Debug("Wizard trace - Begin page loaded");
            Discoverlist.DevicelistAsDataSource = DCMainObj.Instance.peers;
            WzMainWindow parent = this.GetParentMainWindow();
            if (parent != null) 
            {
                // These handlers are added on every Loaded event, so a page that loads more than
                // once subscribes more than once.
                parent.Closing += new CancelEventHandler(MainWindow_Closing);
                parent.Closed  += new EventHandler(MainWindow_Closed);
            }
            Discoverlist.AddDeviceFilterEventHandler(OnDeviceFilterEventHandler);
            Keyboard.Focus(StopButton);
        }

        /// <summary>
        /// Discovery is stopped while the window is closing, before the discovery and filter
        /// handlers are detached on Closed.
        /// </summary>
        void MainWindow_Closing(object sender, CancelEventArgs e) {
            AthTrace.Debug("Wizard trace - Main window closing");
            StopSearching();
        }

        void MainWindow_Closed(object sender, EventArgs e) {
            AthTrace.Debug("Wizard trace - Main window closed");
            DCMainObj.Instance.DetachHandler(Instance_P2PDiscoveryEventHandler);
            Discoverlist.DelDeviceFilterEventHandler(OnDeviceFilterEventHandler);
        }

        //=============================================
        // Page event handlers
        //=============================================
        void HandleNextPage(Object sender, RoutedEventArgs e)
        {
            HandleNextPage();
        }

        /// <summary>
        /// Discovery is stopped before leaving the page. Known peers reconnect directly. Otherwise
        /// the auth page is used, unless this computer already runs as GO, in which case the
        /// invite/connect page is shown.
        /// </summary>
        void HandleNextPage()
        {
            StopSearching();
            
            WzMainWindow parent = this.GetParentMainWindow();
            if (parent == null)
                return;

            if (DCMainObj.Instance.IsPeerReconnectable(parent.SelectedDevice)) {
                parent.ConnectMethod = ConnectionTypes.ReConnect;
                parent.GoToPage("Connect_Result_Page");
            } else if (parent != null && DCMainObj.Instance.CurrentOperatingMode != DCMode.DC_P2P_GO) {
                parent.GoToPage("Connect_Auth_Page");
            }else {
                AthTrace.Debug("Wizard trace - Begin page, we already are GO, show InviteOrConnect page");
                parent.GoToPage("Connect_InviteOrConnect_Page");
            }
        }

        /// <summary>
        /// The list's filter events go to the host configuration, so the host can hide devices.
        /// </summary>
        private void OnDeviceFilterEventHandler(object sender, FilterEventArgs e)
        {
            WzMainWindow parent = this.GetParentMainWindow();
            if (parent == null)
                return;
            parent.Configuration.FireEventDeviceFilterHandler(sender, e);
        }

        /// <summary>
        /// Called both when the page is shown and when it is hidden. Visibility decides whether to
        /// start searching and subscribe to Next, or to stop and unsubscribe.
        /// </summary>
        public override void Reset()
        {
            WzMainWindow parent = this.GetParentMainWindow();
            if (parent == null)
                return;

            // The host can turn off manual entry. The button is hidden then.
            ManualConnectButton.Visibility = (parent.Configuration.AllowManuallyAddDevice) ? Visibility.Visible : Visibility.Collapsed;

            parent.BackButtonEnabledByUi = false;
            if (this.Visibility == Visibility.Visible)
            {
                base.Reset();
                MachineNameTextBlock.Text = Environment.MachineName.Trim();
                // Searching does not start once the window is closed, so discovery is not left
                // running with no page to stop it.
                if (!parent.IsClosed)
                {
                    StartSearching();
                }
                parent.NextPageCalled += new RoutedEventHandler(HandleNextPage);
            }
            else
            {
                StopSearching();
                // Removing a new delegate instance works because delegate removal matches by
                // target and method, not by reference.
                parent.NextPageCalled -= new RoutedEventHandler(HandleNextPage);
            }
            AthTrace.Debug("Wizard trace - Begin Page, Reset function, BackButton = " + parent.BackButtonEnabledByUi + "NextBtn = " + parent.NextBtn);
        }
        
        //=============================================
        // Control functionalities
        //=============================================

        void StartSearching()
        {
            AthTrace.Debug("Wizard trace - Begin page, StartSearching");
            SearchingPanel.Visibility = Visibility.Visible;
            StoppedPanel.Visibility   = Visibility.Collapsed;

            if (_discoveryRunning)
                return;

            // fire off p2p discovery
            DCMainObj dcMainObj = DCMainObj.Instance;
            dcMainObj.StartDiscovery(DiscoverySeconds, this.Instance_P2PDiscoveryEventHandler);
            // A network scan runs together with peer discovery. Both begin on each fresh search.
            dcMainObj.ScanNetwork();
            _discoveryRunning = true;
        } 
        
        /// <summary>
        /// The indicator is always updated. StopDiscovery is only sent when a session is open, so a
        /// repeated stop, for example from Closing after a timeout, does nothing more.
        /// </summary>
        void StopSearching()
        {
            AthTrace.Debug("Wizard trace - Begin page, StopSearching");
            SearchingPanel.Visibility = Visibility.Collapsed;
            StoppedPanel.Visibility   = Visibility.Visible;

            if (!_discoveryRunning)
                return;

            _discoveryRunning = false;

            // Stop p2p discovery
            DCMainObj.Instance.StopDiscovery();
        }

        // this event should just turn off the 'searching' indicator, 
        // but leave discovery available for a 'rescan'
        void Instance_P2PDiscoveryEventHandler(DCMainObj.WizardDiscoveryEvents evt)
        {
            // When discovery ends by timeout or stop, only the page state is reset. The Search
            // button can then start a new round.
            if (DCMainObj.WizardDiscoveryEvents.DiscoveryStopped == evt ||
                DCMainObj.WizardDiscoveryEvents.DiscoveryTimeout == evt)
            {
                AthTrace.Debug("Wizard trace - Begin page, Discovery timer timedout or DiscoveryStopped event arrived");
                StopSearching();
            }
        }

        void DeviceSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            WzMainWindow parent = this.GetParentMainWindow();
            if (parent == null)
                return;
            // Both branches give the same cast. A selection that is not a DCP2PDevice becomes
            // null, which turns Next off.
            parent.SelectedDevice = (parent.ConnectMethod == ConnectionTypes.QuickConnect)?Discoverlist.SelectedDevice as DCP2PDevice: Discoverlist.SelectedDevice as DCP2PDevice;
            parent.NextBtn = (parent.SelectedDevice != null);
        }

        void DeviceDoubleClicked(object device)
        {
            if (device != null)
            {
                WzMainWindow parent = this.GetParentMainWindow();
                if (parent != null)
                {
                    parent.SelectedDevice = device as DCP2PDevice;
                    // A double-click always means a listed device, so any manual-entry flag is
                    // cleared before the auth page reads it.
                    parent.ManualConnect = false;
                    HandleNextPage();
                }
            }
        }

        void ManualConnectButton_Click(object sender, RoutedEventArgs e)
        {
            WzMainWindow parent = this.GetParentMainWindow();
            if (parent != null)
            {
                // Discovery is stopped before the manual page opens, because that page does not
                // stop it.
                StopSearching();
                AthTrace.Debug("Wizard trace - User cliked 'Device I want is not listed' link on the Begin page");
                parent.GoToPage("Connect_Manual_Page");
            }
        }

        void StopButton_Click(object sender, RoutedEventArgs e)
        {
            AthTrace.Debug("Wizard trace - User stopped searching on Begin page");
            StopSearching();
            Keyboard.Focus(SearchButton);
        }

        void SearchButton_Click(object sender, RoutedEventArgs e)
        {
            AthTrace.Debug("Wizard trace - User started fresh search on the Begin page");
            StartSearching();
            Keyboard.Focus(StopButton);
        }
    }
}
