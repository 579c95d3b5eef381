/*
 * A wizard page with two manual connection choices and no Next button. The WPS link moves the
 * parent window to "Connect_Auth_Page". The other link sets the connection method to LegacyDevice
 * and then moves to "Connect_Result_Page". Reset clears both links' check state and marks the
 * parent as a manual connect with no selected device. Each action looks up the parent through
 * GetParentMainWindow and does nothing to the parent when that returns null.
 */
using System.Windows;
using System.Windows.Input;
using Pritebex.Trace;
using Pritebex.P2PUIMain.UILib;


namespace SimpleConnectWizard.Pages
{
    /// <summary>
    /// Interaction logic for Connect_Manual.xaml
    /// </summary>
    public partial class Connect_Manual
    {
        public Connect_Manual()
        {
            PageTitle = StrRes.strWizardTitleManualConnect;
            PageGlyph = @"Images\Shield.png";
            PageInstruction = StrRes.strWizardInstrnConnMethod;
            ShowNextButton = false;

            InitializeComponent();
        }

        /// <summary>
        /// Chains to the parameterless constructor, so the page text is set and the components are
        /// initialized before ParentMainWindow is assigned.
        /// </summary>
        public Connect_Manual(WzMainWindow mw) : this()
        {
            ParentMainWindow = mw;
        }

        #region Event Handlers

        private void Connect_Manual_Loaded(object sender, RoutedEventArgs e)
        {
            AthTrace.Debug("Wizard trace - Manual page Loaded");

            // Puts keyboard focus on the button inside the WPS link, so the WPS choice is the one
            // focused when the page loads.
            Keyboard.Focus(LinkWps.button);
        }

        public override void Reset()
        {
            base.Reset();
            LinkWps.IsCheck = false;
            LinkOther.IsCheck = false;
            WzMainWindow parentMainWindow = this.GetParentMainWindow();
            if (parentMainWindow != null)
            {
                parentMainWindow.BackButtonEnabledByUi = true;
                // Clearing SelectedDevice here means a device chosen on an earlier page does not
                // carry over into the manual path.
                parentMainWindow.ManualConnect = true;
                parentMainWindow.SelectedDevice = null;
                AthTrace.Debug("Wizard trace - Manual page, Reset function, BackButton = "
                + parentMainWindow.BackButtonEnabledByUi + "NextBtn = " + parentMainWindow.NextBtn + "Selected device =NULL");
            };
        }

        #endregion

        private void LinkWps_Click(object sender, RoutedEventArgs e)
        {
            AthTrace.Debug("Wizard trace - Manual page WPS clicked");
            var parentMainWindow = this.GetParentMainWindow();
            // Unlike the other link, this path leaves ConnectMethod at whatever value the parent
            // already holds.
            parentMainWindow?.GoToPage("Connect_Auth_Page");
        }

        private void LinkOther_Click(object sender, RoutedEventArgs e)
        {
            AthTrace.Debug("Wizard trace - Manual page SSID/PSK clicked");
            var parentMainWindow = this.GetParentMainWindow();
            if (parentMainWindow != null)
            {
                // ConnectMethod is assigned before navigating, so it is already set when GoToPage
                // runs.
                parentMainWindow.ConnectMethod = ConnectionTypes.LegacyDevice;
                parentMainWindow.GoToPage("Connect_Result_Page");
            }
        }
    }
}
