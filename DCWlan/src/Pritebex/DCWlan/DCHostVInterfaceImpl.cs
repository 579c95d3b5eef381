/*
 * Tracks the P2P group this machine belongs to and exposes it through the DCHostVInterface
 * members, driven by events passed to ProcessEvent. A group-start event builds a host profile and
 * a mode from the event's P2PProfile. The device list is then rebuilt from the adapter's station
 * list, and each station is matched against known peers to choose a display device or a plain one.
 * Group removal resets the mode and empties the list. WPS, disconnect, save and channel queries go
 * to the WpaWlanAdapter given at construction. Changes are announced by name through
 * PropertyChanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Net.NetworkInformation;
using Pritebex.DCWiFiDisplay;

namespace Pritebex.DCWlan
{
    /// <summary>
    /// The network this machine forms over P2P: its role and group, WPS enrolment of devices while
    /// group owner, the devices in the group and the saved (persisted) groups. The DHCP, HTTP and
    /// ICS services of a host are not run from here.
    /// </summary>
    internal class DCHostVInterfaceImpl : DCHostVInterface, IDisposable
    {
        private WpaWlanAdapter _p2p;
        private DCMode _mode = DCMode.DC_P2P_InActive;
        private DCHostProfile _profile;
        private bool _persisted;
        private ObservableCollection<DCDevice> _neighbors = new ObservableCollection<DCDevice>();
        private ReadOnlyObservableCollection<DCDevice> _rneighbors;

        public DCHostVInterfaceImpl(DCP2PVInterface p2p)
        {
            // The cast throws InvalidCastException unless the interface is a WpaWlanAdapter, and
            // every adapter call below depends on it.
            _p2p = (WpaWlanAdapter)p2p;
            // The wrapper is made once over _neighbors, so readers of neighbors see every later
            // Add, Remove and Clear along with their collection-change notifications.
            _rneighbors = new ReadOnlyObservableCollection<DCDevice>(_neighbors);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string name)
        {
            // Copying the delegate to a local first means a handler that unsubscribes between the
            // null check and the call cannot cause a null invocation.
            PropertyChangedEventHandler h = PropertyChanged;
            if (h != null) h(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>Follows the group and its devices; true when the P2P role changed.</summary>
        internal bool ProcessEvent(DCEventArgs arg)
        {
            switch (arg.type)
            {
                case DCEventType.DC_Event_P2P_GROUP_STARTED_GO:
                case DCEventType.DC_Event_P2P_GROUP_STARTED_Client:
                    // eventObj must be a P2PProfile for both group-start types, or the cast
                    // throws.
                    P2PProfile g = (P2PProfile)arg.eventObj;
                    _profile = new DCHostProfile();
                    // Each group start replaces the profile, using the group SSID as both name and
                    // SSID. Authentication and encryption are fixed to WPA2-PSK with AES rather
                    // than read from the event.
                    _profile.profileName = _profile.ssid = g.ssid;
                    _profile.wpapsk = g.psk;
                    _profile.hostMode = g.goMode;
                    _profile.authentication = DCAuthMethod.DC_Auth_WPA2PSK;
                    _profile.encryption = DCEncryptionMethod.DC_Encrypt_AES;
                    // bssid stays unset when the event has no BSSID text; PhysicalAddress.Parse
                    // throws FormatException on text it cannot read.
                    if (!string.IsNullOrEmpty(g.bssidStr)) _profile.bssid = PhysicalAddress.Parse(g.bssidStr);
                    _mode = g.goMode ? DCMode.DC_P2P_GO : DCMode.DC_P2P_Client;
                    // The refresh runs before the notifications, so p2pProfile and p2pMode
                    // handlers already see the new device list.
                    RefreshNeighbors();
                    OnPropertyChanged("p2pProfile");
                    OnPropertyChanged("p2pMode");
                    return true;
                case DCEventType.DC_Event_P2P_GROUP_REMOVED:
                    _mode = DCMode.DC_P2P_InActive;
                    // The profile is kept, so p2pProfile and hostSSID still describe the last
                    // group after removal.
                    _neighbors.Clear();
                    OnPropertyChanged("p2pMode");
                    return true;
                case DCEventType.DC_Event_DeviceAuthenticated:
                case DCEventType.DC_Event_DeviceLeft:
                    RefreshNeighbors();
                    break;
            }
            return false;
        }

        /// <summary>
        /// Rebuilds the device list from the group's stations. A station whose P2P peer carries
        /// Wi-Fi Display information becomes a display device.
        /// </summary>
        private void RefreshNeighbors()
        {
            // A null list counts as empty, which makes the loop below remove every known device.
            WlanSta[] stas = _p2p.GetAPDeviceList() ?? new WlanSta[0];
            List<DCDevice> keep = new List<DCDevice>();
            foreach (WlanSta s in stas)
            {
                DCDevice known = null;
                // An existing entry with the same station MAC is updated in place rather than
                // replaced, so references that listeners hold stay valid.
                foreach (DCDevice d in _neighbors)
                {
                    if (d.Address.Equals(s.macAddress)) known = d;
                }
                if (known != null)
                {
                    ((DCDeviceImpl)known).Update(s);
                    keep.Add(known);
                    continue;
                }
                DCP2PDevice peer = FindPeer(s.macAddress);
                // A device's class is fixed when its station is first seen, and a known entry
                // keeps that class.
                DCDeviceImpl dev = (peer != null && peer.DCWFDInfo != null) ? new DCDisplayDeviceImpl(s) : new DCDeviceImpl(s);
                dev.p2pDevice = peer;
                _neighbors.Add(dev);
                keep.Add(dev);
            }
            // Walking backwards lets RemoveAt run without shifting entries still to be visited;
            // with A, B, C and keep {A, C}, i=2 keeps C, i=1 removes B and i=0 keeps A.
            for (int i = _neighbors.Count - 1; i >= 0; i--)
            {
                if (!keep.Contains(_neighbors[i])) _neighbors.RemoveAt(i);
            }
        }

        /// <summary>The peer with this device or interface address.</summary>
        private DCP2PDevice FindPeer(PhysicalAddress mac)
        {
            // Discovered peers are matched first by device address or any interface address. The
            // adapter is asked only when nothing matches or peers is null, and it may return null.
            if (_p2p.peers != null)
            {
                foreach (DCP2PDevice p in _p2p.peers)
                {
                    if (p.Address.Equals(mac) || p.networkAddresses.Contains(mac)) return p;
                }
            }
            return _p2p.GetPeerInfo(mac);
        }

        public ReadOnlyObservableCollection<DCDevice> neighbors { get { return _rneighbors; } }

        public DCDevice[] GetDeviceList()
        {
            // The returned array is a snapshot taken after a fresh refresh, so later list changes
            // do not alter it.
            RefreshNeighbors();
            DCDevice[] list = new DCDevice[_neighbors.Count];
            _neighbors.CopyTo(list, 0);
            return list;
        }

        /// <summary>
        /// No refresh happens here, so the count reflects the last event or refresh.
        /// </summary>
        public int GetNumofDevices() { return _neighbors.Count; }

        public DCMode p2pMode { get { return _mode; } }

        public DCHostProfile p2pProfile { get { return _profile; } }

        public bool persisted
        {
            get { return _persisted; }
            set { _persisted = value; OnPropertyChanged("persisted"); }
        }

        public string GetVirtualMacAddress() { return _p2p.p2pDeviceAddress.ToString(); }

        /// <summary>Adds what the P2P discovery knows of each device (the one method run here).</summary>
        public void RefreshDeviceListProperties(DCDevicePropertyMethod m)
        {
            // DC_AllFDDiscovery is accepted but filled from P2P data alone; any other method only
            // logs a warning.
            if (m != DCDevicePropertyMethod.DC_P2PDiscovery && m != DCDevicePropertyMethod.DC_AllFDDiscovery)
            {
                NativeWifi.traceSrc.TraceEvent(TraceEventType.Warning, 0, "Device property method {0} not available", m);
                return;
            }
            // Devices without a matching peer are skipped and keep their current properties.
            foreach (DCDeviceImpl d in _neighbors)
            {
                DCP2PDevice p = d.p2pDevice;
                if (p == null) continue;
                DCDeviceProperties prop = null;
                // The P2P entry is reused, so repeated calls overwrite its values instead of
                // adding entries.
                foreach (DCDeviceProperties e in d._properties)
                {
                    if (e.method == DCDevicePropertyMethod.DC_P2PDiscovery) prop = e;
                }
                if (prop == null)
                {
                    prop = new DCDeviceProperties { category = "P2P", method = DCDevicePropertyMethod.DC_P2PDiscovery };
                    d._properties.Add(prop);
                }
                prop.friendlyName = p.name;
                prop.deviceModel = p.model;
                prop.manufacturer = p.manufacturer;
                prop.uuid = p.Address.ToString();
            }
        }

        /// <summary>
        /// All WPS starts call one adapter method. A given pin enrols by PIN, an empty pin requests
        /// a generated one, and the push-button variants pass null; overloads without a bssid pass
        /// null for it.
        /// </summary>
        public void StartWPSPinMode(string pin, PhysicalAddress bssid) { _p2p.StartWPSMethod(pin, bssid); }

        public void StartWPSPinMode(string pin) { _p2p.StartWPSMethod(pin, null); }

        /// <summary>An empty pin asks the supplicant for a new one, which is returned.</summary>
        public string StartWPSPinModeGeneratePin(PhysicalAddress bssid) { return _p2p.StartWPSMethod("", bssid); }

        public string StartWPSPinModeGeneratePin() { return _p2p.StartWPSMethod("", null); }

        public void StartWPSPushButtonMode(PhysicalAddress bssid) { _p2p.StartWPSMethod(null, bssid); }

        public void StartWPSPushButtonMode() { _p2p.StartWPSMethod(null, null); }

        public bool CancelWPSProcess()
        {
            // True is returned whatever the adapter does.
            _p2p.CancelConnecting();
            return true;
        }

        /// <summary>The supplicant has no per-station removal: the group goes when its last device does.</summary>
        public void Disconnect(DCDevice device)
        {
            // Removing an unknown device changes nothing, but an empty list still tears the group
            // down; removing the last device also ends the group.
            _neighbors.Remove(device);
            if (_neighbors.Count == 0) DisconnectNetwork();
        }

        public void DisconnectNetwork()
        {
            // neighbors is empty once this returns, but the mode changes only when GROUP_REMOVED
            // reaches ProcessEvent.
            _p2p.DisconnectNetwork();
            _neighbors.Clear();
        }

        /// <summary>Saves the current group as a persisted group for this device.</summary>
        public bool SaveDeviceNetworkInfo(DCDevice d)
        {
            // With no group started there is nothing to save, so persisted stays unchanged.
            if (_profile == null) return false;
            _p2p.SaveP2pNetwork(_profile, new List<DCDevice> { d });
            persisted = true;
            return true;
        }

        /// <summary>
        /// Before any group starts, the adapter's AP SSID is used.
        /// </summary>
        public string hostSSID { get { return _profile != null ? _profile.ssid : _p2p.GetAPssid(); } }

        public string hostBSSID
        {
            get
            {
                byte[] b = _p2p.GetCurrentBssid();
                // An empty string, not null, means the adapter has no current BSSID.
                return b == null ? "" : new PhysicalAddress(b).ToString();
            }
        }

        public uint hostChannel { get { return _p2p.GetCurrentChannel(); } }

        /// <summary>
        /// Channels above 14 count as 5 GHz and report 802.11a, all others 802.11g; channel 36
        /// gives DC_DOT11A and channel 6 gives DC_DOT11G.
        /// </summary>
        public DCWirelessBand hostBand { get { return hostChannel > 14 ? DCWirelessBand.DC_DOT11A : DCWirelessBand.DC_DOT11G; } }

        // The host services (DHCP server, HTTP file sharing, ICS) have no back end in this library.
        public bool EnableHostDhcpServer(bool enable, DCHostProfile hostProfile) { return NoService("DHCP"); }
        public DHCPServerState DhcpState() { return DHCPServerState.Disabled; }
        public bool EnableHostHttpServer(bool enable, DCHostProfile hostProfile) { return NoService("HTTP"); }
        public bool EnableHostICSServer(bool enable, DCHostProfile hostProfile) { return NoService("ICS"); }
        public bool IsHostHttpServerRunning() { return false; }
        public bool ReconfigHostServices(DCHostProfile p, DCHostServiceType t) { return NoService(t.ToString()); }

        private static bool NoService(string name)
        {
            NativeWifi.traceSrc.TraceEvent(TraceEventType.Warning, 0, "Host service {0} not available", name);
            return false;
        }

        public void Dispose()
        {
            // Only the device list is cleared; the adapter is neither disconnected nor disposed.
            _neighbors.Clear();
        }
    }
}
