/*
 * Reconnects to one previously paired display, chosen by MAC, by feeding triggers into the
 * inherited state machine. Triggers come from three places: IssueReconnectionRequest, adapter
 * events passed to AdapterEventHandler, and the user's PIN through SetDevicePin. Each state change
 * runs OnMyStateChanged, which performs that state's work: searching or discovering, inviting,
 * starting a group, prompting for a PIN, or finishing. The peer lookup stores the matched device
 * in m_currPendingDevice, and the Inviting step uses it. Progress goes out through the main
 * manager's status events, and the outcome goes out once through OnFinish.
 */
using System;

using Pritebex.P2PUIMain.ObjLib;
using Pritebex.DCWlan;
using Pritebex.Trace;
using Pritebex.DirectClient;
using System.Windows;
using System.Windows.Controls;
using System.Threading;
using System.Windows.Threading;

namespace Pritebex.P2PUIMain.CustomWizard
{
    /// <summary>
    /// Drives one reconnection to a single previously paired display, identified by MAC. Only one
    /// request runs at a time; a new one is accepted only from NotInited.
    /// </summary>
    class ReconnectionRequestManager : ReconnectionRequestStateMachine
    {
        /// <summary>
        /// MAC of the display being reconnected, matched against peer addresses with
        /// IfMacAddressMatch. Each accepted request overwrites it, and finishing does not clear it.
        /// </summary>
        private string m_requestDeviceMac = "";
        private DCMainObj m_p2pConnecitonCore;
        private ConnectionReqManager m_mainManager;
        /// <summary>
        /// The peer whose address matched the requested MAC in the last lookup. It is cleared only
        /// when Connected is reached, so after a failure or cancel it keeps the old match until the
        /// next lookup overwrites it.
        /// </summary>
        private DCP2PDevice m_currPendingDevice = null;
        
        public event FinisheventHandler OnFinish;

        /// <summary>
        /// Only OnMyStateChanged is subscribed here. Adapter events reach this class only if the
        /// owner hands them to AdapterEventHandler.
        /// </summary>
        public ReconnectionRequestManager(DCMainObj dcCore, ConnectionReqManager mainManager)
        {
            this.m_p2pConnecitonCore = dcCore;
            this.m_mainManager = mainManager;
            this.OnStateChanged += OnMyStateChanged;
        }

        /// <summary>
        /// Returns false only when a request is already running. It returns true even when the
        /// display has not been found yet, because discovery then carries on. The lookup returns
        /// false both when the display is absent and when it is present but not reconnectable, and
        /// StartDiscover follows in both cases.
        /// </summary>
        public bool IssueReconnectionRequest(string mac)
        {
            if (this.State != ReconnectionRequestStates.NotInited)
            {
                AthTrace.Error("Issued a reconection request when the request manager is still in process");
                return false;
            }
            AthTrace.Debug("Issue new coneciton request.");
            m_requestDeviceMac = mac;
            if (!DiscoveringTheDiviceAndStartConnection())
            {
                AthTrace.Debug("Start discovery to recover");
                m_mainManager.FireConnectionReqStatusChangeEvent(ConnectionReqStatus.Connecting);
                this.UpdateState(ReconnectionRequestTriggers.StartDiscover);
            }


            return true;
        }

        /// <summary>
        /// Resets to NotInited before notifying, so a listener may issue a new request from inside
        /// OnFinish.
        /// </summary>
        protected void FireFinishEvent(ConnectionReqStatus status)
        {
            base.Reset();
            if (OnFinish != null)
            {
                OnFinish(this, status);
            }
        }

        /// <summary>
        /// Chooses the connect call by the peer's role. If the peer already owns a group, it joins
        /// with QuickConnect and an empty PIN. Otherwise it reconnects only if the core reports the
        /// peer as reconnectable. Any other case returns false, which the Inviting step turns into
        /// Failed.
        /// </summary>
        bool ReconnectDisplayDevice(DCP2PDevice dev)
        {
            string generatedPin;
            if (dev.isNetworkHost)
            {
                AthTrace.Debug("Network host");
                return this.m_p2pConnecitonCore.P2PConnectPeer(dev, true, SimpleConnectWizard.ConnectionTypes.QuickConnect, "", out generatedPin, null);
            }
            else
            {
                bool reconnectable = m_p2pConnecitonCore.IsPeerReconnectable(dev);
                if (reconnectable)
                {
                    AthTrace.Debug("Call reconnect peer");
                    return m_p2pConnecitonCore.ReConnectPeer(dev, null);
                }
            }


            return false;
        }

        /// <summary>
        /// Scans the core's current peer list for the requested MAC. A reconnectable match fires
        /// StartInvite and returns true. A match that is not reconnectable but can display a PIN
        /// and is not a group owner fires RecoverConnect instead. Any exception is logged and
        /// swallowed, and the method returns false, so callers treat it as not found.
        /// </summary>
        bool DiscoveringTheDiviceAndStartConnection()
        {
            try
            {
                AthTrace.Debug("Check Discovery list for this device:" + m_requestDeviceMac);
                foreach (DCP2PDevice d in m_p2pConnecitonCore.peers)
                {
                    if (ConnectionReqManager.IfMacAddressMatch(d.Address, m_requestDeviceMac))
                    {
                        AthTrace.Debug("Check Discovery list for this device found:" + m_requestDeviceMac);
                        m_currPendingDevice = d;
                        if (m_p2pConnecitonCore.IsPeerReconnectable(m_currPendingDevice))
                        {
                            AthTrace.Debug("### reconect device discovered:" + d.Address.ToString());
                            this.UpdateState(ReconnectionRequestTriggers.StartInvite);
                            return true;
                        }
                        else
                        {
                            if (m_currPendingDevice.configMethodSupportDisplayPin && !m_currPendingDevice.isNetworkHost)
                            {
                                AthTrace.Debug("### reconect device discovered, but not reconnectable:" + d.Address.ToString());
                                // If this side is already acting as group owner, that group is
                                // torn down first, because the Recovering step starts a new one.
                                if (m_p2pConnecitonCore.P2PMode == DCMode.DC_P2P_GO)
                                {
                                    AthTrace.Debug("### reconect device discovered, stop GO first");
                                    m_p2pConnecitonCore.P2PDisconnect();
                                }
                                this.UpdateState(ReconnectionRequestTriggers.RecoverConnect);
                            }
                        }

                        // Discovery is stopped once the display is seen, even when it could not be
                        // invited.
                        m_p2pConnecitonCore.StopDiscovery();
                    }
                }
                // No reconnectable match was found, so the peers seen so far are traced to help
                // diagnose why.
                AthTrace.Debug("Check Discovery list for this device, but not found:" + m_requestDeviceMac);
                foreach (DCP2PDevice d in m_p2pConnecitonCore.peers)
                {
                    AthTrace.Debug("Discovered device:" + d.Address.ToString());
                }
            }
            catch (System.Exception e)
            {
                AthTrace.Debug("Exception in DiscoveringTheDiviceAndStartConnection:" + e.Message);
            }
            return false;
        }

        /// <summary>
        /// Maps adapter events to triggers for the current request.
        /// </summary>
        public void AdapterEventHandler(Object sender, DCEventArgs e)
        {

            AthTrace.Debug("AdapterEventHandler for reconnect:" + e.type.ToString());
            DCP2PConnectionRequest req = null;
            DCP2PDevice dev = null;
            switch (e.type)
            {
                case DCEventType.DC_Event_Auto_Connection_Fail:
                case DCEventType.DC_Event_DisconnectedFromNetwork:
                case DCEventType.DC_Event_WPS_Error:
                    // Failure events end the request only while it is Connecting. A drop during
                    // discovery or while waiting for a PIN is ignored.
                    if (this.State == ReconnectionRequestStates.Connecting)
                    {
                        this.UpdateState(ReconnectionRequestTriggers.Failed);
                    }
                    break;

                // A started group, as owner or as client, counts as connected whatever the current
                // state is.
                case DCEventType.DC_Event_P2P_GROUP_STARTED_GO:
                case DCEventType.DC_Event_P2P_GROUP_STARTED_Client:
                    this.UpdateState(ReconnectionRequestTriggers.Connected);
                    break;
                case DCEventType.DC_Event_P2P_Connection_Request:
                case DCEventType.DC_Event_P2P_INVITATION_RECEIVED:
                    // A request or invitation counts only when it comes from the requested MAC and
                    // the device is a direct display. It then moves the request to PIN entry.
                    req = e.eventObj as DCP2PConnectionRequest;
                    dev = this.m_p2pConnecitonCore.GetP2PDevice(req.deviceAddr);
                    if (ConnectionReqManager.IsDirectDisplayDevice(dev) &&
                        ConnectionReqManager.IfMacAddressMatch(dev.Address, m_requestDeviceMac))
                    {
                        this.UpdateState(ReconnectionRequestTriggers.RequestPin);
                    }
                    break;
                case DCEventType.DC_Event_P2P_Device_Discovered:
                    {
                        // Each newly discovered peer causes a fresh lookup, but only while
                        // discovering.
                        if (this.State == ReconnectionRequestStates.Discovering)
                        {
                            DiscoveringTheDiviceAndStartConnection();
                        }
                    }
                    break;
                case DCEventType.DC_Event_P2P_Connection_FAILURE:
                    this.UpdateState(ReconnectionRequestTriggers.StartConnect);
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// Runs the work for the state just entered. UpdateState calls made from inside this
        /// handler chain further state changes.
        /// </summary>
        private void OnMyStateChanged(ReconnectionRequestStates currState, ReconnectionRequestStates lastState, ReconnectionRequestTriggers trigger)
        {
            switch (currState)
            {
                    case ReconnectionRequestStates.Discovering:
                    {
                        // Discovery is started with DISCOVER_TIMER only if the peer is not already
                        // in the list.
                        if (!DiscoveringTheDiviceAndStartConnection())
                        {
                            m_p2pConnecitonCore.StartDiscovery(TimerDef.DISCOVER_TIMER, null);
                        }
                        else
                        {
                            UpdateState(ReconnectionRequestTriggers.StartInvite);
                        }
                    }
                    break;
                // Discovery is stopped before inviting, and the UI is told the request is
                // connecting. If the connect call fails at once, the request moves to Failed.
                case ReconnectionRequestStates.Inviting:
                    AthTrace.Debug("Inviting: stop discovery");
                    m_p2pConnecitonCore.StopDiscovery();
                    AthTrace.Debug("Inviting: change to connecting");
                    m_mainManager.FireConnectionReqStatusChangeEvent(ConnectionReqStatus.Connecting);
                    AthTrace.Debug("show connecting");
                    if (!ReconnectDisplayDevice(m_currPendingDevice))
	                {
                        UpdateState(ReconnectionRequestTriggers.Failed);
	                }
                    break;
                // A new group-owner group is started for a display that needs a PIN. A later
                // group-started event is what moves the request to Connected.
                case ReconnectionRequestStates.Recovering:
                    AthTrace.Debug("### reconnect device start GO");
                    m_p2pConnecitonCore.StartNewGOGroup(true);
                    AthTrace.Debug("### reconnect device start GO returned");
                    break;
                case ReconnectionRequestStates.WaitForPin:
                    {
                        AthTrace.Debug("### reconnect device pin request sent");
                        // The UI is asked for a PIN, which comes back through SetDevicePin.
                        m_mainManager.FireConnectionReqStatusChangeEvent(ConnectionReqStatus.PinEntry);
                        break;
                    }
                case ReconnectionRequestStates.Connected:
                    m_currPendingDevice = null;
                        AthTrace.Debug("### reconnect device connected");
                        this.FireFinishEvent(ConnectionReqStatus.Connected);
                    break;
                // The state the timeout came from decides the reported status: DiscoverFail after
                // Discovering, and Timeout after any of the four connection states. From any other
                // state, nothing is fired and Reset is not called here.
                case ReconnectionRequestStates.Timeout:
                    {
                        switch (lastState)
                        {
                            case ReconnectionRequestStates.Discovering:
                                this.FireFinishEvent(ConnectionReqStatus.DiscoverFail);
                                break;
                            case ReconnectionRequestStates.Inviting:
                            case ReconnectionRequestStates.Connecting:
                            case ReconnectionRequestStates.WaitForPin:
                            case ReconnectionRequestStates.Recovering:
                                this.FireFinishEvent(ConnectionReqStatus.Timeout);
                                break;
                        }
                    }
                    break;
                case ReconnectionRequestStates.Failed:
                    // The link is dropped before finish is fired, so a request that a listener
                    // issues from OnFinish is not torn down; a failure is reported as Timeout.
                    m_p2pConnecitonCore.P2PDisconnect();
                    this.FireFinishEvent(ConnectionReqStatus.Timeout);
                    break;
            }

        }

        /// <summary>
        /// Acts only in WaitForPin. StartConnect is applied before connecting with the display's
        /// PIN (UseTheirPin). A null device still applies the trigger and then returns false. In
        /// any other state, nothing changes and it returns false.
        /// </summary>
        public bool SetDevicePin(DCP2PDevice devInf, string pin)
        {
            if (this.State == ReconnectionRequestStates.WaitForPin)
            {
                this.UpdateState(ReconnectionRequestTriggers.StartConnect);
                AthTrace.Debug("Re-ConnectionRequestState:" + this.State.ToString());
                if (devInf != null)
                {
                    string generatedPin;
                    return m_p2pConnecitonCore.P2PConnectPeer(devInf, SimpleConnectWizard.ConnectionTypes.UseTheirPin, pin, out generatedPin, null);
                }
            }
            return false;

        }

        /// <summary>
        /// From any state but NotInited, it reports Canceled and resets. It does not itself stop
        /// discovery or disconnect.
        /// </summary>
        public void CancelConnectionRequest()
        {
            switch (this.State)
            {
                case ReconnectionRequestStates.NotInited:
                    break;
                default:
                    this.FireFinishEvent(ConnectionReqStatus.Canceled);
                    break;
            }
        }

    }
}
