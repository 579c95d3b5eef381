/*
 * Starts, joins, accepts and tears down Wi-Fi Direct connections for the wizard and tray, choosing
 * each action from the host interface's current role. In Device role it sends a P2P connect or
 * join request; as group owner it opens a WPS session on its own group; in Client role it first
 * drops the current link. Result handlers from callers are added to _WizardConnectionEventHandler
 * and called later from StartP2PConnect and from OnMyStateChanged. Work that must wait for a group
 * to come up is parked in the pending fields and run by OnMyStateChanged on the P2PNetworkUp or
 * P2PInviteResultSuccess trigger. Most methods do nothing while _p2pInf or _hostInterface is null.
 */
using System;
using System.Net.NetworkInformation;
using System.Windows;
using Pritebex.Trace;
using Pritebex.DCWlan;
using Pritebex.P2PUIMain.UILib;
using Pritebex.P2PUIMain.Utils;
using Microsoft.Win32;


namespace Pritebex.P2PUIMain.ObjLib
{
    public partial class DCMainObj
    {
        /// <summary>
        /// Connection handlers receive an event kind and a message; the message is empty except for
        /// some ConnectionFailed reports.
        /// </summary>
        public delegate void P2PConnecitonEventHandler(DCMainObj.WizardConnectionEvents eventArgs, string msg);

        /// <summary>
        /// event handler for P2P connection
        /// </summary>
        private event P2PConnecitonEventHandler _WizardConnectionEventHandler;

        /// <summary>
        /// Set by InvitePeer to the address of the peer most recently invited.
        /// </summary>
        public PhysicalAddress InvitedPeer;

        /// <summary>
        /// Method parked by WPSConnect when a group has to be started first; it is replayed
        /// together with wpsPin on P2PNetworkUp while pendingWpsCall is set.
        /// </summary>
        private SimpleConnectWizard.ConnectionTypes WPSMethod;

        /// <summary>
        /// True while a WPS request waits for the new group; OnMyStateChanged clears it after
        /// replaying the request.
        /// </summary>
        private bool pendingWpsCall;

        /// <summary>
        /// Set when a link was torn down just before connecting, so the following test takes the
        /// connect branch whatever p2pMode reports after the disconnect.
        /// OnUserAcceptedConnectionReq also sets it, so the next P2PConnectPeer call connects
        /// directly.
        /// </summary>
        private bool pendingP2PCall;

        /// <summary>
        /// Set by AddLegacyDevice when it had to start a group; on P2PNetworkUp the state handler
        /// raises AddLegacyDevice and clears it.
        /// </summary>
        private bool pendingManualNetwork;

        /// <summary>
        /// Set together with persistedGroup by ReConnectPeer. OnMyStateChanged starts that group by
        /// its SSID when an invitation succeeds out of the P2PReinvoke state, then clears this
        /// flag.
        /// </summary>
        private bool pendingPersistedGroup;

        private string wpsPin = "";

        private P2PProfile persistedGroup = default(P2PProfile);

        /// <summary>
        /// Description from the last DC_Event_P2P_Connection_FAILURE event, passed to the wizard with
        /// ConnectionFailed; it is reset to empty only on the timeout triggers.
        /// </summary>
        private string connectionFailedDesc = "";

        public void DetachWizardConnecitoneventHandler(P2PConnecitonEventHandler hdl)
        {
            Pritebex.Trace.AthTrace.Information("Detaching the wizard connection event notification handler");
            // Removes just this handler; any others stay subscribed.
            _WizardConnectionEventHandler -= hdl;
        }

        public bool IsPeerReconnectable(DCP2PDevice device)
        {
            // A peer counts as reconnectable when _p2pInf.IsReconnectable returns a non-null
            // value; with no P2P interface the answer is false.
            if (_p2pInf != null)
                return _p2pInf.IsReconnectable(device) != null;
            else
                return false;
        }

        public bool ReConnectPeer(DCP2PDevice device, P2PConnecitonEventHandler hdl)
        {
            if (_p2pInf != null)
            {
                // The stored group comes from _p2pInf.Reconnect; an empty SSID means there is
                // none. In that case the handler is told ConnectionFailed at once and is not
                // subscribed.
                P2PProfile p2pgroup = _p2pInf.Reconnect(device);
                if (String.IsNullOrEmpty(p2pgroup.ssid))
                {
                    if (hdl != null)
                        hdl(WizardConnectionEvents.ConnectionFailed, "");
                    return false;
                }
                // The group is only parked here; it is started once the invitation raised by the
                // P2PInvite trigger succeeds.
                pendingPersistedGroup = true;
                persistedGroup = p2pgroup;

                if (hdl != null)
                {
                    _WizardConnectionEventHandler += hdl;
                }

                UpdateState(DCStateTrigger.P2PInvite);

                return true;
            }
            return false;
        }

        public bool AcceptReConnect(DCP2PDevice device, P2PConnecitonEventHandler hdl)
        {
            if (_p2pInf != null)
            {
                P2PProfile p2pgroup = _p2pInf.AcceptReconnect(device);

                bool reconnectable = IsPeerReconnectable(device);


                // A group with an SSID and goMode set means this side hosts it, so the state moves
                // to waiting for the device as in a legacy add. An SSID without goMode moves to
                // connecting. With no SSID the method returns false without notifying or
                // subscribing hdl.
                if (String.IsNullOrEmpty(p2pgroup.ssid)==false && p2pgroup.goMode == true)
                {
                    UpdateState(DCStateTrigger.AddLegacyDevice);
                }
                else if (String.IsNullOrEmpty(p2pgroup.ssid)==false)
                {
                    UpdateState(DCStateTrigger.P2PStartConnect);
                }
                else
                {
                    return false;
                }

                if (hdl != null)
                {
                    _WizardConnectionEventHandler += hdl;
                }
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// connect to the specified p2p device.
        /// </summary>
        /// <param name="device">the device.</param>
        /// <param name="pin">the pin code shown in the device.</param>
        /// <param name="hdl">the handler to handle the result.</param>
        public bool P2PConnectPeerUseMyPin(DCP2PDevice device, SimpleConnectWizard.ConnectionTypes method, string pin, out string rpin, P2PConnecitonEventHandler hdl)
        {
            rpin = "";
            // The handler is subscribed before the _p2pInf check, so with no P2P interface it
            // stays subscribed and the method still returns true.
            if (hdl != null)
            {
                _WizardConnectionEventHandler += hdl;
            }            
            if (_p2pInf != null)
            {
                // A running client link is dropped first. pendingP2PCall then forces the connect
                // branch below even if p2pMode does not yet read Device.
                if (_hostInterface.p2pMode == DCMode.DC_P2P_Client)
                {
                    P2PDisconnect();                    
                    pendingP2PCall = true;
                }

                // Discovery is stopped before any connect attempt; this also cancels the discovery
                // timer and sends DiscoveryStopped to an attached wizard.
                StopDiscovery();
                if (_hostInterface.p2pMode == DCMode.DC_P2P_InActive || pendingP2PCall == true)
                {
                    pendingP2PCall = false;
                    Pritebex.Trace.AthTrace.Information("Initiating P2P connection with device = " + device.p2pDeviceAddress);
                    if (StartP2PConnect(device, method, pin, out rpin) == false)
                        return false;
                }
                else if (_hostInterface.p2pMode == DCMode.DC_P2P_GO)
                {
                    // As group owner no connect request is sent; instead a WPS session is opened
                    // on our own group for the peer to join. Only UseMyPin returns a PIN, which
                    // the host interface generates.
                    if (method == SimpleConnectWizard.ConnectionTypes.QuickConnect)
                    {
                        Pritebex.Trace.AthTrace.Information("Entering WPS PSB mehthod, for device to connect, device = " + device.p2pDeviceAddress);
                        _hostInterface.StartWPSPushButtonMode();
                    }
                    else if (method == SimpleConnectWizard.ConnectionTypes.UseMyPin)
                    {
                        Pritebex.Trace.AthTrace.Information("Entering WPS my pin method, for device to connect, device = " + device.p2pDeviceAddress);
                        rpin = _hostInterface.StartWPSPinModeGeneratePin();
                    }
                    else if (method == SimpleConnectWizard.ConnectionTypes.UseTheirPin)
                    {
                        Pritebex.Trace.AthTrace.Information("Entering WPS their pin method, for device to connect, device = " + device.p2pDeviceAddress);
                        _hostInterface.StartWPSPinMode(pin);
                    }
                }
            }
            // True means a request was issued, or no branch applied; only a failing
            // StartP2PConnect gives false.
            return true;
        }

        public bool P2PConnectPeer(DCP2PDevice device, SimpleConnectWizard.ConnectionTypes method, string pin, out string rpin, P2PConnecitonEventHandler hdl)
        {
            // A plain connect, without a join request.
            return P2PConnectPeer(device, false, method, pin, out rpin, hdl);
        }

        /// <summary>
        /// connect a peer
        /// </summary>
        /// <param name="device">the device</param>
        /// <param name="method">connection methods.</param>
        /// <param name="pin">pin code</param>
        /// <param name="hdl"></param>
        public bool P2PConnectPeer(DCP2PDevice device, bool joinReq, SimpleConnectWizard.ConnectionTypes method, string pin, out string rpin, P2PConnecitonEventHandler hdl)
        {
            rpin = "";
            if (device == null)//if null, it is a legacy device to connect
            {
                // WPSConnect reports its own failures through hdl, so this path always returns
                // true.
                WPSConnect(method, pin, hdl);

                return true;
            }
            if (hdl != null)
            {
                _WizardConnectionEventHandler += hdl;
            }
            
            if (_p2pInf != null)
            {
                if (_hostInterface.p2pMode == DCMode.DC_P2P_Client)
                {
                    P2PDisconnect();                  
                    pendingP2PCall = true;
                    
                }


                StopDiscovery();
                if (_hostInterface.p2pMode == DCMode.DC_P2P_InActive || pendingP2PCall == true)
                {
                    pendingP2PCall = false;
                    // A join request enters the peer's existing group instead of negotiating a new
                    // one. The P2PJoin trigger fires for any method value, but rpin is filled only
                    // for UseMyPin.
                    if (joinReq == true)
                    {
                        if (method == SimpleConnectWizard.ConnectionTypes.QuickConnect)
                        {
                            Pritebex.Trace.AthTrace.Information("Joining peer device = " + device.p2pDeviceAddress + "using push button");
                            _p2pInf.JoinPeerGroup(device);
                        }
                        else if (method == SimpleConnectWizard.ConnectionTypes.UseMyPin)
                        {
                            Pritebex.Trace.AthTrace.Information("Joining peer device = " + device.p2pDeviceAddress + "using PIN");
                            rpin = _p2pInf.JoinPeerGroupUsingRandomPin(device);
                        }
                        else if (method == SimpleConnectWizard.ConnectionTypes.UseTheirPin)
                        {
                            Pritebex.Trace.AthTrace.Information("Joining peer device = " + device.p2pDeviceAddress + "using PIN");
                            _p2pInf.JoinPeerGroup(device, pin);
                        }
                        UpdateState(DCStateTrigger.P2PJoin);

                    }
                    else
                    {
                        Pritebex.Trace.AthTrace.Information("Initiating P2P connection with device = " + device.p2pDeviceAddress);
                        if (StartP2PConnect(device, method, pin, out rpin) == false)
                            return false;
                    }
                
                }
                else if (_hostInterface.p2pMode == DCMode.DC_P2P_GO && this.State==DCStates.P2PWaitingDeviceConnect)
                {
                    // Group owner already waiting for a device: WPS is opened on our own group, as
                    // in P2PConnectPeerUseMyPin.
                    if (method == SimpleConnectWizard.ConnectionTypes.QuickConnect)
                    {
                        Pritebex.Trace.AthTrace.Information("Entering WPS PSB mehthod, for device to connect, device = " + device.p2pDeviceAddress);
                        _hostInterface.StartWPSPushButtonMode();
                    }
                    else if (method == SimpleConnectWizard.ConnectionTypes.UseMyPin)
                    {
                        Pritebex.Trace.AthTrace.Information("Entering WPS my pin method, for device to connect, device = " + device.p2pDeviceAddress);
                        rpin = _hostInterface.StartWPSPinModeGeneratePin();
                    }
                    else if (method == SimpleConnectWizard.ConnectionTypes.UseTheirPin)
                    {
                        Pritebex.Trace.AthTrace.Information("Entering WPS their pin method, for device to connect, device = " + device.p2pDeviceAddress);
                        _hostInterface.StartWPSPinMode(pin);
                    }
                }

                else if (_hostInterface.p2pMode == DCMode.DC_P2P_GO && this.State != DCStates.P2PWaitingDeviceConnect)
                {
                    //this is to handle the case where user clicked add device once, and then waited for connection timeout (ideally 60 secs) , so we moved back to P2P enabled state , and then as soon 
                    //as you foudn a device in the joining group list, you clicked add device , that added device was not in the discovery peers list, at that tiem we endup here
                    //so useful developer tip, add devices after a push button joining succeeds
                    
                    Pritebex.Trace.AthTrace.Information("Disconnecting and Initiating new P2P connection with device = " + device.p2pDeviceAddress);
                    // StartP2PConnect is called directly after the disconnect, so pendingP2PCall
                    // is not needed on this path.
                    P2PDisconnect();                    
                    if (StartP2PConnect(device, method, pin, out rpin) == false)
                        return false;
                }
            }            
            // Modes other than Device, Client and GO reach here without any request and still
            // return true.
            return true;
        }

        /// <summary>
        /// save the last connected persisted p2p network to be autostarted later.
        /// </summary>
        public void SavePersistedNetwork()
        {
            // Only sets the persisted flag; StartAutoGO sets the same flag after starting a group.
            if (_hostInterface!=null)
                _hostInterface.persisted = true;
        }

        public bool RemoveReconnectable(DCRawDevice dev)
        {
            if (_p2pInf != null)
                return _p2pInf.RemoveReconnectable(dev);
            return false;
        }


        /// <summary>
        /// The peer asked by SendDisplayPinProvRequest until its answer (or failure) arrives.
        /// </summary>
        private PhysicalAddress pinProvRequestPeer;

        public void SendDisplayPinProvRequest(DCP2PDevice device)
        {
            // Sends a provision discovery request asking the peer to show its PIN, which is entered
            // here (keypad). Its outcome arrives later as adapter events, not as a return value.
            pinProvRequestPeer = device.Address;
            _p2pInf.SendP2PDiscProvRequest(device.Address, Pritebex.DCWlan.WPSMethod.WPS_PIN_KEYPAD);
        }

        /// <summary>
        /// invite a device to join our P2P group. the this device must already joined our group.
        /// </summary>
        /// <param name="device"></param>
        public void InvitePeer(DCP2PDevice device, P2PConnecitonEventHandler hdl)
        {
            Pritebex.Trace.AthTrace.Information("Inviting peer device =" + device.p2pDeviceAddress);

            if (hdl != null)
            {
                _WizardConnectionEventHandler += hdl;
            }
            
            // The invite is sent before InvitedPeer is recorded and the state changes. The outcome
            // arrives later, either as an accepted DC_Event_P2P_INVITATION_RESULT, which raises
            // P2PInviteResultSuccess, or as the P2PInviteTimeout trigger, which reports
            // InvitationTimedOut.
            _p2pInf.InvitePeer(device);
            InvitedPeer = device.Address;
            UpdateState(DCStateTrigger.P2PInvite);
        }

        /// <summary>
        /// this is for connecting legacy devices via push button
        /// </summary>
        public void WPSConnect(SimpleConnectWizard.ConnectionTypes method, string pin, P2PConnecitonEventHandler hdl)
        {
            //this is used for add device from legacy device.
            if (_hostInterface != null)
            {
                // Already group owner: the state moves to waiting for the legacy device and WPS
                // opens right away.
                if (_hostInterface.p2pMode == DCMode.DC_P2P_GO)
                {
                    UpdateState(DCStateTrigger.AddLegacyDevice);
                    StartWPSConnect(method, pin);
                }
                else if (_hostInterface.p2pMode == DCMode.DC_P2P_InActive)
                {
                    //If user has started a GO from GUI, p2p mode is device.If a wps call happens here, we have to first switch mode to GO, 
                    //if not when we try to invite, we get a failure because P2P_INVITE failed to switch to join mode when we get event after calling invite
                    
                    _p2pInf.StartNewGroup(false);                    
                    // The WPS request is parked until the new group reports P2PNetworkUp.
                    // OnMyStateChanged then calls WPSConnect again with these values and a null
                    // handler, which takes the GO branch once the host interface reports GO.
                    wpsPin = pin;
                    WPSMethod = method;
                    pendingWpsCall = true;
                }
                else if (_hostInterface.p2pMode == DCMode.DC_P2P_Client)
                {                    
                    //this is the beginning of problem,  if user clicked add legacy device when connected to a P2P network just refresh the network.
                    //before doing that we would disconnect from the existing network, 

                    P2PDisconnect();
                    _p2pInf.StartNewGroup(false);
                    wpsPin = pin;
                    WPSMethod = method;

                    pendingWpsCall = true;
                }
                else
                {
                    // Any other mode fails immediately, and the handler is not subscribed.
                    if (hdl != null)
                        hdl(WizardConnectionEvents.ConnectionFailed, "");
                    return;
                }

                // Reached only after one of the three mode branches, so a failed call never leaves
                // hdl subscribed.
                if (hdl != null)
                {
                    _WizardConnectionEventHandler += hdl;
                }
            }

        }

        private void StartWPSConnect(SimpleConnectWizard.ConnectionTypes method, string pin)
        {
            // Only QuickConnect and UseTheirPin open a session here; UseMyPin or any other value
            // starts nothing.
            if (method == SimpleConnectWizard.ConnectionTypes.QuickConnect)
            {
                Pritebex.Trace.AthTrace.Information("Starting WPS push button method");
                _hostInterface.StartWPSPushButtonMode();
            }
            else if (method == SimpleConnectWizard.ConnectionTypes.UseTheirPin)
            {
                Pritebex.Trace.AthTrace.Information("Starting WPS PIN method");
                _hostInterface.StartWPSPinMode(pin);
            }
        }

        private bool StartP2PConnect(DCP2PDevice device, SimpleConnectWizard.ConnectionTypes method, string pin, out string rpin)
        {
            rpin = "";
            Pritebex.Trace.AthTrace.Information(String.Format("StartP2PConnect, device {0}, method {1}, pin {2}", device.Description,
                method, pin));

            // Only DCException is caught; any other exception reaches the caller. The state moves
            // to P2PStartConnect only after the request call has returned.
            try
            {
                if (method == SimpleConnectWizard.ConnectionTypes.QuickConnect)
                {
                    _p2pInf.ConnectPeer(device);
                }
                else if (method == SimpleConnectWizard.ConnectionTypes.UseTheirPin)
                {
                    _p2pInf.ConnectPeerUsingPeerPin(device, pin);
                }
                else if (method == SimpleConnectWizard.ConnectionTypes.UseMyPin)
                {
                    rpin = _p2pInf.ConnectPeerUsingRandomPin(device);
                }
                UpdateState(DCStateTrigger.P2PStartConnect);
            }
            catch (DCException e)
            {
                Pritebex.Trace.AthTrace.Error(Pritebex.Trace.LogCategory.AutoRecover,
                    String.Format("Call to ConnectPeer failed Desc = {0}", e.Message.ToString()));
                // The user sees strFailedToSendConnReq whenever the exception has a message,
                // otherwise strErrorUnk; the raw message goes only to the trace log.
                string desc = Pritebex.P2PUIMain.UILib.StrRes.strErrorUnk;
                if (e.Message != null)
                    desc = Pritebex.P2PUIMain.UILib.StrRes.strFailedToSendConnReq;

                if (_WizardConnectionEventHandler != null)
                {
                    _WizardConnectionEventHandler(WizardConnectionEvents.ConnectionFailed, desc);
                }

                return false;
            }
            return true;
        }
        /// <summary>
        /// disconnect from the current peer P2P network
        /// </summary>
        public bool P2PDisconnect()
        {
            Pritebex.Trace.AthTrace.Information("Disconnecting from the existing netwok");
            
            // ret becomes true only when DisconnectNetwork returns without a DCException; a null
            // host interface gives false.
            bool ret = false;

            if (_hostInterface != null)
            {
                try
                {
                    // A DCException thrown by this notification also skips DisconnectNetwork and
                    // the state change below.
                    if (DCTrayWindow.Instance.PluginSink != null)
                    {
                        //generate disconnecting notification to wpa-ui client GUI, there with call close point window
                        DCTrayWindow.Instance.PluginSink.OnDisconnecting(null);
                    }                                       
                    _hostInterface.DisconnectNetwork();
                    // P2PNwDisconnected is raised only after a successful disconnect;
                    // OnMyStateChanged may then close the wizard.
                    UpdateState(DCStateTrigger.P2PNwDisconnected);                    
                    
                    ret = true;
                }
                catch (DCException e)
                {
                    Pritebex.Trace.AthTrace.Error(Pritebex.Trace.LogCategory.AutoRecover, Pritebex.Trace.AthErr.UIExcDisconnect, "Failed to call Disconnect ", e);

                    ret = false;
                }
            }
            return ret;
        }

        public void StartAutoGO()
        {
            if (_p2pInf != null)
            {
                int oper_freq= Tools.GetConfiguredOperationFreq();
                // A negative configured frequency is clamped to 0 before it is passed on.
                if (oper_freq < 0)
                {
                    oper_freq = 0;
                }
                // A stored persisted group is tried first. Only when that returns false is a new
                // group requested with true as its flag. In either case the host interface is then
                // marked persisted.
                bool ret = _p2pInf.StartPersistedGroup("",oper_freq);

                if (ret == false)//start the group
                {
                    Pritebex.Trace.AthTrace.Information("No existing auto group. Try create a new one.");
                    _p2pInf.StartNewGroup(true);
                }
                if (_hostInterface != null)
                    _hostInterface.persisted = true;
            }
        }

        public DCMode P2PMode
        {
            get
            {
                // Reports DC_P2P_InActive when no host interface exists; CurrentOperatingMode and
                // DcMode report DC_Disabled and DC_Host in that case.
                if (_hostInterface != null)
                    return _hostInterface.p2pMode;
                return DCMode.DC_P2P_InActive;
            }
        }

        public void AddLegacyDevice(P2PConnecitonEventHandler hdl)
        {
            // hdl is invoked without a null check, so callers must pass one. When _hostInterface
            // is null nothing happens, not even a callback.
            if (_hostInterface != null)
            {
                if (_hostInterface.p2pMode == DCMode.DC_P2P_GO)
                {
                    Pritebex.Trace.AthTrace.Information("User attempted to add device manually, we are already GO, so showing existing connection credentials");
                    // The handler gets NetworkUp before it is subscribed and before the state
                    // change, so it sees the current group at once. Only later events reach it
                    // through _WizardConnectionEventHandler.
                    hdl(WizardConnectionEvents.NetworkUp, "");
                    UpdateState(DCStateTrigger.AddLegacyDevice);
                    _WizardConnectionEventHandler += hdl;
                }
                else if (_hostInterface.p2pMode == DCMode.DC_P2P_Client)
                {
                    //this is the beginning of problem,  if user clicked add legacy device when connected to a P2P network just refresh the network.
                    //before doing that we would disconnect from the existing network, 
                    Pritebex.Trace.AthTrace.Information("User attempted to add device manually, but in client mode, so disconnecting from current network and starting new network.");
                    // As client the link is dropped and an auto group started. The wait for the
                    // manual device begins only when P2PNetworkUp arrives and OnMyStateChanged
                    // finds pendingManualNetwork set.
                    P2PDisconnect();
                    StartAutoGO();

                    pendingManualNetwork = true;

                    _WizardConnectionEventHandler += hdl;
                }
                else if (_hostInterface.p2pMode == DCMode.DC_P2P_InActive)
                {
                    Pritebex.Trace.AthTrace.Information("User attempted to add device manually, but no existing network avbl, so starting a new network.");
                    StartAutoGO();
                    pendingManualNetwork = true;
                    _WizardConnectionEventHandler += hdl;
                }
                else
                {
                    // Unknown modes report ConnectionFailed with strErrNotSupport and leave hdl
                    // unsubscribed.
                    hdl(WizardConnectionEvents.ConnectionFailed, Pritebex.P2PUIMain.UILib.StrRes.strErrNotSupport);
                }
            }
        }

        public void StartPendingPersistedGroup(string groupName)
        {
            if (_p2pInf != null)
            {
                // Starts a stored group by name; OnMyStateChanged calls this with
                // persistedGroup.ssid after a reconnect invitation succeeds.
                _p2pInf.StartPersistedGroup(groupName);
            }
        }




        public void OnUserAcceptedConnectionReq()
        {
            Pritebex.Trace.AthTrace.Information("User accepted Connection request");

            if (_hostInterface.p2pMode != DCMode.DC_P2P_InActive)//if we are a GO probably we should re connect using the peer mac we are connected to
            {
                // pendingP2PCall makes the following P2PConnectPeer call go straight to
                // StartP2PConnect, whatever role the host interface then reports.
                P2PDisconnect();
                pendingP2PCall = true;
            }
        }

        public void OnUserAcceptedInvitation()
        {
            Pritebex.Trace.AthTrace.Information("User accepted Invitation request");

            // Acceptance of an invitation or a reconnect only drops the current link in GO or
            // Client role; no pending flag is set.
            if (_hostInterface.p2pMode != DCMode.DC_P2P_InActive)
            {
                P2PDisconnect();
            }


        }

        public void OnUserAcceptedReconnectRequest()
        {
            Pritebex.Trace.AthTrace.Information("User accepted Reconnect request");

            if (_hostInterface.p2pMode != DCMode.DC_P2P_InActive)
            {
                P2PDisconnect();
            }

        }

        public void OnUserAcceptedJoinRequest()
        {
            Pritebex.Trace.AthTrace.Information("User accepted Join request");            
            // Moves the state machine to adding a device; no connection call is made here.
            UpdateState(DCStateTrigger.AddDevice);
        }
    }
}
