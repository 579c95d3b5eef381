/*
 * Runs and shows one wizard connection attempt. Reset acts only when the page is visible and its
 * window is open. It detaches old handlers, picks the starting State from the window's
 * ConnectMethod and IsInvite, and calls the matching DCMainObj method with
 * Instance_P2PConnectionEventHandler as the callback. That callback turns connection events into
 * State changes. The State setter then shows one panel, sets the title and buttons, clears
 * ConnectionInProgress on a final state and reports the result through the window's Configuration.
 * Closing the window calls CancelConnection, which acts only while an attempt is in progress.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Pritebex.Trace;
using Pritebex.P2PUIMain.ObjLib;
using Pritebex.P2PUIMain.UILib;

namespace SimpleConnectWizard.Pages
{
    /// <summary>
    /// Connecting, Inviting and ConnectingLegacy share the status panel. Success, Timeout and
    /// Failure each have their own panel and end the attempt. Unknown is the start value and
    /// matches no panel.
    /// </summary>
    public enum ResultStates { Unknown, Connecting, Inviting, ConnectingLegacy, Success, Timeout, Failure }
    /// <summary>
    /// Interaction logic for Connect_Result.xaml
    /// </summary>
    public partial class Connect_Result : WizardPageBase
    {
        ResultStates _state = ResultStates.Unknown;
        /// <summary>
        /// Connecting flag, set to false on Cancel or Connect Fail/success/timeout
        /// </summary>
        public bool ConnectionInProgress { get; protected set; }
        /// <summary>
        /// Holds the cursor saved when a P2P group starts to come up, so the wait cursor lasts only
        /// until the group has started.
        /// </summary>
        System.Windows.Input.Cursor curCursor = System.Windows.Input.Cursors.Arrow;
        #region public prop
        public ResultStates State
        {
            get
            {
                return _state;
            }
            internal set
            {
                // Setting the current value does nothing. A repeated event therefore neither
                // redraws the page nor reports the result a second time.
                if (_state != value)
                {
                    _state = value;
                    // UI
                    StatusDockPanel.Visibility = (ResultStates.Connecting == _state || ResultStates.ConnectingLegacy == _state || ResultStates.Inviting == _state) ? Visibility.Visible : Visibility.Hidden;
                    SuccessDockPanel.Visibility = (ResultStates.Success == _state) ? Visibility.Visible : Visibility.Hidden;
                    TimeoutDockPanel.Visibility = (ResultStates.Timeout == _state) ? Visibility.Visible : Visibility.Hidden;
                    FailureDockPanel.Visibility = (ResultStates.Failure == _state) ? Visibility.Visible : Visibility.Hidden;
                    // mw may be null here; the switch and the result calls further down check for
                    // that.
                    WzMainWindow mw = this.GetParentMainWindow();
                    // Navigation setup
                    switch(_state)
                    {
                        case ResultStates.Connecting:
                            PageTitle = StrRes.strWizardTitleNormalConnect;
                            PageGlyph = @"Images\Shield.png";
                            PageInstruction = StrRes.strWizardInstrnConnectingToDev;
                            CancelButtonCopy = StrRes.strCancel;
                            ShowNextButton = false;
                            if (mw != null) mw.BackButtonEnabledByUi = false;
                            break;
                        case ResultStates.Inviting:
                        case ResultStates.ConnectingLegacy:
                            PageTitle = StrRes.strWizardTitleNormalConnect;
                            PageGlyph = @"Images\Shield.png";
                            PageInstruction = StrRes.strWizardInstrnWaitDevToConn;
                            CancelButtonCopy = StrRes.strCancel;
                            ShowNextButton = false;
                            if (mw != null) mw.BackButtonEnabledByUi = false;
                            break;
                        case ResultStates.Timeout:
                            PageTitle = StrRes.strWizardTitleConnectingDevTimeout;
                            PageGlyph = @"Images\Shield.png";
                            PageInstruction = StrRes.strWizardInstrnDevConnTimeout;
                            CancelButtonCopy = StrRes.strClose;
                            NextButtonCopy = StrRes.strRetry;
                            ShowNextButton = true;
                            if (mw != null) mw.BackButtonEnabledByUi = true;
                            // Final states clear the flag, so a later window close does not cancel
                            // an attempt that has already ended.
                            ConnectionInProgress = false;
                            break;
                        case ResultStates.Failure:
                            PageTitle = StrRes.strWizardTitleConnDevFail;
                            PageGlyph = @"Images\Shield.png";
                            PageInstruction = StrRes.strWizardInstrnDevConnFailed;
                            CancelButtonCopy = StrRes.strClose;
                            NextButtonCopy = StrRes.strRetry;
                            ShowNextButton = true;
                            if (mw != null) mw.BackButtonEnabledByUi = true;
                            ConnectionInProgress = false;
                            break;
                        case ResultStates.Success:
                            PageTitle = StrRes.strWizardTitleConnDevSuccess;
                            PageGlyph = @"Images\Shield.png";
                            PageInstruction = StrRes.strWizardInstrnDevConnSuccess;
                            CancelButtonCopy = StrRes.strFinish;
                            ShowNextButton = false;
                            if (mw != null) mw.BackButtonEnabledByUi = true;
                            ConnectionInProgress = false;
                            break;
                        default:
                            break;
                    }

                    // Runs after the title, glyph and button fields are changed, so the base page
                    // resets with the new values.
                    base.Reset();

                    // Only final states report. Success reports true; Timeout and Failure both
                    // report false. Because of the equality check above, each final state reports
                    // once per change.
                    if (mw != null && _state == ResultStates.Success)
                    {
                        mw.Configuration.FireWizardResulte(mw, true);
                    }
                    else if (mw != null && (_state == ResultStates.Timeout ||
                        _state == ResultStates.Failure))
                    {
                        mw.Configuration.FireWizardResulte(mw, false);
                    }
                }
            }
        }
        #endregion public prop

        #region constructor
        public Connect_Result()
        {
            // set up page info
            PageTitle = StrRes.strWizardTitleConnDevResult;
            PageGlyph = @"Images\Shield.png";
            PageInstruction = StrRes.strResult;
            ShowNextButton = false;
            CancelButtonCopy = @"...";
            BlockDefaultNextPage = true;

            InitializeComponent();
        }
        public Connect_Result(WzMainWindow mw)
            : this()
        {
            ParentMainWindow = mw;
        }
        #endregion constructor

        /// <summary>
        /// Subscribes to the window's Closing event, so shutting the wizard cancels an attempt that
        /// is still running.
        /// </summary>
        private void Connect_Result_Loaded(object sender, RoutedEventArgs e)
        {
            AthTrace.Debug("Wizard trace - Result page Loaded");

            WzMainWindow mw = this.GetParentMainWindow();
            if (mw != null)
                mw.Closing += this.MainWindow_Closing;
        }
        

        /// <summary>
        /// Reset attaches this only while the page is showing. Next appears only in the Timeout and
        /// Failure states, where it is labelled Retry.
        /// </summary>
        private void HandleNextPage(object sender, RoutedEventArgs e)
        {
            // Hack to refresh NetworkStatus.
            Visibility = Visibility.Hidden;                
            Visibility = Visibility.Visible;
        }
        #region base class overrides
        public override void Reset()
        {
            AthTrace.Debug("Wizard trace - Result page, Reset function called");
            // reset UI
            WzMainWindow mw = this.GetParentMainWindow();
            // Detaches the callback first, so events from an earlier attempt stop changing State
            // before a new attempt begins.
            DCMainObj.Instance.DetachWizardConnecitoneventHandler(Instance_P2PConnectionEventHandler);
            // Next is likewise detached, and added again below only while the page shows, so a
            // retry runs once and Next on another page does not reach this one.
            if (mw != null)
                mw.NextPageCalled -= this.HandleNextPage;
            // Reset does nothing while the page is hidden, the window has closed or there is no
            // window, so no connection starts from a page the user cannot see.
            if (Visibility == Visibility.Visible && mw != null && !mw.IsClosed)
            {                
                // LegacyDevice gives ConnectingLegacy whatever IsInvite holds. Otherwise IsInvite
                // true gives Inviting, and false gives Connecting.
                State = (mw.ConnectMethod == ConnectionTypes.LegacyDevice) ? ResultStates.ConnectingLegacy :
                               (mw.IsInvite) ? ResultStates.Inviting : ResultStates.Connecting;

                base.Reset();
                // Raises change notices so bindings to SelectedDevice and PinCode read them again
                // for this attempt.
                OnPropertyChanged(@"SelectedDevice");
                OnPropertyChanged(@"PinCode");

                // Already checked above.
                if (mw == null)
                    return;
                // Removed again by the next Reset, so HandleNextPage runs once per Next click.
                mw.NextPageCalled += this.HandleNextPage;

                // start the connection
                ConnectionInProgress = true;
                // Whether the save and add-another links appear follows the wizard configuration.
                // Collapsed takes no layout space, unlike Hidden.
                SaveThisConnection.Visibility = (mw.Configuration.AllowSaveConnection) ? Visibility.Visible : Visibility.Collapsed;
                AddAnotherDevice.Visibility = (mw.Configuration.AllowAddMoreDevice) ? Visibility.Visible : Visibility.Collapsed;
                ConnectingMessageTextBlock.Visibility = Visibility.Visible;
                LegacyInfoPanel.Visibility = Visibility.Collapsed;
                PinCodePanel.Visibility = Visibility.Collapsed;
                // Default message. The invite and legacy branches below replace it with their own
                // resource text.
                ConnectingMessageTextBlock.Text = TryFindResource(@"ConnectingString") as String;
                if (mw.IsInvite)
                {
                    ConnectingMessageTextBlock.Text = TryFindResource(@"InvitingString") as String;
                    // it's an add to existing, just invite the ConnectTo peer
                    // notice we don't need to call "DCMainObj.Instance.StopP2PActivities();" here
                    // We're able to connect while data traffic is going on
                    AthTrace.Debug("Wizard trace - Result page, Inviting peer device, device = " + mw.SelectedDevice.p2pDeviceAddress.ToString());
                    // With USE_OLD false, the choice rests on IsPeerReconnectable alone: a
                    // reconnectable peer is reconnected, and any other peer is invited.
                    bool USE_OLD = false;
                    if (!USE_OLD &&
                        DCMainObj.Instance.IsPeerReconnectable(mw.SelectedDevice))
                    {
                        // use reconnect instruction
                        DCMainObj.Instance.ReConnectPeer(mw.SelectedDevice, Instance_P2PConnectionEventHandler);
                    }
                    else
                    {
                        // use old 'invite' mode
                        DCMainObj.Instance.InvitePeer(mw.SelectedDevice, Instance_P2PConnectionEventHandler);
                    }
                    mw.IsInvite = false;    // reset for this way to next be used
                    // Returns early so the ConnectMethod chain below does not start a second
                    // attempt.
                    return;
                }
                else if (mw.ConnectMethod == ConnectionTypes.LegacyDevice)
                {
                    // Waiting to connect from a legacy device
                    LegacyInfoPanel.Visibility = Visibility.Visible;
                    ConnectingMessageTextBlock.Text = this.TryFindResource(@"WaitingString") as String;
                    AthTrace.Debug("Wizard trace - Result page, wait for legacy device");
                    // Waits for the legacy device to join. The NetworkUp event later fills in the
                    // network name and key for the user.
                    DCMainObj.Instance.AddLegacyDevice(Instance_P2PConnectionEventHandler);
                    mw.BackButtonEnabledByUi = false;
                    return;
                }
                else if (mw != null && mw.SelectedDevice != null)
                {
                    AthTrace.source.TraceInformation("Wizard trace - Result page, ConnectPeer device using method {0}, device {1} ", mw.ConnectMethod, mw.SelectedDevice.p2pDeviceAddress);
                }
                else
                {
                    AthTrace.source.TraceInformation("Wizard trace - Result page, Add WPS device using {0}", mw.ConnectMethod);
                    // With no selected device the page shows Inviting, and the chain below still
                    // runs on ConnectMethod with SelectedDevice null.
                    State = ResultStates.Inviting;
                }
                
                // Every branch disables Back while waiting. Any ConnectMethod not listed fails at
                // once.
                if (mw.ConnectMethod == ConnectionTypes.AcceptReConnect)
                {
                    mw.BackButtonEnabledByUi = false;
                    DCMainObj.Instance.AcceptReConnect(mw.SelectedDevice, Instance_P2PConnectionEventHandler);
                }
                else if (mw.ConnectMethod == ConnectionTypes.ReConnect)
                {
                    mw.BackButtonEnabledByUi = false;
                    DCMainObj.Instance.ReConnectPeer(mw.SelectedDevice, Instance_P2PConnectionEventHandler);
                }
                else if (mw.ConnectMethod == ConnectionTypes.QuickConnect)
                {                    
                    mw.BackButtonEnabledByUi = false;
                    string pin;
                    // QuickConnect passes an empty PIN and ignores the returned one. A false
                    // return sets Failure straight away, which also reports false to the
                    // configuration.
                    if (!DCMainObj.Instance.P2PConnectPeer(mw.SelectedDevice, mw.IsInviteReq, mw.ConnectMethod, "", out pin, Instance_P2PConnectionEventHandler))
                        State = ResultStates.Failure;
                }
                else if (mw.ConnectMethod == ConnectionTypes.UseMyPin)
                {                    
                    mw.BackButtonEnabledByUi = false;
                    MyPinText.Visibility = Visibility.Visible;
                    PinCodePanel.Visibility = Visibility.Visible;
                    string pin;
                    // UseMyPin shows the PIN returned by P2PConnectPeer, together with MyPinText,
                    // only when the call succeeds.
                    if (!DCMainObj.Instance.P2PConnectPeer(mw.SelectedDevice, mw.IsInviteReq, mw.ConnectMethod, mw.Pin, out pin, Instance_P2PConnectionEventHandler))
                        State = ResultStates.Failure;
                    else
                        RandomPin.Text = pin;
                }
                else if (mw.ConnectMethod == ConnectionTypes.UseTheirPin)
                {                    
                    mw.BackButtonEnabledByUi = false;
                    MyPinText.Visibility = Visibility.Collapsed;
                    PinCodePanel.Visibility = Visibility.Visible;
                    // UseTheirPin shows the PIN already held by the window before the call and
                    // hides MyPinText.
                    RandomPin.Text = mw.Pin;
                    string pin;
                    if (!DCMainObj.Instance.P2PConnectPeer(mw.SelectedDevice, mw.IsInviteReq, mw.ConnectMethod, mw.Pin, out pin, Instance_P2PConnectionEventHandler))
                        State = ResultStates.Failure;
                }
                else
                {
                    mw.BackButtonEnabledByUi = false;
                    State = ResultStates.Failure;
                }
            }
        }

        private void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            AthTrace.Debug("Wizard trace - Result page, User closed the wizard page, hence cancelling Connection page");
            CancelConnection();
        }
        #endregion base class overrides

        #region Cancellation
        /// <summary>
        /// Returns at once when no attempt is running. Closing the window after Success, Timeout or
        /// Failure therefore does not call DCMainObj's CancelConnection.
        /// </summary>
        internal void CancelConnection()
        {
            if (!ConnectionInProgress)
                return;
            DCMainObj.Instance.CancelConnection();    // also detach POP driver handlers
            ConnectionInProgress = false;
            var mw = this.GetParentMainWindow();
            if (mw != null)    // if already closed, null
                mw.BackButtonEnabledByUi = true;
        }
        /// <summary>
        /// Maps connection events to State changes. Only the group-start events touch the cursor,
        /// and invitation progress events change nothing.
        /// </summary>
        void Instance_P2PConnectionEventHandler(DCMainObj.WizardConnectionEvents evt, string msg)
        {
            switch (evt)
            {
                case DCMainObj.WizardConnectionEvents.P2PGroupStartedPre:
                    curCursor = this.Cursor;
                    this.Cursor = System.Windows.Input.Cursors.Wait;
                    break;
                case DCMainObj.WizardConnectionEvents.P2PGroupStarted:
                    this.Cursor = curCursor;
                    break;
                case DCMainObj.WizardConnectionEvents.NetworkUp:
                    // In legacy mode, NetworkUp does not end the attempt; it shows the network
                    // name and key with their quotes removed. Otherwise it counts as success once
                    // a device is selected.
                    if (State == ResultStates.ConnectingLegacy)
                    {
                        // P2P group is up
                        SSIDText.Text = StripQuotes(DCMainObj.Instance.StrNetworkName);
                        PSK.Text = StripQuotes(DCMainObj.Instance.StrNetworkPSK);
                        AthTrace.Debug("Wizard trace - Instance_P2PConnectionEventHandler - NetworkUp event fired, will show SSID/PSK, " + SSIDText.Text);
                    }
                    else if (SelectedDevice != null)
                    {
                        AthTrace.Debug("Wizard trace - Instance_P2PConnectionEventHandler - Connection Success");
                        State = ResultStates.Success;
                    }
                    break;
                case DCMainObj.WizardConnectionEvents.ConnectionFailed:
                    AthTrace.Debug("Wizard trace - Instance_P2PConnectionEventHandler - Connection Failed, msg = " + msg.ToString());
                    // The reason is set before State, so the failure panel appears with its label
                    // already filled in.
                    SetFailureReason(msg);
                    State = ResultStates.Failure;
                    break;
                case DCMainObj.WizardConnectionEvents.ConnectionTimeout:
                // Both kinds of timeout lead to the same Timeout state and Retry option.
                case DCMainObj.WizardConnectionEvents.InvitationTimedOut:
                    AthTrace.Debug("Wizard trace - Instance_P2PConnectionEventHandler - Connection Timedout");
                    State = ResultStates.Timeout;
                    break;
                case DCMainObj.WizardConnectionEvents.ConnectionSuccess:
                    // Acts only from Connecting. Inviting and legacy attempts end through
                    // NetworkUp, DeviceConnectSuccess or the failure events instead.
                    if (LegacyInfoPanel.Visibility != Visibility.Visible &&
                        State == ResultStates.Connecting) // Already in legacy handler, or already connected.
                        State = ResultStates.Success;
                    break;
                case DCMainObj.WizardConnectionEvents.DeviceConnectSuccess:
                    AthTrace.Debug("Wizard trace - Instance_P2PConnectionEventHandler - DeviceConnectSuccess event arrived");
                    // Unlike ConnectionSuccess, this sets Success from any current state.
                    State = ResultStates.Success;
                    break;
                case DCMainObj.WizardConnectionEvents.InvitationSent:
                case DCMainObj.WizardConnectionEvents.InvitationAccepted:
                case DCMainObj.WizardConnectionEvents.InvitationFailed:
                case DCMainObj.WizardConnectionEvents.P2PConnMethodRequested:
                default:
                    // do nothing
                    break;
            }
        }
        /// <summary>
        /// Convert the result code to failure resaon, and set the label on the page
        /// </summary>
        /// <param name="msg"></param>
        private void SetFailureReason(string msg)
        {
            // Example: msg "status=7" splits into exactly two parts, so code "7" selects
            // strConnectionFailedCode7. "a=b=c" gives three parts and no code. A msg without '='
            // keeps the empty code. Any code not listed collapses the label.
            FailureReason.Visibility = Visibility.Visible;
            string failureCode = String.Empty;
            if (msg.Contains('='))
            {
                string[] results = msg.Split('=');
                if (results.Length == 2)
                {
                    failureCode = results[1];
                }

            }
            switch (failureCode)
            {
                case @"10":
                    FailureReason.Text = StrRes.strConnectionFailedCode10;
                    break;
                case @"9":
                    FailureReason.Text = StrRes.strConnectionFailedCode9;
                    break;
                case @"7":
                    FailureReason.Text = StrRes.strConnectionFailedCode7;
                    break;
                case @"5":
                    FailureReason.Text = StrRes.strConnectionFailedCode5;
                    break;
                case @"3":
                    FailureReason.Text = StrRes.strConnectionFailedCode3;
                    break;
                default:
                    FailureReason.Visibility = Visibility.Collapsed;
                    break;
            }
            
        }
        #endregion 

        /// <summary>
        /// Removes every double quote anywhere in the string, so "\"Net\"" becomes Net.
        /// </summary>
        private string StripQuotes(string p)
        {
            return p.Replace("\"", string.Empty);
        }

        #region navigation event handlers
        void StartOver_Click(object sender, RoutedEventArgs e)
        {
            AthTrace.Debug("Wizard trace - Result page, user clicked Start over link");
            WzMainWindow mw = this.GetParentMainWindow();
            if (mw != null)
                mw.RestartSessionAtPage(@"Connect_Begin_Page");
        }
        void SaveConnection_Click(object sender, RoutedEventArgs e)
        {
            AthTrace.Debug("Wizard trace - Result page, user save persisted conneciton");

            // Closing raises the window's Closing event, whose handler cancels only while
            // ConnectionInProgress is still true. A final state has already cleared it.
            WzMainWindow mw = this.GetParentMainWindow();
            if (mw != null)
                mw.Close();
            DCMainObj.Instance.SavePersistedNetwork();
        }
        private void MoreInfoLink_Click(object sender, RoutedEventArgs e)
        {
            AthTrace.Debug("Wizard trace - Result page, user clicked More info link");
            // Each click opens a new separate navigation window that shows the help page.
            HelpWindow helpWin = new HelpWindow();
            NavigationWindow navWin = new NavigationWindow();

            navWin.Navigate(helpWin);
            navWin.Show();
        }
        #endregion navigation event handlers
    }
}
