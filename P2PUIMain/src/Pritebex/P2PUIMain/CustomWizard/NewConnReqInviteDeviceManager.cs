/*
 * Runs a Wi-Fi Direct connection request that invites the peer without starting a group of its
 * own, then connects either without a PIN or with a PIN the peer asks for.
 * IssueNewConnectionRequest starts the machine, AdapterEventHandler maps adapter events to
 * triggers, and OnDisplayPinReturned supplies the typed PIN. OnMyStateChanged carries out each
 * state's action through DCMainObj and reports progress to ConnectionReqManager. Terminal states
 * go through FireFinishEvent, which resets the machine and then raises OnFinish. A new request is
 * refused until the machine is back in NotInited.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pritebex.P2PUIMain.ObjLib;
using Pritebex.DCWlan;
using Pritebex.Trace;
using Pritebex.DirectClient;


namespace Pritebex.P2PUIMain.CustomWizard
{
    class NewConnReqInviteDeviceManager : NewConnReqInviteDeviceStateMachine
    {
        #region variables
        private DCMainObj m_p2pConnecitonCore;
        private ConnectionReqManager m_mainManager;
        /// <summary>
        /// Same pair as in the group-owner manager: the pending DirectDevice and its Tag cast to
        /// DCP2PDevice, both set by IssueNewConnectionRequest.
        /// </summary>
        private DCP2PDevice m_currPendingDevice;
        private DirectDevice m_currPendingDDDevie;
        /// <summary>
        /// An empty value means no PIN was typed, which makes Connecting use QuickConnect instead
        /// of UseTheirPin.
        /// </summary>
        private string m_pin = "";
        /// <summary>
        /// Raised from FireFinishEvent with the final status, after the reset.
        /// </summary>
        public FinisheventHandler OnFinish;
        #endregion

        #region public function
        public NewConnReqInviteDeviceManager(DCMainObj dcCore, ConnectionReqManager mainManager)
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
            // The Tag must implement the DCP2PDevice interface, which the cast below relies on.
            if (!devInf.Tag.GetType().GetInterfaces().Contains(typeof(DCP2PDevice)))
            {
                AthTrace.Error("Issued a new conection request with wrong type of parameter");
                return false;
            }
            // Checked before Reset, so an active request is refused instead of being wiped.
            if (State != NewConnReqInviteDeviceStates.NotInited)
            {
                AthTrace.Error("Issued a new conection request when the request manager is still in process");
                return false;
            }

            Reset();

            m_pin = "";
            m_currPendingDDDevie = devInf;
            m_currPendingDevice = (DCP2PDevice)devInf.Tag;
            // The two triggers are sent back to back. Discovering has no entry action in
            // OnMyStateChanged, so the first visible work is the invite.
            this.UpdateState(NewConnReqInviteDeviceTriggers.StartDiscover);
            this.UpdateState(NewConnReqInviteDeviceTriggers.StartInvite);
            return true;
        }
        
        protected void FireFinishEvent(ConnectionReqStatus status)
        {
            // Reset comes before OnFinish, so the handler sees the machine already reset.
            this.Reset();
            if (OnFinish != null)
            {
                OnFinish(this, status);
            }
        }
        public void AdapterEventHandler(object sender, DCEventArgs e)
        {
            AthTrace.Debug("NewDeviceConnectionRequestManager Invite device handler:" + e.type.ToString());
            // Case order does not matter in C#, so the client-group case placed after default is
            // still matched.
            switch (e.type)
            {
                case DCEventType.DC_Event_DeviceAuthenticated:
                    string deviceAddress;
                    // The joined device's address has any colons removed and is upper-cased, then
                    // matched against the pending address with its first two characters dropped
                    // (a P2P interface address differs from the device address in its first
                    // byte). Devices other than the pending one are ignored.
                    deviceAddress = e.description.Replace(":", "").ToUpper();
                    // Contains makes this a substring test, so the description may hold text
                    // around the address.
                    if (deviceAddress.Contains(m_currPendingDevice.Address.ToString().Remove(0, 2)))
                    {
                        this.UpdateState(NewConnReqInviteDeviceTriggers.Connected);
                        break;
                    }
                    break;
                // A push-button request or an invitation result goes straight to Connecting
                // without a PIN. In that case m_pin is still "" and QuickConnect is used.
                case DCEventType.DC_Event_P2P_PROV_DISC_PBC_REQ:
                case DCEventType.DC_Event_P2P_INVITATION_RESULT:                
                    this.UpdateState(NewConnReqInviteDeviceTriggers.StartConnect);
                    break;
                // The peer asking for a PIN leads to WaitForPin. OnDisplayPinReturned later stores
                // the PIN and sends StartConnect.
                case DCEventType.DC_Event_P2P_PROV_DISC_ENTER_PIN:
                    this.UpdateState(NewConnReqInviteDeviceTriggers.RequestPin);
                    break;
                case DCEventType.DC_Event_P2P_Connection_FAILURE:
                    this.UpdateState(NewConnReqInviteDeviceTriggers.Failed);
                    break;
                // Unlike the group-owner PIN flow, this side's own group starting is ignored here.
                case DCEventType.DC_Event_P2P_GROUP_STARTED_GO:
                case DCEventType.DCEVENT_TYPE_P2P_GO_NEG_REQUEST_REJECTED:
                case DCEventType.DCEVENT_TYPE_P2P_GO_NEG_REQUEST_TIMEOUT:
                default:
                    //ignore these events
                    break;
                // A client group starting counts as a failure only while Connecting. In any other
                // state it is ignored.
                case DCEventType.DC_Event_P2P_GROUP_STARTED_Client:
                    if (State == NewConnReqInviteDeviceStates.Connecting)
                    {
                        this.UpdateState(NewConnReqInviteDeviceTriggers.Failed);
                        break;
                    }
                    break;
            }
        }

        #endregion

        #region private function
        /// <summary>
        /// Runs on each state entry and performs that state's side effect. Terminal states end by
        /// calling FireFinishEvent, which resets the machine.
        /// </summary>
        private void OnMyStateChanged(NewConnReqInviteDeviceStates currState, NewConnReqInviteDeviceStates lastState, NewConnReqInviteDeviceTriggers trigger)
        {
            string generatedPin = "";
            bool ret = false;
            switch (currState)
            {
                case NewConnReqInviteDeviceStates.Inviting:
                    m_mainManager.FireConnectionReqStatusChangeEvent(ConnectionReqStatus.InvitationSent);
                    // The reply to this invite comes back through AdapterEventHandler as an
                    // invitation result or a provisioning event.
                    m_p2pConnecitonCore.InvitePeer(m_currPendingDevice, null);
                    break;
                case NewConnReqInviteDeviceStates.WaitForPin:
                    m_mainManager.FireConnectionReqStatusChangeEvent(ConnectionReqStatus.PinEntry);
                    break;
                case NewConnReqInviteDeviceStates.Connecting:
                    m_mainManager.FireConnectionReqStatusChangeEvent(ConnectionReqStatus.Connecting);
                    // Example: after OnDisplayPinReturned with "1234", m_pin is "1234" and
                    // UseTheirPin is used. After an invitation result with nothing typed, m_pin is
                    // "" and QuickConnect is used.
                    if (m_pin != "")
                    {
                        ret = m_p2pConnecitonCore.P2PConnectPeer(m_currPendingDevice, SimpleConnectWizard.ConnectionTypes.UseTheirPin, m_pin, out generatedPin, null);
                    }
                    else
                    {
                        ret = m_p2pConnecitonCore.P2PConnectPeer(m_currPendingDevice, SimpleConnectWizard.ConnectionTypes.QuickConnect, m_pin, out generatedPin, null);
                    }
                    // A false return ends the request at once with ConnectFail. Otherwise the
                    // machine waits in Connecting for DeviceAuthenticated or a failure event.
                    if (!ret)
                    {
                        FireFinishEvent(ConnectionReqStatus.ConnectFail);
                    }
                    break;
                case NewConnReqInviteDeviceStates.Connected:
                    // The device details are saved before success is reported, so the OnFinish
                    // handler runs after SaveDeviceNetworkInfo.
                    AddDirectDisplayDevice();
                    FireFinishEvent(ConnectionReqStatus.Connected);
                    break;
                case NewConnReqInviteDeviceStates.Timeout:
                    // Timeout entered from Discovering reports DiscoverFail. Timeout entered from
                    // any other state reports ConnectFail.
                    if (lastState == NewConnReqInviteDeviceStates.Discovering)
                    {
                        FireFinishEvent(ConnectionReqStatus.DiscoverFail);
                    }
                    else
                    {
                        FireFinishEvent(ConnectionReqStatus.ConnectFail);
                    }
                    break;
                case NewConnReqInviteDeviceStates.Failed:
                    FireFinishEvent(ConnectionReqStatus.ConnectFail);
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Saves the network info of the first neighbor whose MAC matches the pending device. The
        /// name and IP are gathered only for the trace line, with the pending device's name and an
        /// empty IP as fallbacks. If no neighbor matches, nothing is saved.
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
                    // The IP is kept only when it is non-null, non-empty and not 0.0.0.0.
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
            // Only the pending device with a non-empty PIN moves on to Connecting. Anything else
            // raises PinEntry again, so the UI keeps asking. A null PIN passes, because only "" is
            // rejected.
            if ((m_currPendingDDDevie == devInf) && (pin != ""))
            {
                m_pin = pin;
                this.UpdateState(NewConnReqInviteDeviceTriggers.StartConnect);
            }
            else
            {
                m_mainManager.FireConnectionReqStatusChangeEvent(ConnectionReqStatus.PinEntry);
            }
        }

        public void CancelConnectionRequest()
        {
            // Cancelling while idle does nothing. Otherwise the request ends with Canceled through
            // the same reset path that failures use.
            if (State != NewConnReqInviteDeviceStates.NotInited)
            {
                FireFinishEvent(ConnectionReqStatus.Canceled);
            }
        }

        #endregion
    }
}
