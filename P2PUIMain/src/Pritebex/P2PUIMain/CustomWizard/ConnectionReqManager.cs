/*
 * Routes peer-to-peer connection requests from the UI to one of five request sub-managers and
 * reports their outcome through ConnectionReqStatusChangeHandler. ConnectDevice picks a path: an
 * invite while already group owner, a reconnection for a reconnectable peer, or a GO device PIN,
 * quick connect or PIN connect request. m_connectionRequestType records which path is active; it
 * refuses new requests while set and steers adapter events and PINs to the matching sub-manager.
 * Each sub-manager's OnFinish handler re-enables incoming requests on the tray window, cancels on
 * failure statuses, clears the type and raises the status event. InitializeConnectionReqManager
 * must run once before any request, since it creates the sub-managers and wires the core, adapter
 * and system event handlers; power events drop a group-owner link on suspend and reconnect to the
 * last device on resume.
 */
using System;
using System.Linq;
using Microsoft.Win32;
using System.Threading;
using Pritebex.DirectClient;
using Pritebex.Trace;
using Pritebex.P2PUIMain.ObjLib;
using Pritebex.DCWlan;
using Pritebex.P2PUIMain.Utils;
using System.Net.NetworkInformation;

namespace Pritebex.P2PUIMain.CustomWizard
{
    /// <summary>
    /// Holds at most one active request at a time: every path that starts one first checks that
    /// m_connectionRequestType is None.
    /// </summary>
    class ConnectionReqManager
    {
        /// <summary>
        /// Shared core taken from DCMainObj.Instance in the constructor; every sub-manager is built
        /// around this same object.
        /// </summary>
        DCMainObj m_p2pConnecitonCore;
        /// <summary>
        /// Set by InitializeConnectionReqManager so repeated calls neither rebuild the sub-managers
        /// nor subscribe handlers twice; nothing in this class resets it.
        /// </summary>
        bool m_isInited = false;
//Global variables for saving reconncetion information
//component for handling reconnection
 #region reconnection_support
        bool m_reconnectOnResume = false;
        /// <summary>
        /// Device passed with every status event; ConnectDevice sets it just before issuing a
        /// request, and nothing clears it when the request ends.
        /// </summary>
        DirectDevice m_currentDevice;
        /// <summary>
        /// Copied from the persist argument of each ConnectDevice call that reaches a P2P device,
        /// and kept until the next such call.
        /// </summary>
        bool m_persist_connection = false;
 #endregion

        //Global variable for new connection session
        //component for handling different new connection request
        ConnectionRequestType m_connectionRequestType = ConnectionRequestType.None;
        /// <summary>
        /// The five sub-managers stay null until InitializeConnectionReqManager runs;
        /// AdapterEventHandler, SetDevicePin and CancelConnect call them without null checks.
        /// </summary>
        ReconnectionRequestManager m_reconnectionRequestMgr = null;
        NewConnReqGODevicePinManager m_newConnReqGODevicePinMgr = null;
        NewConnReqInviteDeviceManager m_newConnReqInviteDeviceMgr = null;
        NewConnReqQuickConnectManager m_newConnReqQuickConnectMgr = null;
        NewConnReqPinConnectManager m_newConnReqPinConnectMgr = null;
        /// <summary>
        /// Raised with the status and m_currentDevice; the finish handlers invoke it directly, so a
        /// subscriber must be attached before any request ends.
        /// </summary>
        public event ConnectionReqStatusChangeHandler ConnectionReqStatusChangeHandler;
        private static ConnectionReqManager m_this;
        /// <summary>
        /// Creates the object on the first read and returns that same object on every later read;
        /// the constructor is public too, so other instances can still be built.
        /// </summary>
        public static ConnectionReqManager Instance
        {
            get
            {
                if (m_this == null)
                    m_this = new ConnectionReqManager();

                return m_this;
            }
        }

        /// <summary>
        /// Address and name of the device of the last issued request. A non-empty address is
        /// required by PowerModeChanged both to arm and to perform the resume reconnection;
        /// OnDisconnectRequest clears both.
        /// </summary>
        string m_lastConnectedDeviceMac = "";
        string m_lastConnectedDeviceName = "";
        public ConnectionReqManager()
        {
            m_p2pConnecitonCore = DCMainObj.Instance;
        }

        /// <summary>
        /// True from the moment an issue method sets a request type until CancelConnect or a finish
        /// handler clears it, including while the issue call itself is still running.
        /// </summary>
        public bool IsInProcess
        {
            get { return (m_connectionRequestType != ConnectionRequestType.None); }
        }
        /// <summary>
        /// Returns true on every call. The first call builds the five sub-managers, each sharing
        /// the core and this manager, and subscribes the finish, state change, adapter and system
        /// event handlers; later calls return at once.
        /// </summary>
        public bool InitializeConnectionReqManager()
        {
            if (m_isInited) return true;
            m_reconnectionRequestMgr = new ReconnectionRequestManager(m_p2pConnecitonCore, this);
            m_reconnectionRequestMgr.OnFinish += OnReconnectionRequestFinish;

            m_newConnReqGODevicePinMgr = new NewConnReqGODevicePinManager(m_p2pConnecitonCore, this);
            m_newConnReqGODevicePinMgr.OnFinish +=OnNewConnReqGODevicePinFinish;

            m_newConnReqInviteDeviceMgr = new NewConnReqInviteDeviceManager(m_p2pConnecitonCore, this);
            m_newConnReqInviteDeviceMgr.OnFinish += OnNewConnReqInviteDeviceFinish;

            m_newConnReqQuickConnectMgr = new NewConnReqQuickConnectManager(m_p2pConnecitonCore, this);
            m_newConnReqQuickConnectMgr.OnFinish += OnNewConnReqQuickConnectFinish;

            m_newConnReqPinConnectMgr = new NewConnReqPinConnectManager(m_p2pConnecitonCore, this);
            m_newConnReqPinConnectMgr.OnFinish += OnNewConnReqPinConnectFinish;

            // Lets discovery start on its own once P2P becomes enabled; see OnDCStateChanged.
            this.m_p2pConnecitonCore.DCStateChanged += OnDCStateChanged;

            // Adapter events from the core arrive in AdapterEventHandler and are forwarded only to
            // the sub-manager of the active request.
            this.m_p2pConnecitonCore.AddAdapterEventHandler(AdapterEventHandler);

            SystemEvents.PowerModeChanged += new PowerModeChangedEventHandler(PowerModeChanged);
            SystemEvents.SessionEnding += new SessionEndingEventHandler(SystemEvents_SessionEnding);
            SystemEvents.SessionSwitch += new SessionSwitchEventHandler(OnSessionSwitch);

            m_isInited = true;
            return true;
        }

        /// <summary>
        /// Forwards the device's network information to the core only if the last ConnectDevice
        /// asked for a persistent connection; otherwise the call does nothing.
        /// </summary>
        public void SaveDeviceNetworkInfo(Pritebex.DCWlan.DCDevice dev)
        {
            if (m_persist_connection == true)
            {
                m_p2pConnecitonCore.SaveDeviceNetworkInfo(dev);
            }
        }

        /// <summary>
        /// Completes a quick connect request: incoming connection requests on the tray window are
        /// allowed again before the request is cancelled or cleared.
        /// </summary>
        void OnNewConnReqQuickConnectFinish(object sender, ConnectionReqStatus status)
        {
            DCTrayWindow.Instance.AcceptConnectionReq = true;

            // The cancel runs while the request type is still set, so CancelConnect does its
            // teardown.
            if (status == DirectClient.ConnectionReqStatus.ConnectFail
                || status == DirectClient.ConnectionReqStatus.DeviceCapabilityMissMatch
                || status == DirectClient.ConnectionReqStatus.Timeout
                )
            {
                this.CancelConnect(false);
            }
            // Clearing the request type reopens the manager for new requests and stops
            // AdapterEventHandler from routing events to this sub-manager.
            m_connectionRequestType = ConnectionRequestType.None;

            // Unlike FireConnectionReqStatusChangeEvent, this does no null check and throws if no
            // subscriber is attached.
            ConnectionReqStatusChangeHandler(status, m_currentDevice);
        }

        /// <summary>
        /// Same sequence as the quick connect finish: allow incoming requests, cancel on
        /// ConnectFail, DeviceCapabilityMissMatch or Timeout, clear the request type, then raise
        /// the status event.
        /// </summary>
        void OnNewConnReqPinConnectFinish(object sender, ConnectionReqStatus status)
        {
            DCTrayWindow.Instance.AcceptConnectionReq = true;
            if (status == DirectClient.ConnectionReqStatus.ConnectFail
                || status == DirectClient.ConnectionReqStatus.DeviceCapabilityMissMatch
                || status == DirectClient.ConnectionReqStatus.Timeout
                )
            {
                this.CancelConnect(false);
            }
            m_connectionRequestType = ConnectionRequestType.None;

            ConnectionReqStatusChangeHandler(status, m_currentDevice);
        }

        /// <summary>
        /// Same sequence for the invite path used when this side is already group owner.
        /// </summary>
        void OnNewConnReqInviteDeviceFinish(object sender, ConnectionReqStatus status)
        {
            DCTrayWindow.Instance.AcceptConnectionReq = true;
            if (status == DirectClient.ConnectionReqStatus.ConnectFail
                || status == DirectClient.ConnectionReqStatus.DeviceCapabilityMissMatch
                || status == DirectClient.ConnectionReqStatus.Timeout
                )
            {
                this.CancelConnect(false);
            }
            m_connectionRequestType = ConnectionRequestType.None;

            ConnectionReqStatusChangeHandler(status, m_currentDevice);
        }

        void OnNewConnReqGODevicePinFinish(object sender, ConnectionReqStatus status)
        {
            DCTrayWindow.Instance.AcceptConnectionReq = true;

            if (status == DirectClient.ConnectionReqStatus.ConnectFail
                || status == DirectClient.ConnectionReqStatus.DeviceCapabilityMissMatch
                || status == DirectClient.ConnectionReqStatus.Timeout
                )
            {
                // Unlike the other finish handlers, the failure cancel here passes true, so
                // CancelConnect also calls P2PDisconnect on the core.
                this.CancelConnect(true);
            }
            m_connectionRequestType = ConnectionRequestType.None;

            ConnectionReqStatusChangeHandler(status, m_currentDevice);
        }

        /// <summary>
        /// Also reached for a reconnection issued by PowerModeChanged on resume; that path does not
        /// set m_currentDevice, so the event carries the device of the last ConnectDevice call.
        /// </summary>
        void OnReconnectionRequestFinish(object sender, ConnectionReqStatus status)
        {
            DCTrayWindow.Instance.AcceptConnectionReq = true;
          
            if (status == DirectClient.ConnectionReqStatus.ConnectFail
                || status == DirectClient.ConnectionReqStatus.DeviceCapabilityMissMatch
                || status == DirectClient.ConnectionReqStatus.Timeout
                )
            {
                this.CancelConnect(false);
            }
            m_connectionRequestType = ConnectionRequestType.None;

            ConnectionReqStatusChangeHandler(status, m_currentDevice);
        }

        /// <summary>
        /// Lets other classes in the assembly report a status without going through a finish
        /// handler. With no subscriber attached nothing happens at all, not even the failure
        /// cancel. The request type is not cleared here except through CancelConnect on the three
        /// failure statuses, so any other status leaves the request active.
        /// </summary>
        internal void FireConnectionReqStatusChangeEvent(ConnectionReqStatus status)
        {

            if (ConnectionReqStatusChangeHandler != null)
            {

                if (status == DirectClient.ConnectionReqStatus.ConnectFail
                    || status == DirectClient.ConnectionReqStatus.DeviceCapabilityMissMatch
                    || status == DirectClient.ConnectionReqStatus.Timeout
                    )
                {
                    this.CancelConnect(false);
                }

                ConnectionReqStatusChangeHandler(status, m_currentDevice);
            }
        }

        /// <summary>
        /// System event handler for taking action when the session ends.
        /// </summary>
        public void SystemEvents_SessionEnding(object sender, SessionEndingEventArgs e)
        {
            AthTrace.Information("Received session ending event :" + e.Reason);
            // Stops discovery and drops any P2P link as the session ends; the request type, the
            // sub-managers and the resume fields are left as they are.
            if (m_p2pConnecitonCore == null )
            {
                return;
            }
            m_p2pConnecitonCore.StopDiscovery();
            m_p2pConnecitonCore.P2PDisconnect();

        }

        public void PowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            AthTrace.Information("Received System Power change event:" + e.Mode);
            if (m_p2pConnecitonCore == null)
            {
                return ;
            }
            
            // Discovery is stopped for every power mode, including StatusChange, and nothing in
            // this handler restarts it.
            m_p2pConnecitonCore.StopDiscovery();

            if (e.Mode == PowerModes.Suspend)
            {

                // Arms the resume reconnection only when a last device is known and this side is
                // group owner with a connected link; any other suspend disarms it, so the
                // following resume does nothing.
                if (m_lastConnectedDeviceMac != "" 
                     && m_p2pConnecitonCore.P2PMode == DCMode.DC_P2P_GO
                    && m_p2pConnecitonCore.State == DCStates.P2PConnected
                     )
                {
                    AthTrace.Debug("Get Event to suspend system");
                    m_reconnectOnResume = true;

                    m_p2pConnecitonCore.P2PDisconnect();

                    
                    AthTrace.Debug("Get Event to suspend system done");
                }
                else
                {
                    m_reconnectOnResume = false;
                }


            }
            else if (e.Mode == PowerModes.Resume && m_lastConnectedDeviceMac != "" && m_reconnectOnResume == true)
            {
                m_reconnectOnResume = false;
                AthTrace.Debug("Get Event to resume system");
                Thread.Sleep(1000);//wait for 1s to allow acknowledgement to go out.
                // If another request is still in process, nothing is issued and nothing is
                // retried; a reconnection that fails to issue is cancelled, as in ConnectDevice.
                if (!IsInProcess && !this.ReconnectionRequest(m_lastConnectedDeviceMac, m_lastConnectedDeviceName))
                    this.CancelConnect(false);
                AthTrace.Debug("Get Event to resume system done");
            }
        }

        /// <summary>
        /// Event Handler for Session switch system event.
        /// </summary>
        public void OnSessionSwitch(object sender, SessionSwitchEventArgs e)
        {
            // Only logs the reason; a session switch leaves discovery, the link and any active
            // request untouched.
            AthTrace.Information("Receive System Session Switch event :" + e.Reason);
        }

        /// <summary>
        /// Detaches only the three SystemEvents handlers; removing works because a new delegate
        /// with the same target and method compares equal. The finish, state change and adapter
        /// subscriptions remain and m_isInited stays true, so InitializeConnectionReqManager would
        /// not attach them again.
        /// </summary>
        private void UnInitializeConnectionManager()
        {
            AthTrace.Debug("Device view page closed");

            SystemEvents.PowerModeChanged -= new PowerModeChangedEventHandler(PowerModeChanged);
            SystemEvents.SessionEnding -= new SessionEndingEventHandler(SystemEvents_SessionEnding);
            SystemEvents.SessionSwitch -= new SessionSwitchEventHandler(OnSessionSwitch);
        }
 
        private void AdapterEventHandler(object sender, DCEventArgs e)
        {
            AthTrace.Debug("DirectDisplayAdapterEventHandler called:" + e.type);

            // With request type None, adapter events are dropped; otherwise exactly one
            // sub-manager receives each event.
            if (m_connectionRequestType == ConnectionRequestType.NewDeviceConnQuickConnect )
            {
                m_newConnReqQuickConnectMgr.AdapterEventHandler(sender, e);
            }
            else if (m_connectionRequestType == ConnectionRequestType.NewDeviceConnPinConnect)
            {
                m_newConnReqPinConnectMgr.AdapterEventHandler(sender, e);
            }
            else if (m_connectionRequestType == ConnectionRequestType.NewDeviceConnGODevicePin)
            {
                m_newConnReqGODevicePinMgr.AdapterEventHandler(sender, e);
            }
            else if (m_connectionRequestType == ConnectionRequestType.NewDeviceConnInviteConnect)
            {
                m_newConnReqInviteDeviceMgr.AdapterEventHandler(sender, e);
            }
            else if (m_connectionRequestType == ConnectionRequestType.Reconnection)
            {
                m_reconnectionRequestMgr.AdapterEventHandler(sender, e);
            }
        }

 
        /// <summary>
        /// Only a change into P2PEnabled caused by EnableP2P starts discovery, with
        /// TimerDef.DISCOVER_TIMER and no extra argument; every other state or trigger is ignored.
        /// </summary>
        private void OnDCStateChanged(DCStates current, DCStates last, DCStateTrigger trigger)
        {
            switch (current)
            {
                case (DCStates.NotInited):
                case (DCStates.Initializing):
                case (DCStates.P2PDisabled):
                    break;
                case (DCStates.P2PEnabled):

                    if (trigger == DCStateTrigger.EnableP2P)
                    {
                        m_p2pConnecitonCore.StartDiscovery(TimerDef.DISCOVER_TIMER, null);
                    }

                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// Any exception is swallowed and gives false, whether PhysicalAddress.Parse rejects the
        /// string or the byte comparison throws, for example on an address shorter than six bytes.
        /// </summary>
        public static bool IfMacAddressMatch(PhysicalAddress mac1, string mac2)
        {
            try
            {
                PhysicalAddress parsedMac2 = PhysicalAddress.Parse(mac2);
                return IfMacAddressMatch(mac1, parsedMac2);
            }
            catch
            {
            }

            return false;
        }
        /// <summary>
        /// Compares bytes 1 to 5 only; byte 0 and anything after byte 5 are ignored. Example:
        /// 02-11-22-33-44-55 and 00-11-22-33-44-55 match, while 00-11-22-33-44-56 does not. An
        /// address of fewer than six bytes throws IndexOutOfRangeException, which this overload
        /// does not catch.
        /// </summary>
        public static bool IfMacAddressMatch(PhysicalAddress mac1, PhysicalAddress mac2)
        {
            byte[] mac1Bytes = mac1.GetAddressBytes();
            byte[] mac2Bytes = mac2.GetAddressBytes();

            for (int i = 1; i < 6; i++)
            {
                if (mac1Bytes[i] != mac2Bytes[i])
                    return false;
            }

            return true;
        }
#region WDDD Support

        /// <summary>
        /// Both the exact, case-sensitive name "PC2TV Device" and the DC_DirectDisplay type must
        /// match; either one alone gives false.
        /// </summary>
        public static bool IsDirectDisplayDevice(DCDevice dev)
        {
            if (dev.name == "PC2TV Device" && dev.type == Pritebex.DCWlan.DCDeviceType.DC_DirectDisplay)
                return true;

            return false;
        }

        /// <summary>
        /// Same test as the DCDevice overload, applied to a DCP2PDevice.
        /// </summary>
        public static bool IsDirectDisplayDevice(DCP2PDevice dev)
        {
            if (dev.name == "PC2TV Device" && dev.type == Pritebex.DCWlan.DCDeviceType.DC_DirectDisplay)
                return true;
            return false;
        }

        /// <summary>
        /// remove direct display
        /// </summary>
        /// <param name="dev"></param>
        private void OnDirectDisplayRemoveDevice(DirectDevice dev)
        {
            // Disconnects when any current neighbor's address matches this device's address in
            // bytes 1 to 5; a null neighbor list or an unparsable address gives no match.
            if (CheckDirectDisplayDeviceConnection(dev.address.ToString()) == true)
            {
                m_p2pConnecitonCore.P2PDisconnect();
            }

            if (dev.Tag != null)
            {
                // The cast throws InvalidCastException if Tag holds anything other than a
                // DCP2PDevice.
                DCP2PDevice dcp2pDev = (DCP2PDevice)dev.Tag;
                bool ifReconnectable = m_p2pConnecitonCore.IsPeerReconnectable(dcp2pDev);
                // Removing the peer from the reconnectable set means a later ConnectDevice for it
                // no longer takes the reconnection path.
                if (ifReconnectable == true)
                {
                    m_p2pConnecitonCore.RemoveReconnectable(dcp2pDev);
                }
            }
        }
 
  #endregion
      
        /// <summary>
        /// Clearing the last device's address and name disarms the resume reconnection, since
        /// PowerModeChanged needs a non-empty address on both suspend and resume; discovery is
        /// restarted after the disconnect.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private void OnDisconnectRequest()
        {
            m_lastConnectedDeviceMac = "";
            m_lastConnectedDeviceName = "";
            AthTrace.Debug("Disconnection request from UI");
            m_p2pConnecitonCore.P2PDisconnect();

            //pre-start another discovery
            m_p2pConnecitonCore.StartDiscovery(TimerDef.DISCOVER_TIMER, null);
        }

        /// <summary>
        /// Routes a PIN from the UI to the sub-manager of the active request. Quick connect and an
        /// idle manager have no branch, so there the PIN is only logged.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public void SetDevicePin(DirectDevice devInf, string pin)
        {
            AthTrace.Debug("Pin returned from UI:" + pin);

            if (m_connectionRequestType == ConnectionRequestType.Reconnection && devInf.Tag != null )
            {
                // Requires the exact type DCP2PDevice, whereas ConnectDevice also accepts types
                // castable to it; any other Tag type drops the PIN.
                if (devInf.Tag.GetType() == typeof(DCP2PDevice))
                {
                    DCP2PDevice device = (DCP2PDevice) devInf.Tag;
                    m_reconnectionRequestMgr.SetDevicePin(device, pin);
                }
            }
            else if (m_connectionRequestType == ConnectionRequestType.NewDeviceConnGODevicePin) 
            {
                m_newConnReqGODevicePinMgr.OnDisplayPinReturned(devInf, pin);
            }
            else if (m_connectionRequestType == ConnectionRequestType.NewDeviceConnInviteConnect )
            {
                m_newConnReqInviteDeviceMgr.OnDisplayPinReturned(devInf, pin);
            }
            else if (m_connectionRequestType == ConnectionRequestType.NewDeviceConnPinConnect)
            {
                m_newConnReqPinConnectMgr.OnDisplayPinReturned(devInf, pin);
            }


            
        }

        /// <summary>
        /// Returns true when a request was issued. Branches are tried in order: group owner with a
        /// connected or waiting link wins over reconnection, and reconnection wins over the
        /// scenario argument. Example: a reconnectable peer requested with QuickConnect while not
        /// group owner takes the reconnection path.
        /// </summary>
        public bool ConnectDevice(DirectDevice device, ConnectionScenario scenario, bool persist)
        {
            bool ret = false;
            // A request still in process is refused as busy and left running.
            if (IsInProcess)
                return false;
            // A null device, a null Tag, a Tag not castable to DCP2PDevice, or a scenario with no
            // branch leaves ret false and ends in the cancel below.
            if (device != null && device.Tag != null)
            {
                Type devtype = device.Tag.GetType();
                bool isP2PDevice = Pritebex.P2PUIMain.Utils.Tools.IsTypeCostable(devtype, typeof(DCP2PDevice));
                if (isP2PDevice == true)
                {
                    // Incoming requests stay blocked until a finish handler, or the cancel below
                    // when ret ends up false, sets this back to true.
                    DCTrayWindow.Instance.AcceptConnectionReq = false;
                    DCP2PDevice dev = device.Tag as DCP2PDevice;

                    // Stored before the request is issued so SaveDeviceNetworkInfo already sees it
                    // while the request runs.
                    m_persist_connection = persist;

                    AthTrace.Debug("Connect device request received: " + device.address.ToString());
                    AthTrace.Debug("State: " + m_p2pConnecitonCore.State + " mode:" + m_p2pConnecitonCore.P2PMode + " connectable:" + m_p2pConnecitonCore.IsPeerReconnectable(dev));

                    if ((m_p2pConnecitonCore.State == DCStates.P2PConnected || m_p2pConnecitonCore.State == DCStates.P2PWaitingDeviceConnect)
                        && m_p2pConnecitonCore.P2PMode == DCMode.DC_P2P_GO)
                    {
                        m_currentDevice = device;
                        AthTrace.Debug("Issue NewConnReqInviteDevice: " + device.address.ToString());
                        ret = this.NewConnReqInviteDevice(device);
                    }
                    else if (m_p2pConnecitonCore.IsPeerReconnectable(dev))
                    {
                        m_currentDevice = device;
                        AthTrace.Debug("Issue ReconnectionRequest: " + device.address.ToString());
                        // Takes the DCP2PDevice's own Address, whereas the other paths log and
                        // record the DirectDevice's address.
                        ret = this.ReconnectionRequest(dev.Address.ToString(), dev.name);
                    }
                    else if (scenario == ConnectionScenario.GODevicePin)
                    {
                        AthTrace.Debug("Issue NewConnReqGODevicePin: " + device.address.ToString());
                        m_currentDevice = device;
                        ret = this.NewConnReqGODevicePin(device);
                    }
                    else if (scenario == ConnectionScenario.QuickConnect)
                    {
                        AthTrace.Debug("Issue NewConnReqQuickConnect: " + device.address.ToString());
                        m_currentDevice = device;
                        ret = this.NewConnReqQuickConnect(device);
                    }
                    else if (scenario == ConnectionScenario.PinConnect)
                    {
                        AthTrace.Debug("Issue NewConnReqPinConnect: " + device.address.ToString());
                        m_currentDevice = device;
                        ret = this.NewConnReqPinConnect(device);
                    }


                }
            }

            //cancel
            if (ret == false)
            {
                // When an issue call returned false its request type is still set, so this cancel
                // stops it; when no request was started CancelConnect does nothing and only the
                // tray flag is restored.
                this.CancelConnect(false);
                DCTrayWindow.Instance.AcceptConnectionReq = true;
            }

            return ret;
        }

        /// <summary>
        /// Sets the request type before issuing so adapter events raised during the issue already
        /// reach the reconnection sub-manager. On a false return the type stays set and the caller
        /// must cancel. The address and name are kept for the resume reconnection.
        /// </summary>
        private bool ReconnectionRequest(string mac, string deviceName)
        {
            AthTrace.Debug("Reconnection request from UI:");
            if (m_connectionRequestType != ConnectionRequestType.None)
            {
                AthTrace.Debug("Reconnection request from UI, but connection manager is busy:" + m_connectionRequestType);
                return false;
            }

            m_connectionRequestType = ConnectionRequestType.Reconnection;
            m_lastConnectedDeviceMac = mac;
            m_lastConnectedDeviceName = deviceName;
            return m_reconnectionRequestMgr.IssueReconnectionRequest(mac);
        }

        /// <summary>
        /// Same pattern as ReconnectionRequest for quick connect, recording the DirectDevice's
        /// address and name as the last connected device.
        /// </summary>
        private bool NewConnReqQuickConnect(DirectDevice devInfo)
        {
            AthTrace.Debug("New connection request from UI (quick connect):");
            if (m_connectionRequestType != ConnectionRequestType.None)
            {
                AthTrace.Debug("new connection request from UI, but connection manager is busy:" + m_connectionRequestType);
                return false;
            }

            m_connectionRequestType = ConnectionRequestType.NewDeviceConnQuickConnect;
            m_lastConnectedDeviceMac = devInfo.address.ToString();
            m_lastConnectedDeviceName = devInfo.name;
            return m_newConnReqQuickConnectMgr.IssueNewConnectionRequest(devInfo);
        }

        /// <summary>
        /// Same pattern for PIN connect; PINs from SetDevicePin reach this sub-manager while the
        /// type is set.
        /// </summary>
        private bool NewConnReqPinConnect(DirectDevice devInfo)
        {
            AthTrace.Debug("New connection request from UI (pin connect):");
            if (m_connectionRequestType != ConnectionRequestType.None)
            {
                AthTrace.Debug("new connection request from UI, but connection manager is busy:" + m_connectionRequestType);
                return false;
            }

            m_connectionRequestType = ConnectionRequestType.NewDeviceConnPinConnect;
            m_lastConnectedDeviceMac = devInfo.address.ToString();
            m_lastConnectedDeviceName = devInfo.name;
            return m_newConnReqPinConnectMgr.IssueNewConnectionRequest(devInfo);
        }

        /// <summary>
        /// Same pattern for a GO device PIN request; on failure its finish handler also
        /// disconnects.
        /// </summary>
        private bool NewConnReqGODevicePin(DirectDevice devInfo)
        {
            AthTrace.Debug("New connection request from UI (GO Device Pin):");
            if (m_connectionRequestType != ConnectionRequestType.None)
            {
                AthTrace.Debug("new connection request from UI, but connection manager is busy:" + m_connectionRequestType);
                return false;
            }

            m_connectionRequestType = ConnectionRequestType.NewDeviceConnGODevicePin;
            m_lastConnectedDeviceMac = devInfo.address.ToString();
            m_lastConnectedDeviceName = devInfo.name;
            return m_newConnReqGODevicePinMgr.IssueNewConnectionRequest(devInfo); 
        }


        /// <summary>
        /// Same pattern for the invite path chosen by ConnectDevice while this side is group owner.
        /// </summary>
        private bool NewConnReqInviteDevice(DirectDevice devInfo)
        {
            AthTrace.Debug("New connection request from UI (GO Device Pin):");
            if (m_connectionRequestType != ConnectionRequestType.None)
            {
                AthTrace.Debug("new connection request from UI, but connection manager is busy:" + m_connectionRequestType);
                return false;
            }

            m_connectionRequestType = ConnectionRequestType.NewDeviceConnInviteConnect;
            m_lastConnectedDeviceMac = devInfo.address.ToString();
            m_lastConnectedDeviceName = devInfo.name;
            return m_newConnReqInviteDeviceMgr.IssueNewConnectionRequest(devInfo);
        }

        /// <summary>
        /// Does nothing when no request is active. Otherwise stops discovery, cancels the core
        /// connection and tells all five sub-managers to cancel regardless of which was active,
        /// disconnects if asked, then clears the type. The tray window's AcceptConnectionReq flag
        /// is left for the callers to restore.
        /// </summary>
        public void CancelConnect(bool disconenct)
        {
            AthTrace.Debug("cancel connection request from UI:");
            if (m_connectionRequestType != ConnectionRequestType.None)
            {
                m_p2pConnecitonCore.StopDiscovery();
                m_p2pConnecitonCore.CancelConnection();
                m_reconnectionRequestMgr.CancelConnectionRequest();
                m_newConnReqGODevicePinMgr.CancelConnectionRequest();
                m_newConnReqInviteDeviceMgr.CancelConnectionRequest();
                m_newConnReqPinConnectMgr.CancelConnectionRequest();
                m_newConnReqQuickConnectMgr.CancelConnectionRequest();

                if (disconenct)
                {
                    m_p2pConnecitonCore.P2PDisconnect();
                }

                m_connectionRequestType = ConnectionRequestType.None;
            }
        }

        /// <summary>
        /// CheckDirectDisplayDeviceConnection
        /// </summary>
        /// <param name="mac">string</param>
        /// <returns>bool</returns>
        private bool CheckDirectDisplayDeviceConnection(string mac)
        {
            // Returns true on the first neighbor whose address matches mac in bytes 1 to 5; a null
            // neighbor list or an unparsable mac gives false.
            if (m_p2pConnecitonCore.neighbors != null)
            {
                foreach (DCDevice dev in m_p2pConnecitonCore.neighbors)
                {
                    if (ConnectionReqManager.IfMacAddressMatch(dev.Address, mac))
                        return true;

                }
            }

            return false;
        }
        
        /// <summary>
        /// Detaches the system event handlers first, then asks the core to terminate the
        /// application.
        /// </summary>
        private void CloseApp(object sender, EventArgs e)
        {
            AthTrace.Debug("Device view page closed");

            UnInitializeConnectionManager();
            m_p2pConnecitonCore.TerminateApp();
        }

    }
}
