/*
 * Waits for the adapter manager to report a single wireless adapter, then takes its wlan interface
 * and enables P2P mode on it. The resulting P2P, host and display interfaces are kept in fields
 * that every other part of the class checks for null. Adapter events become state-machine triggers
 * and are then forwarded to handlers registered with AddAdapterEventHandler. The single host
 * profile is read, created with defaults or rewritten here, and its P2P settings are pushed to the
 * P2P interface when they change. Adapter removal and TerminateApp both stop discovery,
 * disconnect, and release the interfaces in the same order.
 */
using System;
using System.Net.NetworkInformation;
using System.Windows;
using Pritebex.Trace;
using Pritebex.DCWlan;
using Pritebex.DCWiFiDisplay;
using Pritebex.P2PUIMain.UILib;
using Pritebex.P2PUIMain.Utils;
using System.Collections.ObjectModel;
using Microsoft.Win32;


namespace Pritebex.P2PUIMain.ObjLib
{
    /// <summary>
    /// the main object.
    /// </summary>
    public partial class DCMainObj : DCStateMachine
    {
        /// <summary>
        /// wifi interface.
        /// </summary>
        DCWlanVInterface _wlanInterface;

        /// <summary>
        /// P2P interface.
        /// </summary>
        DCP2PVInterface _p2pInf;

        /// <summary>
        /// host interface.
        /// </summary>
        DCHostVInterface _hostInterface;
        
        /// <summary>
        /// adapters manager.
        /// </summary>
        DCAdaptersManager _adapterMngr;

        /// <summary>
        /// the adapter we are using.
        /// </summary>
        DCAdapter _adapter;

        /// <summary>
        /// Guards TerminateApp, so its teardown and Shutdown run only once even if several callers
        /// invoke it.
        /// </summary>
        bool _bOSShutDown;

        /// <summary>
        /// Display interface returned by EnableDisplay in InitAdapter; SetWFDInformation writes
        /// capability blocks into it.
        /// </summary>
        private DCWFDInterface _wfdInf;


        /// <summary>
        /// Last P2P settings pushed to _p2pInf; UpdateP2PConfigure compares the profile against it
        /// to decide whether to push again.
        /// </summary>
        DCP2PConfig _currentP2PConfiguration;

        public static DCMainObj Instance
        {
            get
            {
                // Resolves through the running WPF application object, so it works only when
                // Application.Current is a DCApp.
                DCApp app = (DCApp)Application.Current;
                return app.appObj;
            }
        }

        public DCMainObj()
        {
            Pritebex.Trace.AthTrace.Information("Constructing DCMainObj");

            // Set before the adapter manager exists, so it is already in effect when any adapter
            // is detected.
            DCWlanVInterface.wpaSupplicantEnabled = true;
            //DCAdaptersManager will persistently maintain detected adapter, if needs to reset it, we need to call its reset function
            _adapterMngr = new DCAdaptersManager();

            // Adapter arrival and removal reach AdapterManagerEventHandler, which calls
            // InitAdapter or RemoveAdapter.
            _adapterMngr.BroadcastEvent += new DCEventHandler(AdapterManagerEventHandler);

            // OnMyStateChanged turns state changes into wizard notifications and parked follow-up
            // work.
            this.DCStateChanged += new DCStateChange(OnMyStateChanged);

            // Power events go to OnS3S4, which acts only on resume.
            Microsoft.Win32.SystemEvents.PowerModeChanged += new Microsoft.Win32.PowerModeChangedEventHandler(OnS3S4);
            
                        
            
            Microsoft.Win32.SystemEvents.SessionEnding += new Microsoft.Win32.SessionEndingEventHandler(SystemEvents_SessionEnding);
        }

        public void SystemEvents_SessionEnding(object sender, SessionEndingEventArgs e)
        {
            AthTrace.source.TraceInformation("Received session ending event {0}", e.Reason);
            // Ending the session runs the same teardown as an explicit exit.
            TerminateApp();
        }

        public void OnS3S4(object sender, Microsoft.Win32.PowerModeChangedEventArgs e)
        {            
            AthTrace.source.TraceInformation("Received System Power change event {0}", e.Mode);
            // Suspend is ignored; only resume causes any action.
            if (e.Mode == PowerModes.Suspend)
            {                
                return;
            }
            else if (e.Mode == PowerModes.Resume)
            {                
                _adapterMngr.Reset();                
            }
        }

        public void OnSessionSwitch(object sender, Microsoft.Win32.SessionSwitchEventArgs e)
        {
            AthTrace.source.TraceInformation("Receive System Session Switch event {0}", e.Reason);                       
            // Only a console disconnect stops discovery and drops the P2P link; other switch
            // reasons are logged and ignored.
            if (e.Reason == SessionSwitchReason.ConsoleDisconnect)
            {
                StopDiscovery();
                P2PDisconnect();
                
            }


        }

        public void TerminateApp()
        {
            if (_bOSShutDown == true)
                return;
            // The flag is set before the teardown starts, so a re-entrant call during it also
            // returns early.
            _bOSShutDown = true;

            // Terminate Discovery, disconnect the Current P2P connection, Terminate VCS , Destory event loop, and 
            //unregister all event callbacks before terminating
            StopDiscovery();
            P2PDisconnect();
            Trace.AthTrace.Debug("TerminateApp called, will unregister wlan intr and other system events here");
            // Once these references are null, every later member treats the adapter as absent.
            _hostInterface = null;
            _p2pInf = null;

            if (_wlanInterface != null)
            {
                // The event handler is detached before the interface is disposed.
                _wlanInterface.ProcessEvent -= AdapterEventHandler;
                _wlanInterface.Dispose();
                _wlanInterface = null;
            }
            _adapterMngr.BroadcastEvent -= AdapterManagerEventHandler;

            //remove file transfer link from send to context menu
            SendTo.DCFTManager.RemoveFileTransferLink();
            Microsoft.Win32.SystemEvents.PowerModeChanged -= OnS3S4;
            Microsoft.Win32.SystemEvents.SessionSwitch -= OnSessionSwitch;

            // Ends the WPF application with exit code 0.
            Application.Current.Shutdown(0);

        }
        private void AdapterManagerEventHandler(object sender, DCEventArgs e)
        {
            switch (e.type)
            {
                case DCEventType.DC_Event_AdapterArrival:
                    Pritebex.Trace.AthTrace.Debug("Adapter event received (mgr):" + e.type.ToString() + " " +e.description);
                    // Only the first adapter is taken; a new-adapter event is ignored while one is
                    // already held.
                    if (_adapter == null)
                    {
                        InitAdapter();
                        Pritebex.Trace.AthTrace.Debug("New Adapter found.");
                    }
                    break;
                case DCEventType.DC_Event_AdapterRemove:
                    if (_adapter != null)
                    {
                        Pritebex.Trace.AthTrace.Debug("Adapter removed.");                        
                        // RemoveAdapter itself acts only when the manager lists no adapters any
                        // more.
                        RemoveAdapter();
                    }
                    break;
                default:
                    break;
            }
        }

        private void AdapterEventHandler(object sender, DCEventArgs e)
        {

            // This event type returns here, so it reaches neither the switch below nor the
            // handlers registered with AddAdapterEventHandler.
            if (e.type == DCEventType.DC_Event_P2P_INVITATION_RECEIVED)
                return;
            Pritebex.Trace.AthTrace.Debug("Adapter event received:" + e.type.ToString() + " " + e.description);
            switch (e.type)
            {
                case DCEventType.DC_Event_ConnectedToNetwork:
                    UpdateState(DCStateTrigger.ConnectedToNetwork);
                    break;
                case DCEventType.DC_Event_DeviceAuthenticated:
                    UpdateState(DCStateTrigger.DeviceConnected);
                    break;
                case DCEventType.DC_Event_Auto_Scan_Complete:
                    break;
                case DCEventType.DC_Event_Auto_Scan_Fail:
                    break;
                case DCEventType.DC_Event_DisconnectedFromNetwork:
                    UpdateState(DCStateTrigger.P2PNwDisconnected);
                    break;
                case DCEventType.DCEVENT_TYPE_P2P_PROV_DISC_FAILURE:
                    pinProvRequestPeer = null;
                    UpdateState(DCStateTrigger.AddDeviceTimeout);
                    break;
                case DCEventType.DC_Event_WPS_Error:                   
                    UpdateState(DCStateTrigger.P2PConnectionFailed);
                    break;
                case DCEventType.DC_Event_P2P_Connection_SUCCESS:
                    UpdateState(DCStateTrigger.P2PConnectionSuccess);
                    break;
                case DCEventType.DC_Event_P2P_Connection_FAILURE:
                    // Stored before the trigger, so that OnMyStateChanged can pass this
                    // description ("status=<P2PConnectionResult code>") to the wizard on
                    // P2PConnectionFailed. DC_Event_WPS_Error above stores nothing and reuses
                    // whatever description is already held.
                    this.connectionFailedDesc = "status=" + Convert.ToInt32(e.eventObj);
                    UpdateState(DCStateTrigger.P2PConnectionFailed);
                    break;
                case DCEventType.DC_Event_P2P_Connection_Request:
                    DCTrayWindow.Instance.OnConnectionRequestEvent(e.eventObj, ConnectionRequestPopup.ConnectionRequestType.P2P_Connect);
                    break;
                case DCEventType.DC_Event_P2P_Enable_Fail:
                // Both a failed P2P enable and a successful disable reset the state machine;
                // OnMyStateChanged then closes all tray windows.
                case DCEventType.DC_Event_P2P_Disabled:                    
                    UpdateState(DCStateTrigger.Reset);
                    break;
                case DCEventType.DC_Event_P2P_GROUP_STARTED_GO:
                    // Starting a group as owner or as client both raise P2PNetworkUp first, which
                    // lets OnMyStateChanged run any parked WPS or manual-add request. Only after
                    // that is the wizard told P2PGroupStarted.
                    UpdateState(DCStateTrigger.P2PNetworkUp);
                    if (_WizardConnectionEventHandler!=null)
                        _WizardConnectionEventHandler(WizardConnectionEvents.P2PGroupStarted, "");
                    break;
                case DCEventType.DC_Event_P2P_GROUP_STARTED_Client:
                    UpdateState(DCStateTrigger.P2PNetworkUp);                    
                    if (_WizardConnectionEventHandler != null)
                        _WizardConnectionEventHandler(WizardConnectionEvents.P2PGroupStarted, "");
                    break;
                case DCEventType.DC_Event_P2P_GROUP_REMOVED:
                    UpdateState(DCStateTrigger.P2PNwDisconnected);
                    break;
                case DCEventType.DC_Event_P2P_PROV_DISC_PBC_REQ:
                case DCEventType.DC_Event_P2P_PROV_DISC_ENTER_PIN:
                    // The answer to SendDisplayPinProvRequest is no request to join: it only goes
                    // on to the subscribers below.
                    if (e.type == DCEventType.DC_Event_P2P_PROV_DISC_ENTER_PIN && pinProvRequestPeer != null
                        && pinProvRequestPeer.Equals(((DCP2PConnectionRequest)e.eventObj).deviceAddr))
                    {
                        pinProvRequestPeer = null;
                        break;
                    }
                    // A peer asking to join by push button or with its PIN: the wizard is told a method
                    // was requested, the popup is shown, and the state moves to adding a device,
                    // in that order.
                    if (_WizardConnectionEventHandler != null)
                        _WizardConnectionEventHandler(WizardConnectionEvents.P2PConnMethodRequested, "");
                    DCTrayWindow.Instance.OnConnectionRequestEvent(e.eventObj, ConnectionRequestPopup.ConnectionRequestType.P2P_Join);
                    UpdateState(DCStateTrigger.AddDevice);
                    break;
                case DCEventType.DC_Event_P2P_PROV_DISC_SHOW_PIN:
                    DCTrayWindow.Instance.OnConnectionRequestEvent(e.eventObj, ConnectionRequestPopup.ConnectionRequestType.P2P_ProvShowPin);
                    break;
                case DCEventType.DC_Event_P2P_INVITATION_RECEIVED:
                    DCTrayWindow.Instance.OnConnectionRequestEvent(e.eventObj, ConnectionRequestPopup.ConnectionRequestType.P2P_Invite);
                    break;
                case DCEventType.DC_Event_P2P_Invite_PersistedGroup:
                    DCTrayWindow.Instance.OnConnectionRequestEvent(e.eventObj, ConnectionRequestPopup.ConnectionRequestType.P2P_Invite_PersistedGroup);            
                    break;
                case DCEventType.DC_Event_P2P_INVITATION_RESULT:
                    if ((DCP2PVInterface.P2PInvitationResult)e.eventObj == DCP2PVInterface.P2PInvitationResult.InvitationAccepted)
                        UpdateState(DCStateTrigger.P2PInviteResultSuccess);
                    break;
                default:
                    break;
            }

            // Every event not returned early is forwarded here, after the state update, to
            // subscribers added with AddAdapterEventHandler.
            if (_adapterEventHandler != null)
            {
                _adapterEventHandler(sender, e);
            }
        }

        private void RemoveAdapter()
        {
            // Teardown runs only when this object holds an adapter and the manager lists none, so
            // nothing is released while any adapter remains listed.
            if (_adapter != null && _adapterMngr.wlanAdapters.Count==0)
            {
                // Terminate Discovery, disconnect the Current P2P connection, Terminate VCS , Destory event loop, and 
                //unregister all event callbacks before terminating
                StopDiscovery();
                P2PDisconnect();
                // Reset is raised after the disconnect and before the references are cleared;
                // OnMyStateChanged closes all windows on it.
                UpdateState(DCStateTrigger.Reset);
                Pritebex.Trace.AthTrace.Debug("Trying to release DCWlan interfaces/objects...");
                _hostInterface = null;
                _p2pInf = null;
                _wfdInf = null;                

                if (_wlanInterface != null)
                {
                    _wlanInterface.ProcessEvent -= AdapterEventHandler;
                    _wlanInterface.Dispose();
                    _wlanInterface = null;
                }
                _adapter = null;
                Pritebex.Trace.AthTrace.Debug("DCWlan interfaces/objects Released");                           
            }
        }

        internal void InitAdapter()
        {            
            Pritebex.Trace.AthTrace.Debug("DCMainObj InitAdapter called, will register wlan intf for event notification here");

            // An adapter is picked only when exactly one is listed. With none or several,
            // _wlanInterface keeps its previous value, and if that is null nothing is initialised.
            if (_adapterMngr.wlanAdapters.Count == 1)
            {
                _adapter = _adapterMngr.wlanAdapters[0];
                _wlanInterface = _adapter.wlanInterface;
            }

            if (_wlanInterface != null)
            {                              
                // Events are subscribed before P2P is enabled, so any adapter event raised while
                // enabling is already routed through AdapterEventHandler.
                _wlanInterface.ProcessEvent += AdapterEventHandler;
                UpdateState(DCStateTrigger.AdapterFound);
                EnableP2PMode(true);
                // Display support is enabled after P2P mode; SetWFDInformation writes into the
                // interface returned here.
                _wfdInf = _wlanInterface.EnableDisplay(true);
            }
        }

        /// <summary>
        /// Get hostapd profile
        /// </summary>
        /// <returns>non null the proifle.</returns>
        public DCHostProfile GetHostProfile()
        {

            // Returns null without a wlan interface. Otherwise it returns the first stored
            // profile, or a new default one that is saved first.
            DCHostProfile profile = null;
            if (_wlanInterface != null)
            {
                //we only have 1 profile, so we use the first profile.
                profile = _wlanInterface.GetFirstHostProfile();
                if (profile == null)
                {
                    //create default profile.
                    profile = new DCHostProfile();
                    // The default profile uses 2.4 GHz channel 1, WPA2-PSK with CCMP, the computer
                    // name as SSID, and no auto-connect.
                    profile.autoConnect = false;
                    
                    profile.hostapBand = DCAPWirelessBand.DC_AP_DOT11NG_HT20;
                    profile.hostChannel = 1;

                    profile.authentication = DCAuthMethod.DC_Auth_WPA2PSK;
                    profile.encryption = DCEncryptionMethod.DC_Encrypt_AES;
                    
                    profile.ssid = Tools.GetComputerName();
                    
                    // The default profile is returned even if saving it fails.
                    this.SaveHostProfile(profile);
                }
            }
            return profile;
        }

        public bool SaveHostProfile(DCHostProfile profile)
        {
            bool ret = true;
            // Returns false when the wlan interface or the profile is missing, or when
            // CreateProfile throws; otherwise true.
            if (_wlanInterface != null && profile != null)
            {
                Pritebex.Trace.AthTrace.Debug("Save profile");
                //we only have 1 profile, so we delete the exisiting profile and then create a new one.
                try
                {
                    // Any existing profile with this name is deleted first. A failure here, for
                    // example when there is no such profile, is ignored so the create below still
                    // runs.
                    _wlanInterface.DeleteProfile(profile.profileName);
                }
                catch
                {
                }
    
                profile.userType = DCProfileUserType.DC_PerUser;
                    
                try
                {
                    // With automatic addressing and ICS off, the subnet is regenerated before
                    // saving; with ICS on, the stored subnet is kept.
                    if (profile.dhcpSettings.autoIPAddress && !profile.enableICS) //if not we will try to change GO's IP address (in DHCP ICS case) to guess the peers IP address
                    {
                        profile.dhcpSettings.subnet = WiFiDirectApplication.CCommonUtility.GenSubNetFromProcessorID();
                    }
                    _wlanInterface.CreateProfile(profile);
                  
                }
                catch (Exception e)
                {
                    Trace.AthTrace.Debug("Failed to create profile:" + e.Message);
                    ret = false;
                }
                return ret;
            }
            return false;
        }

        internal void RefreshDeviceProperties()
        {
            Pritebex.Trace.AthTrace.Debug("RefreshingDeviceProperties function called");
            // The host interface check comes first, so neighbors is never null here; with no
            // neighbours nothing is refreshed.
            if (_hostInterface != null && this.neighbors.Count > 0)
            {
                _hostInterface.RefreshDeviceListProperties(DCDevicePropertyMethod.DC_AllFDDiscovery);
            }
        }
        
        public bool UpdateP2PConfigure()
        {
            // -1 means no override of the GO intent level.
            return UpdateP2PConfigure(-1);
        }
        public bool UpdateP2PConfigure(int level)
        {
            DCHostProfile profile;
            // Returns false unless all three interfaces exist.
            if (_wlanInterface != null && _hostInterface != null && _p2pInf != null)
            {
                profile = GetHostProfile();
                // If no profile comes back, an empty one is saved and read again; a second null
                // still ends in false.
                if (profile == null)
                {
                    //create default profile.
                    profile = new DCHostProfile();
                    this.SaveHostProfile(profile);
                    profile = GetHostProfile();
                }
            }
            else
                return false;

            if (profile == null)
                return false;
            bool ret = false;
            // The first call always pushes. Later calls push only when go_intent, listen_channel
            // or op_channel differ from the stored settings, and only then return true.
            if (this._currentP2PConfiguration == null)
            {
                _currentP2PConfiguration = profile.p2pSettings;
                ret = true;
            }
            else
            {
                if (_currentP2PConfiguration.go_intent != profile.p2pSettings.go_intent
                    || _currentP2PConfiguration.listen_channel != profile.p2pSettings.listen_channel
                    || _currentP2PConfiguration.op_channel != profile.p2pSettings.op_channel)
                {
                    _currentP2PConfiguration = profile.p2pSettings;
                    ret = true;
                }
            }
            // An explicit level forces a push even when nothing changed, but the return value
            // still reflects only whether the settings changed.
            if (ret == true || level != -1)
            {
                int orgIntentLevel = -1;
                // A level from 0 to 15 replaces go_intent for this push only and is restored
                // afterwards. For example, a stored intent of 7 with level 15 sends 15 and then
                // keeps 7. A level outside that range pushes the stored intent unchanged.
                if (level != -1 && level >= 0 && level <= 15)
                {
                    orgIntentLevel = _currentP2PConfiguration.go_intent;
                    _currentP2PConfiguration.go_intent = level;
                }
                _p2pInf.P2PConfigUpdate(_currentP2PConfiguration);
                if (orgIntentLevel != -1)
                {
                    _currentP2PConfiguration.go_intent = orgIntentLevel;
                }
            }
            return ret;
        }

        public void SetGOIntentionLevel(int level)
        {
            // The level is stored in the host profile. Only if saving succeeds are those settings
            // made current and pushed with the same level as override.
            DCHostProfile profile = GetHostProfile();
            if (profile == null)
                return;
            profile.p2pSettings.go_intent = level;
            bool ret = DCMainObj.Instance.SaveHostProfile(profile);
            if (ret && profile != null)
            {
                _currentP2PConfiguration = profile.p2pSettings;
                UpdateP2PConfigure(level);
            }
        }

        public int GetGOIntentionLevel()
        {
            DCHostProfile profile = GetHostProfile();            
            if (profile == null)
            {
                // 0 when no profile is available, as before an adapter is found.
                return 0;
            }
            else
            {
                return profile.p2pSettings.go_intent;
            }
        }
        /// <summary>
        /// Convert ch freq. to ch number
        /// </summary>
        /// <param name="freq"></param>
        /// <returns></returns>
        public static int ConvertMHzToChannel(int freq)
        {
            // freq is in MHz. 2484 gives channel 14. Below 2484, 2437 gives (2437-2407)/5 = 6. In
            // 4900–4980, 4920 gives 256 - 80/5 = 240. In 2512–2732 the steps are 20 MHz, so 2532
            // gives 16. Above 5000, 5180 gives 36. The ranges 2485–2511, 2733–4899 and 4981–5000
            // give 0.
            int ch = 0;
            if (freq == 2484) {
		        ch = 14; 
		    } else if (freq < 2484) {
		        ch = (freq - 2407) / 5;
		    } else if (freq >= 4900 && freq <= 4980) {
		        ch = 256 - (5000 - freq) / 5;
		    } else if (freq >= 2512 && freq <= 2732) {
		        ch = (freq - 2512) / 20 + 15;		        
		    } else if (freq > 5000) {
		        ch = (freq - 5000) / 5;
		    } else {
		        ch = 0;
		    }
		    return ch;
        }

        /// <summary>
        /// Get configured operation channel number from configure
        /// </summary>
        /// <returns></returns>
        private int GetConfiguredOperationChannelNumber()
        {
            int freq = Tools.GetConfiguredOperationFreq();
            // The configured frequency is converted to a channel, for example 5745 gives 149. A
            // missing or non-positive frequency gives 0.
            if (freq > 0)
            {
                return ConvertMHzToChannel(freq);
            }
            return 0;
        }

        /// <summary>
        /// Get configured listen channel. from configure
        /// </summary>
        /// <returns></returns>
        private int GetConfiguredListenChannelNumber()
        {
            int ch = Tools.GetConfiguredListenChannel();
            // Non-positive configured values are reported as 0.
            if (ch > 0)
            {
                return ch;
            }
            return 0;
        }

        /// <summary>
        /// Enable or disable P2P mode.
        /// </summary>
        /// <param name="enable">enable or disable.</param>
        /// <returns>true => successful, else false.</returns>
        private bool EnableP2PMode(bool enable)
        {
            bool ret = false;

            try
            {
                if (_wlanInterface != null)
                {
                    DCHostProfile profile = GetHostProfile();
                    // A missing profile is replaced by an empty saved one and read again; if it is
                    // still null the method returns without enabling anything.
                    if (profile == null)
                    {
                        //create default profile.
                        profile = new DCHostProfile();
                        this.SaveHostProfile(profile);
                        profile = GetHostProfile();
                    }
                    if (profile == null)
                        return ret;
                    Pritebex.Trace.AthTrace.Debug("EnabledP2PMode(" + enable + ") called");
                    Pritebex.Trace.AthTrace.Debug("Operation channel Used:" + profile.p2pSettings.op_channel);                    
                    // P2P mode is enabled with the profile's P2P settings, which then become the
                    // baseline that UpdateP2PConfigure compares against.
                    _p2pInf = _wlanInterface.EnableP2PMode(enable, profile.p2pSettings);
                    
                    if (_p2pInf != null)
                    {
                        _currentP2PConfiguration = profile.p2pSettings;
                        // The host interface is taken only after P2P mode succeeded, so
                        // _hostInterface and _p2pInf are set together.
                        _hostInterface = _wlanInterface.hostInterface;
                        bool ForceHT40 = Pritebex.P2PUIMain.Utils.Tools.GetForceHT40Flag();
                        Pritebex.Trace.AthTrace.Debug("ForceHT40Mode flag read from configure file:" + ForceHT40);
                        // HT40 is forced or not according to the configuration flag on every
                        // enable.
                        _p2pInf.EnableHT40Mode(ForceHT40);
                        UpdateState(enable ? DCStateTrigger.EnableP2P : DCStateTrigger.DisableP2P);                    
                    }
                    else
                    {
                        // A null P2P interface, like any exception below, drives the DisableP2P
                        // trigger.
                        UpdateState(DCStateTrigger.DisableP2P);
                    }
                }
            }
            catch (Exception e)
            {
                Trace.AthTrace.Error("Exception in EnableP2PMode:" + e.Message);
                UpdateState(DCStateTrigger.DisableP2P);
            }
            return ret;
        }


        public DCP2PDevice GetP2PDevice(PhysicalAddress address)
        {
            if (_p2pInf == null)
                return null;
            else
                return _p2pInf.GetPeerInfo(address);
        }

        public void StartNewGOGroup(bool persis)
        {
            if (_p2pInf != null)
            {
                // The group is started on the frequency from GetDirectDisplayRadioFrequency, which
                // is 0 when unset.
                _p2pInf.StartNewGroup(persis, GetDirectDisplayRadioFrequency());
            }
        }

        public void SaveDeviceNetworkInfo(DCDevice dev)
        {
            if (_hostInterface != null)
            {
                _hostInterface.SaveDeviceNetworkInfo(dev);
            }
        }

        /// <summary>
        /// Extra subscribers that receive each adapter event AdapterEventHandler does not return
        /// early on, after its own handling.
        /// </summary>
        private event DCEventHandler _adapterEventHandler;
        
        internal void AddAdapterEventHandler(DCEventHandler hdl)
        {
            _adapterEventHandler += new DCEventHandler(hdl);
        }

        internal void DelAdapterEventHandler(DCEventHandler hdl)
        {
                _adapterEventHandler -= hdl;
        }

        /// <summary>
        /// Get the configured radio frequency for direct display
        /// </summary>
        /// <returns>the configured frequency, 0 if not set</returns>
        public static int GetDirectDisplayRadioFrequency()
        {
          
            int freq=0;
            // The RadioFrequency setting is read with 0 as its default.
            Tools.GetAppSettings("RadioFrequency", 0, out freq);
            return freq;
        }

        public ReadOnlyObservableCollection<DCP2PDevice> peers
        {
            get 
            {
                // Null when there is no P2P interface, so callers must check.
                if (_p2pInf != null)
                    return _p2pInf.peers;
                return null;
            }
        }

        public ReadOnlyObservableCollection<DCDevice> neighbors
        {
            get 
            {
                if (_hostInterface != null)
                    return _hostInterface.neighbors;
                return null;
            }           
        }

        public string StrInternetStatus
        {
            get
            {
                return "Internet access";
            }            
        }

        public DCMode CurrentOperatingMode
        {
            get
            {
                // DC_Disabled without a host interface.
                if (_hostInterface != null)
                    return _hostInterface.p2pMode;
                else
                    return DCMode.DC_Disabled;
            }
        }

        public DCMode DcMode
        {
            get 
            {
                // DC_Host without a host interface, unlike CurrentOperatingMode and P2PMode.
                if (_hostInterface == null)
                    return DCMode.DC_Host;
                return _hostInterface.p2pMode;
            }
        }

        public string DCStatusDescription(DCStates state)
        {
            if (_hostInterface == null)
                return CurrStateDescription;
            
            // The connected state is described by role, group owner or client; any other state or
            // role uses CurrStateDescription.
            if (state == DCStates.P2PConnected && _hostInterface.p2pMode == DCMode.DC_P2P_GO)
            {
                return StrRes.strP2PConnectedGo;
            }
            else if (state == DCStates.P2PConnected && _hostInterface.p2pMode == DCMode.DC_P2P_Client)
            {
                return StrRes.strP2PConnectedSta;
            }
            else
                return CurrStateDescription; 
        }

        public string StrNetworkName
        {
            get
            {
                string network = "";
                if (_hostInterface != null && _hostInterface.p2pProfile != null)
                {
                    
                    // The SSID is shown only in GO or Client role and only once the state is past
                    // initialisation and plain P2P enabled; otherwise the name is empty.
                    if (_hostInterface.p2pMode == DCMode.DC_P2P_GO || _hostInterface.p2pMode == DCMode.DC_P2P_Client)
                    {
                        if (State !=  DCStates.Initializing && State != DCStates.NotInited && State != DCStates.P2PDisabled && State !=  DCStates.P2PEnabled)
                        {
                            network = _hostInterface.p2pProfile.ssid;
                        }
                    }
                }
                return network;
                
            }

        }

        public string StrNetworkPSK
        {
            get
            {
                // The passphrase is returned whenever a profile exists, regardless of state or
                // role.
                if (_hostInterface != null && _hostInterface.p2pProfile != null)
                    return _hostInterface.p2pProfile.wpapsk;
                else
                    return "";
            }
        }

        public string DCP2PMacAddress {
            get {
                    // Empty when there is no host interface.
                    if (_hostInterface != null)
                        return _hostInterface.GetVirtualMacAddress();
                    else
                        return String.Empty;    
            }           
        }

    }
}
