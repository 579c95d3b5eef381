/*
 * Runs one Wi-Fi Direct connection request in which this side first becomes group owner and then
 * connects to the peer with a PIN that the user types. IssueNewConnectionRequest starts the
 * machine declared in NewConnReqGODevicePinStateMachine, AdapterEventHandler turns adapter events
 * into triggers, and OnDisplayPinReturned feeds the typed PIN back in. OnMyStateChanged carries
 * out each state's action through DCMainObj and reports progress through ConnectionReqManager.
 * Every terminal state goes through FireFinishEvent, which resets the machine before raising
 * OnFinish. A new request is refused until the machine is back in NotInited.
 */
using System;
using System.Linq;
using Pritebex.P2PUIMain.ObjLib;
using Pritebex.DCWlan;
using Pritebex.Trace;
using Pritebex.DirectClient;

namespace Pritebex.P2PUIMain.CustomWizard
{
    class NewConnReqGODevicePinManager : NewConnReqGODevicePinStateMachine
    {
        #region variables
        private DCMainObj m_p2pConnecitonCore;
        private ConnectionReqManager m_mainManager;
        /// <summary>
        /// Set from the same request as m_currPendingDDDevie: the DirectDevice's Tag cast to
        /// DCP2PDevice, used for the invite, the connect and the neighbor lookup.
        /// </summary>
        private DCP2PDevice m_currPendingDevice;
        private DirectDevice m_currPendingDDDevie;
        /// <summary>
        /// PIN typed by the user for the pending device. It is cleared at the start of each request
        /// and passed to P2PConnectPeer when Connecting is entered.
        /// </summary>
        private string m_pin = "";
        /// <summary>
        /// Raised from FireFinishEvent with the final status, after the machine has already been
        /// reset.
        /// </summary>
        public FinisheventHandler OnFinish;
        #endregion

        #region public function
        public NewConnReqGODevicePinManager(DCMainObj dcCore, ConnectionReqManager mainManager)
        {
            m_p2pConnecitonCore = dcCore;
            m_mainManager = mainManager;
            OnStateChanged += OnMyStateChanged;
        }
        public bool IssueNewConnectionRequest(DirectDevice devInf)
        {
            if (devInf == null || devInf.Tag == null)
            {
                AthTrace.Error("Issued a new conection request with null parameter");
                return false;
            }
            // The Tag's runtime type must implement the DCP2PDevice interface, which is what lets
            // the cast below succeed.
            if (!devInf.Tag.GetType().GetInterfaces().Contains(typeof(DCP2PDevice)))
            {
                AthTrace.Error("Issued a new conection request with wrong type of parameter");
                return false;
            }
            // Checked before Reset, so a request already in progress is refused instead of being
            // wiped.
            if (State != NewConnReqGODevicePinStates.NotInited)
            {
                AthTrace.Error("Issued a new conection request when the request manager is still in process");
                return false;
            }

            Reset();

            m_pin = "";
            m_currPendingDDDevie = devInf;
            m_currPendingDevice = (DCP2PDevice)devInf.Tag;
            // Discovering has no entry action in OnMyStateChanged, so the second trigger moves
            // straight on to WaitForGOReady, whose entry starts the group.
            this.UpdateState(NewConnReqGODevicePinTriggers.StartDiscover);
            this.UpdateState(NewConnReqGODevicePinTriggers.StartGO);
            return true;
        }
        
        protected void FireFinishEvent(ConnectionReqStatus status)
        {
            // Reset runs first, so the OnFinish handler sees a machine that is already reset.
            this.Reset();
            if (OnFinish != null)
            {
                OnFinish(this, status);
            }
        }
        public void AdapterEventHandler(object sender, DCEventArgs e)
        {
            AthTrace.Debug("NewDeviceConnectionRequestManager handler:" + e.type.ToString());            
            // The default label sits among the ignored events, but C# matches cases regardless of
            // their order, so the client-group case below it is still reached.
            switch (e.type)
            {
                case DCEventType.DC_Event_DeviceAuthenticated:
                    // Any device joining counts as success here. The device address is not
                    // compared.
                    this.UpdateState(NewConnReqGODevicePinTriggers.Connected);
                    break;
                // Both a push-button request and a PIN-entry request from the peer lead to
                // WaitForPin, so this flow always asks the user for a PIN.
                case DCEventType.DC_Event_P2P_PROV_DISC_PBC_REQ:
                case DCEventType.DC_Event_P2P_PROV_DISC_ENTER_PIN:
                    this.UpdateState(NewConnReqGODevicePinTriggers.RequestPin);
                    break;
                case DCEventType.DC_Event_P2P_Connection_FAILURE:
                    this.UpdateState(NewConnReqGODevicePinTriggers.Failed);
                    break;
                // Our own group starting is the trigger that moves from WaitForGOReady to Inviting,
                // so the invite is only sent once this side is group owner.
                case DCEventType.DC_Event_P2P_GROUP_STARTED_GO:
                    this.UpdateState(NewConnReqGODevicePinTriggers.StartInvite);
                    break;
                case DCEventType.DC_Event_P2P_INVITATION_RESULT:
                case DCEventType.DCEVENT_TYPE_P2P_GO_NEG_REQUEST_REJECTED:
                case DCEventType.DCEVENT_TYPE_P2P_GO_NEG_REQUEST_TIMEOUT:
                default:
                    //ignore these events
                    break;
                // A client group starting counts as a failure only while Connecting.
                case DCEventType.DC_Event_P2P_GROUP_STARTED_Client:
                    if (State == NewConnReqGODevicePinStates.Connecting)
                    {
                        this.UpdateState(NewConnReqGODevicePinTriggers.Failed);
                        break;
                    }break;
            }
        }

        #endregion

        #region private function
        private void OnMyStateChanged(NewConnReqGODevicePinStates currState, NewConnReqGODevicePinStates lastState, NewConnReqGODevicePinTriggers trigger)
        {
            string generatedPin = "";
            switch (currState)
            {
                case NewConnReqGODevicePinStates.WaitForGOReady:
                    // Discovery is stopped before this side starts its own group. The invite is
                    // sent only after the group-started event arrives in AdapterEventHandler.
                    m_p2pConnecitonCore.StopDiscovery();
                    m_mainManager.FireConnectionReqStatusChangeEvent(ConnectionReqStatus.Connecting);
                    m_p2pConnecitonCore.StartNewGOGroup(true);
                    break;
                case NewConnReqGODevicePinStates.Inviting:
                    m_mainManager.FireConnectionReqStatusChangeEvent(ConnectionReqStatus.InvitationSent);
                    m_p2pConnecitonCore.InvitePeer(m_currPendingDevice, null);
                    break;
                case NewConnReqGODevicePinStates.WaitForPin:
                    m_mainManager.FireConnectionReqStatusChangeEvent(ConnectionReqStatus.PinEntry);
                    break;
                case NewConnReqGODevicePinStates.Connecting:
                    m_mainManager.FireConnectionReqStatusChangeEvent(ConnectionReqStatus.Connecting);
                    // A false return ends the request at once with ConnectFail. A true return
                    // leaves the machine in Connecting, waiting for DeviceAuthenticated or a
                    // failure event.
                    if (!m_p2pConnecitonCore.P2PConnectPeer(m_currPendingDevice, SimpleConnectWizard.ConnectionTypes.UseTheirPin, m_pin, out generatedPin, null))
                    {
                        FireFinishEvent(ConnectionReqStatus.ConnectFail);
                    }
                    break;
                case NewConnReqGODevicePinStates.Connected:
                    // The device details are saved before success is reported, so the OnFinish
                    // handler runs after SaveDeviceNetworkInfo.
                    AddDirectDisplayDevice();
                    FireFinishEvent(ConnectionReqStatus.Connected);
                    break;
                case NewConnReqGODevicePinStates.Timeout:
                    // Timeout entered from Discovering reports DiscoverFail. Timeout entered from
                    // WaitForGOReady, Inviting, WaitForPin or Connecting reports ConnectFail.
                    if (lastState == NewConnReqGODevicePinStates.Discovering)
                    {
                        FireFinishEvent(ConnectionReqStatus.DiscoverFail);
                    }
                    else
                    {
                        FireFinishEvent(ConnectionReqStatus.ConnectFail);
                    }
                    break;
                case NewConnReqGODevicePinStates.Failed:
                    FireFinishEvent(ConnectionReqStatus.ConnectFail);
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Finds the first DCMainObj neighbor whose MAC matches the pending device and saves its
        /// network info through ConnectionReqManager. The name and IP feed only the trace line. The
        /// name falls back to the pending device's name, and the IP stays empty when it is null,
        /// empty or 0.0.0.0. With no match, nothing is saved.
        /// </summary>
        private void AddDirectDisplayDevice()
        {
            String pName;
            String pIPAddress;
            String pMacAddress;
            pName = m_currPendingDevice.name;
            pIPAddress = "";
            pMacAddress = m_currPendingDevice.Address.ToString();
            foreach (DCDevice device in m_p2pConnecitonCore.neighbors)
            {
                if (ConnectionReqManager.IfMacAddressMatch(m_currPendingDevice.Address, device.Address))
                {
                    m_mainManager.SaveDeviceNetworkInfo(device);
                    if (device.name != "")
                    {
                        pName = device.name;
                    }
                    if ((device.ipAddress != null) && (device.ipAddress.ToString() != "") && (device.ipAddress.ToString() != "0.0.0.0"))
                    {
                        pIPAddress = device.ipAddress.ToString();
                    }
                    break;
                }
            }
            AthTrace.Debug("Successfully added a new device. name:" + pName + " mac:" + pMacAddress + " ip:" + pIPAddress);
        }
        #endregion

        #region public UI function
        public void OnDisplayPinReturned(DirectDevice devInf, string pin)
        {
            // The device must be the one given to IssueNewConnectionRequest, compared with ==. An
            // empty PIN or a different device raises PinEntry again, so the UI keeps asking. Only
            // "" is checked here, so a null PIN is not turned away.
            if ((m_currPendingDDDevie == devInf) && (pin != ""))
            {
                m_pin = pin;
                this.UpdateState(NewConnReqGODevicePinTriggers.StartConnect);
            }
            else
            {
                m_mainManager.FireConnectionReqStatusChangeEvent(ConnectionReqStatus.PinEntry);
            }
        }
        /// <summary>
        /// Does nothing when idle. Otherwise it resets the machine and reports Canceled.
        /// </summary>
        public void CancelConnectionRequest()
        {
            if (State != NewConnReqGODevicePinStates.NotInited)
            {
                FireFinishEvent(ConnectionReqStatus.Canceled);
            }
        }
        #endregion
    }
}
