/*
 * Presents the connection manager's neighbors (connected devices) and peers (discovered Wi-Fi
 * Direct devices) to the interface as one device list. The constructor seeds that list from both
 * collections and subscribes to their change events, so later additions and removals reach the
 * list the interface reads. Interface requests such as discovery, connect, cancel, PIN, forget and
 * GO intent are forwarded to the DCMainObj and ConnectionReqManager singletons, which each decide
 * whether to act. Connection request status changes come back through a handler registered in the
 * constructor and are passed on to the notification sink.
 */
using System;
using System.Collections.Specialized;
using Pritebex.DirectClient;
using Pritebex.DCWlan;
using Pritebex.P2PUIMain.CustomWizard;
using System.Collections.Generic;
using Pritebex.Trace;
using System.Linq;
using Pritebex.P2PUIMain.Utils;

namespace Pritebex.P2PUIMain.ObjLib
{
    public class DCPlugin : IDirectConnect, IDCDeviceNotificationSink
    {

        private DCApp m_server;
        private ServiceType m_ServiceType;

        private IDCDeviceNotificationSink m_DeviceNotificationSink;

        /// <summary>
        /// Read-only view over _devicesOfMyService, built once in the constructor and returned by
        /// allDevices, so the interface sees every later change to the backing list.
        /// </summary>
        ReadOnlyDirectDeviceList m_devices;
        /// <summary>
        /// Backing list that holds both kinds of device; only the collection change handlers and
        /// the constructor modify it.
        /// </summary>
        private DirectDeviceList _devicesOfMyService = new DirectDeviceList();
        
        public DCPlugin(DCApp dc, ServiceType service, IDCDeviceNotificationSink sink)
        {
            m_ServiceType = service;
            m_server = dc;
            m_DeviceNotificationSink = sink;


            m_devices = new ReadOnlyDirectDeviceList(_devicesOfMyService);

            // Routes connection request status changes to OnConnectionReqStatusChange, which
            // forwards them to the sink.
            ConnectionReqManager.Instance.ConnectionReqStatusChangeHandler += OnConnectionReqStatusChange;

            // With no neighbors collection the constructor stops here, so peers are not loaded and
            // the peers handler is not attached.
            if (null == m_server.appObj.neighbors)
            {
                return;
            }

            // for infrastructure devices
            foreach (DCDevice d in this.m_server.appObj.neighbors)
            {
               this._devicesOfMyService.AddDevice(d, m_ServiceType);
            }
            // Subscribing after the initial copy means the handler sees only later changes, not
            // the devices already added above.
            ((INotifyCollectionChanged)this.m_server.appObj.neighbors).CollectionChanged += new NotifyCollectionChangedEventHandler(dcNeighbors_CollectionChanged);

            // for WiFi Direct device
            if (null == m_server.appObj.peers)
            {
                return;
            }
            //for already availabled or connected devices
            foreach (DCP2PDevice p in this.m_server.appObj.peers)
            {
                // Each peer's reconnectable flag is taken from the connection manager when the
                // peer is added and is not refreshed afterwards.
                bool isReconnectable = this.m_server.appObj.IsPeerReconnectable(p);
                _devicesOfMyService.AddDevice(p, m_ServiceType, isReconnectable);
            }

            ((INotifyCollectionChanged)this.m_server.appObj.peers).CollectionChanged += new NotifyCollectionChangedEventHandler(dcPeers_CollectionChanged);
        }

        /// <summary>
        /// Mirrors the peers collection into the device list, computing each new peer's
        /// reconnectable flag as it arrives; Replace and Move actions are ignored.
        /// </summary>
        void dcPeers_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (DCP2PDevice device in e.NewItems)
                {
                    bool isReconnectable = this.m_server.appObj.IsPeerReconnectable(device);
                    _devicesOfMyService.AddDevice(device, m_ServiceType, isReconnectable);
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (DCP2PDevice device in e.OldItems)
                {
                    _devicesOfMyService.RemDevice(device);
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                // Reset clears through RemAllDCP2PDevices, the peer-side counterpart of the
                // RemAllDCDevice call in the neighbors handler.
                _devicesOfMyService.RemAllDCP2PDevices();
            }
        }

        /// <summary>
        /// Mirrors the neighbors collection into the device list; neighbor entries are added
        /// without a reconnectable flag, and Replace and Move actions are ignored.
        /// </summary>
        void dcNeighbors_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (DCDevice device in e.NewItems)
                {
                    _devicesOfMyService.AddDevice(device, m_ServiceType);
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (DCDevice device in e.OldItems)
                {
                    _devicesOfMyService.RemDevice(device);
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                _devicesOfMyService.RemAllDCDevice();
            }
        }
        #region IDirectConnect

        public ServiceType Service
        {
            get { return m_ServiceType; }
        }

        public IDCDeviceNotificationSink DeviceNotificationSink
        {
            get { return m_DeviceNotificationSink; }
        }

        public ReadOnlyDirectDeviceList allDevices
        {
            get { return m_devices; }
        }

        public DCResult SetWFDInformation(DDWFDInfo ddInfo)
        {
            DCMainObj.Instance.SetWFDInformation(ddInfo);

            return DCResult.OperationSuccessful;
        }

        public DCResult SetDevicePin(DirectDevice device, string pin)
        {
            ConnectionReqManager.Instance.SetDevicePin(device, pin);

            return DCResult.OperationSuccessful;
        }

        /// <summary>
        /// Every early exit also reports success, so a caller cannot tell a skipped discovery from
        /// a started one.
        /// </summary>
        public DCResult StartDiscovery(bool force)
        {
            // Discovery is skipped while the connection wizard is open or a connection request is
            // in progress.
            if (DCTrayWindow.Instance.IsConnectionWizardActive)
                return DCResult.OperationSuccessful;

            // A disabled P2P mode blocks discovery unless the caller passes force = true.
            if (DCMainObj.Instance.P2PMode == DCMode.DC_Disabled && force == false)
                return DCResult.OperationSuccessful;

            if (ConnectionReqManager.Instance.IsInProcess)
                return DCResult.OperationSuccessful;

            // Discovery starts only when the neighbors list exists and is empty: with one
            // neighbor, Count is 1 and the method returns without discovering.
            if (DCMainObj.Instance.neighbors == null ||
                DCMainObj.Instance.neighbors.Count > 0)
                return DCResult.OperationSuccessful;

            AthTrace.Debug("Discovery request from UI");
            DCMainObj.Instance.StartDiscovery(TimerDef.DISCOVER_TIMER, null);
            return DCResult.OperationSuccessful;
        }

        public string IsDCAvailable()
        {
            // Returns the P2P MAC address string rather than a flag; the caller reads availability
            // from that value.
            return DCMainObj.Instance.DCP2PMacAddress;
        }

        public DCResult CancelConnect(bool disconnect)
        {
            ConnectionReqManager.Instance.CancelConnect(disconnect);
            // Reports OperationCanceled after any cancel, whether or not disconnect was
            // requested.
            return DCResult.OperationCanceled;
        }

        public DCResult ConnectDevice(DirectDevice conn, ConnectionScenario scenario, bool persist)
        {
            // A null device together with the DDAutoGO setting starts auto-GO instead of
            // connecting to a peer.
            if (conn == null && AutoGOEnabled)
            {
                // pass null device to mean GO
                m_server.appObj.StartAutoGO();
            }
            else if (ConnectionReqManager.Instance.InitializeConnectionReqManager() == true &&
                    !ConnectionReqManager.Instance.ConnectDevice(conn, scenario, persist)) {
                           return DCResult.OperationFailed;
                
            }

            // Reached after auto-GO, after an accepted connect request, or when initialization did
            // not return true.
            return DCResult.OperationSuccessful;
        }

        private bool AutoGOEnabled
        {
            get
            {
                bool result = false;
                // Reads the DDAutoGO app setting, default false, every time the property is
                // accessed.
                Tools.GetAppSettings("DDAutoGO", false, out result);
                return result;
            }
        }

        public DCResult Disconnect(DirectDevice conn)
        {
            // The conn argument is not used; the result depends only on P2PDisconnect.
            if (DCMainObj.Instance.P2PDisconnect())
                return DCResult.OperationSuccessful;

            return DCResult.OperationFailed;
        }

        public DCResult RemoveDevice(DirectDevice device) {

            if (device != null && device.Tag != null)
            {
                Type tagType = device.Tag.GetType();
                // Only tags whose type Tools.IsTypeCostable matches to DCRawDevice are removed
                // from the reconnectable set; any other device, or a null device or tag, still
                // yields success.
                bool isRawDevice = Tools.IsTypeCostable(tagType, typeof(DCRawDevice));
                if (isRawDevice)
                    DCMainObj.Instance.RemoveReconnectable((DCRawDevice)device.Tag);
            }
            return DCResult.OperationSuccessful;
        }

        public DirectDevice[] GetConnectedDevices()
        {
            return null;
        }


        public DirectDevice[] GetSavedDevices(ServiceType type)
        {
            return null;
        }

        public DCResult SaveConnection(DirectDevice conn)
        {
            return DCResult.OperationFailed;
        }

        public DCResult DeleteConnection(DirectDevice conn)
        {
            return DCResult.OperationFailed;
        }

        public int GOIntentionLevel
        {
            get 
            { 
                // Get and set both pass straight through to DCMainObj, so this plugin keeps no
                // copy of the level.
                return DCMainObj.Instance.GetGOIntentionLevel(); 
            }
            set { 
                DCMainObj.Instance.SetGOIntentionLevel(value); 
            }
        }

        #endregion


        #region IDCDeviceNotificationSink
        /// <summary>
        /// Each notification method forwards to the sink only when one was supplied, so with a null
        /// sink events are dropped without error.
        /// </summary>
        public void OnConnectionSuccessful(DirectDevice conn)
        {
            if (m_DeviceNotificationSink != null)
            {
                m_DeviceNotificationSink.OnConnectionSuccessful(conn);
            }
        }

        public void OnConnectionFailed(DirectDevice conn)
        {
            if (m_DeviceNotificationSink != null)
            {
                m_DeviceNotificationSink.OnConnectionFailed(conn);
            }
        }

        public void OnDisconnect(DirectDevice conn)
        {
            if (m_DeviceNotificationSink != null)
            {
                m_DeviceNotificationSink.OnDisconnect(conn);
            }
        }

        public void OnDisconnecting(DirectDevice conn)
        {
            if (m_DeviceNotificationSink != null)
            {
                m_DeviceNotificationSink.OnDisconnecting(conn);
            }
        }

        public void OnDeviceFound(DirectDevice device)
        {
            if (m_DeviceNotificationSink != null)
            {
                m_DeviceNotificationSink.OnDeviceFound(device);
            }
        }

        /// <summary>
        /// Called by ConnectionReqManager through the handler registered in the constructor.
        /// </summary>
        public void OnConnectionReqStatusChange(ConnectionReqStatus status, DirectDevice device)
        {
            if (m_DeviceNotificationSink != null)
            {
                m_DeviceNotificationSink.OnConnectionReqStatusChange(status, device);
            }
        }

       
        #endregion
    }
}
