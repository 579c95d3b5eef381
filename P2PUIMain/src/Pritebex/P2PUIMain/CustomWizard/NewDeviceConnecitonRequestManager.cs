/*
 * A state machine with per-state timeouts carries one peer-to-peer connection request from being
 * issued to its outcome. IssueNewConnectionRequest checks the device and pushes the machine
 * straight through Discovering into WaitForGOReady. After that, adapter events given to
 * AdapterEventHandler and the PIN given to OnDisplayPinReturned supply the remaining triggers.
 * OnMyStateChanged reacts to each state entered by calling the shared DCMainObj and reporting
 * status through ConnectionReqManager. Connected, Failed, Timeout or a cancel all end in
 * FireFinishEvent, which calls the base Reset and raises OnFinish.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Pritebex.Trace;
using Pritebex.DirectClient;
using Pritebex.DCWlan;
using SimpleConnectWizard;
using Pritebex.P2PUIMain.ObjLib;

namespace Pritebex.P2PUIMain.CustomWizard
{
    /// <summary>
    /// States follow the order a request moves through them. Connected, Failed and Timeout are end
    /// states: entering any of them finishes the request.
    /// </summary>
    enum NewConnectionRequestStates
    {
        NotInited,
        Discovering,
        WaitForGOReady,
        Inviting,
        WaitForPin,
        Connecting,
        Connected,
        Failed,
        Timeout
    }
    enum NewConnectionRequestTriggers
    {
        Reset,
        StartDiscover,
        StartGO,
        StartInvite,
        RequestPin,
        StartConnect,
        Connected,
        Timeout,
        Failed,
        Success
    }
    class NewDeviceConnectionRequestStateMachine
        : StateMachine<NewConnectionRequestStates, NewConnectionRequestTriggers>
    {
        /// <summary>
        /// Each AddStateTransfer maps one trigger to a move out of one state, so the chain below
        /// allows only a single forward path. Each AddStateTimer moves its state to Timeout if the
        /// state is still held after the given milliseconds.
        /// </summary>
        public NewDeviceConnectionRequestStateMachine()
            : base("NewconnectionRequest StateMachine",
                    NewConnectionRequestStates.NotInited,
                    NewConnectionRequestTriggers.Timeout)
        {
            AddStateTransfer(NewConnectionRequestStates.NotInited,
                                NewConnectionRequestStates.Discovering,
                                NewConnectionRequestTriggers.StartDiscover);
            AddStateTransfer(NewConnectionRequestStates.Discovering,
                                NewConnectionRequestStates.WaitForGOReady,
                                NewConnectionRequestTriggers.StartGO);
            // IssueNewConnectionRequest fires StartGO right after StartDiscover, so this 60 s
            // timer only runs out if that second trigger does not take effect.
            AddStateTimer(NewConnectionRequestStates.Discovering, NewConnectionRequestStates.Timeout, 60000);

            AddStateTransfer(NewConnectionRequestStates.WaitForGOReady,
                                NewConnectionRequestStates.Inviting,
                                NewConnectionRequestTriggers.StartInvite);
            // 30 s for the adapter to report NetworkStarted, which moves the machine on to
            // Inviting.
            AddStateTimer(NewConnectionRequestStates.WaitForGOReady, NewConnectionRequestStates.Timeout, 30000);

            AddStateTransfer(NewConnectionRequestStates.Inviting,
                                NewConnectionRequestStates.WaitForPin,
                                NewConnectionRequestTriggers.RequestPin);
            AddStateTimer(NewConnectionRequestStates.Inviting, NewConnectionRequestStates.Timeout, 30000);

            AddStateTransfer(NewConnectionRequestStates.WaitForPin,
                                NewConnectionRequestStates.Connecting,
                                NewConnectionRequestTriggers.StartConnect);
            // The longest timeout, 120 s, leaves time for OnDisplayPinReturned to deliver a PIN.
            AddStateTimer(NewConnectionRequestStates.WaitForPin, NewConnectionRequestStates.Timeout, 120000);

            // Connecting is the only state with two exits: Connected on success, or Failed when
            // AdapterEventHandler reports a drop.
            AddStateTransfer(NewConnectionRequestStates.Connecting,
                                NewConnectionRequestStates.Connected,
                                NewConnectionRequestTriggers.Connected);
            AddStateTransfer(NewConnectionRequestStates.Connecting,
                                NewConnectionRequestStates.Failed,
                                NewConnectionRequestTriggers.Failed);
            AddStateTimer(NewConnectionRequestStates.Connecting, NewConnectionRequestStates.Timeout, 60000);
        }
    }


    class NewDeviceConnectionRequestManager : NewDeviceConnectionRequestStateMachine
    {
        DCMainObj m_p2pConnecitonCore;
        ConnectionReqManager m_mainManager;
        /// <summary>
        /// Holds the DirectDevice's Tag cast to DCP2PDevice; the field below holds the DirectDevice
        /// itself. Both describe the same pending request.
        /// </summary>
        DCP2PDevice m_currPendingDevice;
        DirectDevice m_currPendingDDDevie;
        /// <summary>
        /// Cleared for each new request and set only by OnDisplayPinReturned before StartConnect.
        /// </summary>
        string m_pin = "";

        public System.EventHandler OnFinish;

        public NewDeviceConnectionRequestManager(DCMainObj dcCore, ConnectionReqManager mainManager)
        {
            m_p2pConnecitonCore = dcCore;
            m_mainManager = mainManager;
            // All side effects of the request run from this handler as states are entered.
            OnStateChanged += new StateChange(OnMyStateChanged);
        }

        public bool IssueNewConnectionRequest(DirectDevice devInf)
        {
            if (devInf == null || null == devInf.Tag)
            {
                AthTrace.Error("Issued a new conection request with null parameter");
                return false;
            }
            // The Tag's type must implement DCP2PDevice; otherwise the cast further down would
            // yield null.
            if (!devInf.Tag.GetType().GetInterfaces().Contains(typeof(DCP2PDevice)))
            {
                AthTrace.Error("Issued a new conection request with wrong type of parameter");
                return false;
            }
            if (NewConnectionRequestStates.NotInited != State)
            {
                AthTrace.Error("Issued a new conection request when the request manager is still in process");
                return false;
            }

            // Any existing P2P link is dropped and the machine reset before the new device is
            // recorded.
            m_p2pConnecitonCore.P2PDisconnect();
            Reset();
            
            m_pin = "";
            m_currPendingDDDevie = devInf;
            m_currPendingDevice = devInf.Tag as DCP2PDevice;

            // Two triggers in a row go NotInited, then Discovering, then WaitForGOReady. Entering
            // WaitForGOReady stops discovery and starts a new group.
            UpdateState(NewConnectionRequestTriggers.StartDiscover);
            UpdateState(NewConnectionRequestTriggers.StartGO);

            return true;
        }
        protected void FireFinishEvent()
        {
            // The reset happens before OnFinish, so handlers see a reset machine when the event
            // arrives.
            base.Reset();
            if (OnFinish != null)
                OnFinish(this, null);
        }

        public void AdapterEventHandler(Object sender, DCEventArgs e)
        {
            AthTrace.Debug("NewDeviceConnectionRequestManager handler:" + e.type.ToString());
            switch (e.type)
            {
                case DCEventType.Connected:
                    UpdateState(NewConnectionRequestTriggers.Connected);
                    break;

                // Both the request and the response variant of the Prov event move Inviting to
                // WaitForPin.
                case DCEventType.ProvReq:
                case DCEventType.ProvResp:
                    UpdateState(NewConnectionRequestTriggers.RequestPin);
                    break;

                case DCEventType.NetworkStarted:
                    UpdateState(NewConnectionRequestTriggers.StartInvite);
                    break;

                case DCEventType.Disconnected:
                case DCEventType.ConnectFailed:
                case DCEventType.GroupRemoved:

                    // Drop and failure events count only while Connecting. In earlier states they
                    // are ignored, and that state's timer ends the request.
                    if (NewConnectionRequestStates.Connecting == State)
                        UpdateState(NewConnectionRequestTriggers.Failed);
                    break;

                default:
                    break;
            }
        }

        void OnMyStateChanged(NewConnectionRequestStates currState, NewConnectionRequestStates lastState, NewConnectionRequestTriggers trigger)
        {
            switch (currState)
            {
                case NewConnectionRequestStates.WaitForGOReady:
                    m_p2pConnecitonCore.StopDiscovery();
                    m_mainManager.FireConnectionReqStatusChangeEvent(ConnectionReqStatus.NeedWaitConnnection);
                    m_p2pConnecitonCore.StartNewGOGroup(true);
                    break;
                case NewConnectionRequestStates.Inviting:
                    m_mainManager.FireConnectionReqStatusChangeEvent(ConnectionReqStatus.Inviting);
                    m_p2pConnecitonCore.InvitePeer(m_currPendingDevice, null);
                    break;
                case NewConnectionRequestStates.WaitForPin:
                    m_mainManager.FireConnectionReqStatusChangeEvent(ConnectionReqStatus.NeedPin);
                    break;
                case NewConnectionRequestStates.Connecting:
                    m_mainManager.FireConnectionReqStatusChangeEvent(ConnectionReqStatus.NeedWaitConnnection);
                    // Connects with ConnectionTypes.UseTheirPin, passing the PIN stored by
                    // OnDisplayPinReturned.
                    m_p2pConnecitonCore.P2PConnectPeer(m_currPendingDevice, ConnectionTypes.UseTheirPin, m_pin, null);
                    break;

                case NewConnectionRequestStates.Connected:
                    m_mainManager.FireConnectionReqStatusChangeEvent(ConnectionReqStatus.Connected);
                    AddDirectDisplayDevice();
                    FireFinishEvent();
                    break;

                case NewConnectionRequestStates.Timeout:
                    // A timeout from Discovering is reported as ErrorDiscover; a timeout from any
                    // later state is reported as ErrorConnection.
                    if (lastState == NewConnectionRequestStates.Discovering)
                        m_mainManager.FireConnectionReqStatusChangeEvent(ConnectionReqStatus.ErrorDiscover);
                    else
                        m_mainManager.FireConnectionReqStatusChangeEvent(ConnectionReqStatus.ErrorConnection);
                    FireFinishEvent();
                    break;

                case NewConnectionRequestStates.Failed:
                    m_mainManager.FireConnectionReqStatusChangeEvent(ConnectionReqStatus.ErrorConnection);
                    FireFinishEvent();
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Starts from the pending device's name, MAC address and UPnP UUID, then overrides them
        /// from the first neighbor whose MAC address matches, after saving that neighbor's network
        /// info. The result is written to the trace log.
        /// </summary>
        void AddDirectDisplayDevice()
        {
            string name = m_currPendingDevice.name;
            string ip = "";
            string mac = m_currPendingDevice.Address.ToString();
            string uuid = ParseUUID((m_currPendingDevice.UpnpServices).ToArray());

            foreach (DCDevice dev in m_p2pConnecitonCore.neighbors)
            {
                if (ConnectionReqManager.IfMacAddressMatch(m_currPendingDevice.Address, dev.Address))
                {
                    m_p2pConnecitonCore.SaveDeviceNetworkInfo(dev);

                    if (dev.name != "")
                        name = dev.name;
                    // ip stays empty unless the neighbor reports a non-empty address other than
                    // 0.0.0.0.
                    if (dev.ipAddress != null && dev.ipAddress.ToString() != "" && dev.ipAddress.ToString() != "0.0.0.0")
                        ip = dev.ipAddress.ToString();

                    if (dev.p2pDevice != null && dev.p2pDevice.UpnpServices != null && dev.p2pDevice.UpnpServices.Count > 0)
                        uuid = ParseUUID(dev.p2pDevice.UpnpServices.ToArray());
                    break;
                }
            }

            AthTrace.Debug("Successfully added a new device. name:" + name + " mac:" + mac + " ip:" + ip + " uuid:" + uuid);
        }

        /// <summary>
        /// Returns the first entry that parses to a non-empty UUID, or "" if none does or the array
        /// is empty.
        /// </summary>
        string ParseUUID(string[] rawUUIDs)
        {
            foreach (String item in rawUUIDs)
            {
                string result = ParseUUID(item);
                if (result != "")
                    return result;
            }
            return "";
        }
        /// <summary>
        /// Worked example: "x&lt;uuid:" followed by 32 hex characters and "&gt;y". The text before
        /// "uuid" is removed, then everything from '&gt;' on, then '&lt;'. That leaves "uuid:" plus
        /// 32 characters, 37 in all. Dashes are inserted after hex characters 8, 12, 16 and 20,
        /// giving the 8-4-4-4-12 form. Any other length returns "".
        /// </summary>
        string ParseUUID(string rawUUID)
        {
            String mR = rawUUID;
            int idx = mR.IndexOf("uuid");
            if (idx > 0)
                mR = mR.Remove(0, idx);

            idx = mR.IndexOf('>');
            if (idx > 0)
            {
                mR = mR.Remove(idx);
                mR = mR.Replace("<", "");
            }

            if (mR.Length != 37)
                return "";

            // Dashes go in from the highest index down, so each earlier index still points at the
            // unshifted text.
            mR = mR.Insert(25, "-");
            mR = mR.Insert(21, "-");
            mR = mR.Insert(17, "-");
            mR = mR.Insert(13, "-");

            return mR;
        }

        public void OnDisplayPinReturned(DirectDevice devInf, string pin)
        {
            // Reference equality: only the same DirectDevice object that was issued is accepted.
            // An empty PIN, or any other device, makes the code ask for a PIN again instead of
            // connecting.
            if ((object)devInf == (object)m_currPendingDDDevie && pin != "")
            {
                m_pin = pin;
                // StartConnect has a transfer only from WaitForPin.
                UpdateState(NewConnectionRequestTriggers.StartConnect);
            }
            else
            {
                m_mainManager.FireConnectionReqStatusChangeEvent(ConnectionReqStatus.NeedPin);
            }
        }

        /// <summary>
        /// Finishes only while a request is in progress; no disconnect is issued here.
        /// </summary>
        public void CancelConnectionRequest()
        {
            if (NewConnectionRequestStates.NotInited != State)
                FireFinishEvent();
        }
    }
}
