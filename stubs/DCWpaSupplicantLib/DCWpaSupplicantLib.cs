/*
 * Stand-in for DCWpaSupplicantLib, the COM interop library of the supplicant service that drives
 * the Wi-Fi device (a native Windows COM server that can't be had here). It declares only the
 * types and members that DCWlan calls; the members do the supplicant's work in the stand-in that
 * runs the device (until then they throw NotImplementedException, which DCWlan logs like any
 * supplicant failure).
 */
using System;

namespace DCWpaSupplicantLib
{
    public enum tag_wpa_trace_level
    {
        TRACE_LEVEL_NOTRACE = 0,
        TRACE_LEVEL_EXERR = 1,
        TRACE_LEVEL_OUTPUT = 2,
        TRACE_LEVEL_INFO = 3,
        TRACE_LEVEL_VERBOSE = 4,
        TRACE_LEVEL_ALL = 5,
    }

    public enum tag_p2p_discovery_type
    {
        P2P_FIND_TYPE_FULL = 0,
        P2P_FIND_ONLY_SOCIAL = 1,
        P2P_FIND_PROGRESSIVE = 2,
    }

    public enum tag_p2p_wps_method
    {
        P2P_PBC = 0,
        P2P_PIN_DISPLAY = 1,
        P2P_PIN_KEYPAD = 2,
        P2P_PIN_AUTO = 3,
    }

    /// <summary>A peer as the supplicant reports it (P2P_PEER).</summary>
    public struct tag_p2p_device
    {
        public byte[] p2p_device_addr;
        public byte[] interface_addr;
        public string device_name;
        public string manufacturer;
        public string model_name;
        public string model_number;
        public string serial_number;
        /// <summary>SSID of the group the peer owns, if any.</summary>
        public string group_ssid;
        /// <summary>Primary device type, "category-OUI-subcategory", e.g. "1-0050F204-1".</summary>
        public string pri_dev_type;
        public ushort config_methods;
        public byte dev_capab;
        public byte group_capab;
        /// <summary>Wi-Fi Display sub-elements as hex, empty when the peer sent none.</summary>
        public string wfd_subelems;
    }

    /// <summary>The BSS the interface is linked to.</summary>
    public struct tag_WPA_BSS
    {
        public string ssid;
        public byte[] bssid;
        public int freq;
        public int qual;
    }

    /// <summary>A station associated to our group (group owner side).</summary>
    public struct tag_sta_info
    {
        public byte[] addr;
        public uint aid;
        public byte[] ip_addr;
        public string device_name;
    }

    public delegate void _IDCWpaCtlMsgEvents_WpaCtlEventEventHandler(string bstrMsg);
    public delegate void _IDCWpaCtlMsgEvents_WpaTraceEventEventHandler(string bstrMsg);

    /// <summary>Control message channel: supplicant events and trace lines.</summary>
    public class DCWpaCtlMsgClass
    {
        public event _IDCWpaCtlMsgEvents_WpaCtlEventEventHandler WpaCtlEvent;
        public event _IDCWpaCtlMsgEvents_WpaTraceEventEventHandler WpaTraceEvent;

        public int EnableTrace(string logFilePath) { throw new NotImplementedException(); }

    }

    /// <summary>One supplicant instance on one adapter interface.</summary>
    public class WpaAdapterClass
    {
        public string adapterName { get; set; }
        public byte[] p2pDevAddr { get { throw new NotImplementedException(); } }
        public tag_WPA_BSS current_bss { get { throw new NotImplementedException(); } }
        public tag_sta_info[] staList { get { throw new NotImplementedException(); } }

        public uint Start(tag_wpa_trace_level level) { throw new NotImplementedException(); }
        public void Stop() { throw new NotImplementedException(); }
        public void Scan() { throw new NotImplementedException(); }
        public void Disconnect() { throw new NotImplementedException(); }
        public void ConfigNetwork0_PSK(string ssid, string psk) { throw new NotImplementedException(); }
        public void ConnectNetwork(int id) { throw new NotImplementedException(); }
        public void StartWPSPushButtonControl(byte[] bssid) { throw new NotImplementedException(); }
        public string StartWPSPinMethod(byte[] bssid, string pin) { throw new NotImplementedException(); }
        public void EnableHT40Mode(bool enable) { throw new NotImplementedException(); }
        public void SetDisplayIEsCmd(string ies) { throw new NotImplementedException(); }

        public tag_p2p_device get_p2pPeerDevice(byte[] addr) { throw new NotImplementedException(); }
        public tag_p2p_device[] get_p2pPeerList(bool all) { throw new NotImplementedException(); }
        public void P2PConfig(string devName, string priDevType, string manufacturer, string model, string modelNum, string serialNum, string ssidPostfix, string wpsMethod) { throw new NotImplementedException(); }
        public void P2PConfigOperation(int goIntent, int listenChannel, int opChannel, int listenClass, int opClass) { throw new NotImplementedException(); }
        public void P2PDiscover(uint timeoutSec, tag_p2p_discovery_type type) { throw new NotImplementedException(); }
        public void P2PStopDiscover() { throw new NotImplementedException(); }
        public void P2PListen(uint timeoutSec) { throw new NotImplementedException(); }
        public int P2PConnectPeer(byte[] addr, string pin, tag_p2p_wps_method method, bool join, out string outPin) { throw new NotImplementedException(); }
        public void P2PCancelConnecting() { throw new NotImplementedException(); }
        public void P2PSendProvReq(byte[] addr, tag_p2p_wps_method method) { throw new NotImplementedException(); }
        public void P2PAddGroup(bool persistent, int freq) { throw new NotImplementedException(); }
        public bool P2PGetGOState(out string ssid, out byte[] passphrase) { throw new NotImplementedException(); }
        public void P2PInvite(string groupIfName, byte[] peerAddr, byte[] goAddr) { throw new NotImplementedException(); }
        public void P2PConfigPersistedGroup(string ssid, string psk, bool goMode, byte[] bssid) { throw new NotImplementedException(); }
        public bool P2PStartPersitedGroup(string ssid, int freq) { throw new NotImplementedException(); }
        public bool P2PInivtePersistedGroup(string ssid, byte[] peerAddr) { throw new NotImplementedException(); }
        public int P2PServiceAddUpnp(int version, string service) { throw new NotImplementedException(); }
        public int P2PServiceDelUpnp(int version, string service) { throw new NotImplementedException(); }
        public int P2PServiceAddDnsSD(byte[] query, byte[] response) { throw new NotImplementedException(); }
        public int P2PServiceDelDnsSD(byte[] query) { throw new NotImplementedException(); }
        public int P2PServiceDiscoveryUpnp(byte[] addr, int version, string service) { throw new NotImplementedException(); }
        public int P2PServiceDiscoveryRaw(byte[] addr, byte[] tlvs) { throw new NotImplementedException(); }
        public void P2PServiceDiscoveryCancel(int id) { throw new NotImplementedException(); }
    }
}
