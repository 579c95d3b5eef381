/*
 * Wizard page that offers two choices: connect to a device, or invite the device already selected.
 * The constructor sets the title, glyph and instruction and hides Next, so the user moves on only
 * through the two command links. Reset unchecks both links, enables Back and turns Next off on the
 * parent window. Each click handler sets the window's IsInvite flag before navigating, and the
 * result page reads that flag to decide how to start the connection.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Pritebex.Trace;
using Pritebex.P2PUIMain.ObjLib;
using Pritebex.P2PUIMain.UILib;

namespace SimpleConnectWizard.Pages
{
    /// <summary>
    /// Interaction logic for Connect_InviteOrConnect.xaml
    /// </summary>
    public partial class Connect_InviteOrConnect : WizardPageBase
    {
        #region constructor
        public Connect_InviteOrConnect()
        {
            // set up page info
            PageTitle = StrRes.strWizardTitleNormalConnect;
            PageGlyph = @"Images\Shield.png";
            PageInstruction = StrRes.strWizardInstrnConnType;
            ShowNextButton = false;

            InitializeComponent();
        }

        /// <summary>
        /// Runs the page setup first, then records the owning window that every handler here
        /// reaches through GetParentMainWindow.
        /// </summary>
        public Connect_InviteOrConnect(WzMainWindow mw)
            : this()
        {
            ParentMainWindow = mw;
        }
        #endregion constructor

        private void Connect_InviteOrConnect_Loaded(object sender, RoutedEventArgs e)
        {
            AthTrace.Debug("Wizard trace - InviteOrConnect page loaded");
            Keyboard.Focus(Invite.button);  // In case the page was navigated back to ...
        }

        #region page overrides
        public override void Reset()
        {
            base.Reset();
            Connect.IsCheck = false;    // in case user clicks Next
            Invite.IsCheck = false;
            // With no parent window, only the page's own state is reset and the window buttons are
            // left as they are.
            var mw = this.GetParentMainWindow();
            if (mw != null)
            {
                mw.BackButtonEnabledByUi = true;
                mw.NextBtn = false;
                AthTrace.Debug("Wizard trace - InviteOrConnect page, Reset function, BackButton = " + mw.BackButtonEnabledByUi + "NextBtn = " + mw.NextBtn);
            }
        }
        #endregion page overrides

        #region command link events
        private void Connect_Click(object sender, RoutedEventArgs e)
        {
            AthTrace.Debug("Wizard trace - User selected Connect button on InviteOrConnect page");
            var mw = this.GetParentMainWindow();
            if (mw != null)
            {
                mw.IsInvite = false;
                // Connect drops any current P2P link before moving to the auth page. Invite keeps
                // it, so an invitation can be added while traffic runs.
                DCMainObj.Instance.P2PDisconnect();
                mw.GoToPage(@"Connect_Auth_Page");
            }
        }
        private void Invite_Click(object sender, RoutedEventArgs e)
        {
            AthTrace.Debug("Wizard trace - User selected Invite button on InviteOrConnect page");
            var mw = this.GetParentMainWindow();
            // Invite needs a selected device. The result page reads SelectedDevice's address to
            // send the invitation, so without a device the click does nothing.
            if (mw != null && mw.SelectedDevice != null)
            {
                mw.IsInvite = true;
                mw.GoToPage(@"Connect_Result_Page");
            }
        }
        #endregion

    }
}
