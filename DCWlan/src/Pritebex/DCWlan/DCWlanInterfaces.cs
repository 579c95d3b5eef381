using Pritebex.DCWiFiDisplay;
using DCWlanProfile;
using DirectDisplayServerLib;
using Microsoft.Win32;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.ServiceProcess;
using System.Xml.Serialization;
namespace Pritebex.DCWlan
{
    [Serializable]
    public struct DCIPRange
    {
        public byte from;
        public byte to;
    }
    public interface DCRawDevice
    {
        string Description { get; }
        PhysicalAddress Address { get; }
        DCDeviceType Category { get; }
    }
    public interface DCP2PDevice : DCRawDevice
    {
        System.Net.NetworkInformation.PhysicalAddress p2pDeviceAddress { get; }
        string name { get; }
        string model { get; }
        string manufacturer { get; }
        string modelNumber { get; }
        string serialNumber { get; }
        DCDeviceType type { get; }
        DCWFDInfoElement DCWFDInfo { get; }
        long StartTime { get; }
        long LastTime { get; }
        List<System.Net.NetworkInformation.PhysicalAddress> networkAddresses { get; }
        PhysicalAddress HostAddress { get; }
        PhysicalAddress HostNetworkAddress { get; }
        bool isNetworkHost { get; }
        string networkSSID { get; }
        bool configMethodSupportStaticPin { get; }
        bool configMethodSupportPBC { get; }
        bool configMethodSupportDisplayPin { get; }
        bool configMethodSupportEnterPin { get; }
        System.Collections.ObjectModel.ReadOnlyObservableCollection<string> UpnpServices { get; }
    }
    public interface DCNetwork
    {
        DCSsid ssid { get; }
        byte[] bssid { get; }
        bool securityEnabled { get; }
        DCAuthMethod authentication { get; }
        DCEncryptionMethod encryption { get; }
        ValueType signal { get; }
        DCWirelessBand band { get; }
        uint channel { get; }
        double[] rates_mbps { get; }
        bool wpsEnabled { get; }
        DCNetworkType type { get; }
        bool athSuperG { get; }
        bool athXR { get; }
        bool wpa { get; }
        bool dot11n { get; }
    }
    public enum DCDevicePropertyMethod : int
    {
        DC_UnknownMethod = 7,
        DC_P2PDiscovery = 6,
        DC_BonjourBrowser = 5,
        DC_AllFDDiscovery = 4,
        DC_NetBiosDiscovery = 3,
        DC_WSDDiscovery = 2,
        DC_SSDPDiscovery = 1,
        DC_WNETSharedFolder = 0,
    }
    public enum DCSignalStrength : int
    {
        DC_Signal_Excellant = 4,
        DC_Signal_Strong = 3,
        DC_Signal_Good = 2,
        DC_Signal_Weak = 1,
        DC_Signal_None = 0,
    }
    public enum DCEapType
    {
        DC_TTLS = 7,
        DC_EapSim = 6,
        DC_CiscoPeapGTC = 5,
        DC_CiscoFast = 4,
        DC_CiscoLeap = 3,
        DC_TLS = 2,
        DC_PeapMSChap = 1,
        DC_EapUnknown = 0,
    }
    public enum DCPowerSetting
    {
        DC_Power_Saving_High = 3,
        DC_Power_Saving_Low = 2,
        DC_Power_Saving_None = 1,
        DC_Power_Saving_Unknown = 0,
    }
    public enum DCPreamble
    {
        DC_SHORT_Preamble = 1,
        DC_LONG_SHORT_Preamble = 0,
    }
    public enum DCEncryptionMethod
    {
        DC_Encrypt_Tkip = 5,
        DC_Encrypt_AES = 4,
        DC_Encrypt_WEP104 = 3,
        DC_Encrypt_WEP40 = 2,
        DC_Encrypt_None = 1,
        DC_Encrypt_Unknown = 0,
    }
    public class DCP2PProvDiscRequest : DCP2PConnectionRequest
    {
        public string _pin;
    }


    public enum DCHostServiceType
    {
        ICS_SERVICE = 3,
        FILESHARING_SERVICE = 2,
        DHCP_SERVICE = 1,
        ALL_SERVICE = 0,
    }

    public enum DCNetworkType
    {
        DC_AdHoc = 1,
        DC_Infrastructure = 0,
    }
    public enum DCMode
    {
        DC_P2P_GO = 6,
        DC_P2P_Client = 5,
        DC_P2P_InActive = 4,
        DC_Dual = 3,
        DC_Client = 2,
        DC_Host = 1,
        DC_Disabled = 0,
    }
    public enum DCWirelessBand
    {
        DC_DOT11GN = 7,
        DC_DOT11AN = 6,
        DC_DOT11BG = 5,
        DC_DOT11N = 4,
        DC_DOT11G = 3,
        DC_DOT11B = 2,
        DC_DOT11A = 1,
        DC_DOT11_Unknown = 0,
    }
    public enum DCP2PDevicePasswordType
    {
        EnterPin = 11,
        ShowPin = 10,
        Registra = 5,
        ReKey = 3,
        PBC = 4,
        Machine = 2,
        Unknown = 0,
        User = 1
    }
    public enum DCKeyType
    {
        HEX = 1,
        ASCII = 0,
    }
    public delegate void DCEventHandler(object sender, DCEventArgs e);
    public enum DCEventType
    {
        // driver events that WiFiDirectApplication's handler names and this layer doesn't raise
        DCEVENT_TYPE_AP_CONNECTING = 700,
        DCEVENT_TYPE_AP_CONNECT_FAILED = 701,
        DCEVENT_TYPE_AP_DETECTED_BEACON_MISS = 702,
        DCEVENT_TYPE_AP_RECONNECTING = 703,
        DCEVENT_TYPE_AP_STA_REJECTED = 704,
        DCEVENT_TYPE_DRIVER_INIT_SUCCESS = 705,
        DCEVENT_TYPE_FORCED_DISCONNECTED = 706,
        DCEVENT_TYPE_P2PAP_CTX = 707,
        DCEVENT_TYPE_P2PCC_CTX = 708,
        DCEVENT_TYPE_P2P_FIND_TIMEOUT = 709,
        DCEVENT_TYPE_P2P_GO_NEG_REQUEST_REJECTED = 710,
        DCEVENT_TYPE_P2P_GO_NEG_REQUEST_TIMEOUT = 711,
        DCEVENT_TYPE_P2P_INVITATION_RESPONSE_RX = 712,
        DCEVENT_TYPE_P2P_LINK_DOWN = 713,
        DCEVENT_TYPE_P2P_LINK_UP = 714,
        DCEVENT_TYPE_P2P_PROV_DISC_FAILURE = 715,
        DCEVENT_TYPE_P2P_PROV_DISC_SHOW_PIN_RESP = 716,
        DCEVENT_TYPE_P2P_REVOKE_SEC_CLASS = 717,
        DCEVENT_TYPE_STA_DETECTED_BEACON_MISS = 718,
        DCEVENT_TYPE_STA_NETWORK_NOT_FOUND = 719,
        DCEVENT_TYPE_STA_RECONNECTING = 720,

        // P2P mode switches that P2PUIMain's handlers name and this layer doesn't raise
        DC_Event_P2P_Enabled = 800,
        DC_Event_P2P_Disabled = 801,
        DC_Event_P2P_Enable_Fail = 802,

        //p2p connection and service discovery
        DC_Event_P2P_Service_Discovered = 605,
        DC_Event_Device_Server_IP_Found = 604,
        DC_Event_Device_IP_Found = 603,
        DC_Event_P2P_Device_NetworkShare_Found = 602,
        DC_Event_P2P_Device_Property_Found = 601,
        DC_Event_P2P_Device_Discovered = 600,
        DC_Event_P2P_Invite_PersistedGroup = 512,
        DC_Event_P2P_INVITATION_RESULT = 511,
        DC_Event_P2P_INVITATION_RECEIVED = 510,
        DC_Event_P2P_PROV_DISC_PBC_RESP = 509,
        DC_Event_P2P_PROV_DISC_PBC_REQ = 508,
        DC_Event_P2P_PROV_DISC_ENTER_PIN = 507,
        DC_Event_P2P_PROV_DISC_SHOW_PIN = 506,
        DC_Event_P2P_GROUP_REMOVED = 505,
        DC_Event_P2P_GROUP_STARTED_Client = 504,
        DC_Event_P2P_GROUP_STARTED_GO = 503,
        DC_Event_P2P_Connection_FAILURE = 502,
        DC_Event_P2P_Connection_SUCCESS = 501,
        DC_Event_P2P_Connection_Request = 500,

        //wlan adapter and profile
        DC_Event_DirectDiscover_STA = 406,
        DC_Event_AdapterLimit = 405,
        DC_Event_WlanSystemFault = 404,
        DC_Event_AdapterFault = 403,
        DC_Event_AdapterRemove = 402,
        DC_Event_AdapterArrival = 401,
        DC_Event_Adapter = 400,


        //wps connection event
        DC_Event_WPS_Fail_PBC_Overlap = 308,
        DC_Event_WPS_ProfileCreated = 307,
        DC_Event_WPS_DeviceEnrolled = 306,
        DC_Event_WPS_Busy = 305,
        DC_Event_WPS_Success = 304,
        DC_Event_WPS_Error = 303,
        DC_Event_WPS_Stop = 302,
        DC_Event_WPS_Start = 301,
        DC_Event_WPS_Timeout = 300,

        // configuration event
        DC_Event_Profile_Change = 205,

        // auto connection: scan, conn
        DC_Event_Auto_Connection_Fail = 204,
        DC_Event_Auto_Connection_Complete = 203,
        DC_Event_Auto_Connection_Start = 202,
        DC_Event_Auto_Scan_Fail = 201,
        DC_Event_Auto_Scan_Complete = 200,

        // key negotiation, conn
        DC_Event_SignalChange = 107,
        DC_Event_RadioStateChange = 106,
        DC_Event_DisconnectedFromNetwork = 105,
        DC_Event_Disconnecting = 104,
        DC_Event_ConnectedToNetwork = 103,
        DC_Event_Authenticating = 102,
        DC_Event_AssociatedToNetwork = 101,
        DC_Event_Associating = 100,

        DC_Event_HostDown = 5,
        DC_Event_HostUp = 4,
        DC_Event_DeviceAuthenticated = 3,
        DC_Event_DeviceLeft = 2,
        DC_Event_DeviceAssociating = 1,
        DC_Event_None = 0,
    }
    public enum DCDeviceType
    {

        /// <summary>
        /// A device found by UPnP, labelled by its services rather than its type.
        /// </summary>
        DC_UPnP = 17,
        DC_DeviceTypeInvalid = 16,
        DC_DirectDisplay = 15,
        DC_NetworkInfrastructure = 14,
        DC_Storage = 13,
        DC_InputDevice = 12,
        DC_Display = 11,
        DC_MFD = 10,
        DC_Printer = 9,
        DC_Camera = 8,
        DC_Mp3Player = 7,
        /// <summary>
        /// Synonym for DC_Mp3Player.
        /// </summary>
        DC_IPod = 7,
        DC_GameConsole = 6,
        /// <summary>
        /// Synonym for DC_GameConsole.
        /// </summary>
        DC_Xbox = 6,
        DC_SmartPhone = 5,
        DC_Handheld = 4,
        DC_Notebook = 3,
        DC_DeskTop = 2,
        DC_MediaDevice = 1,
        DC_DeviceUnknown = 0
    }
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IBroadCastEvents
    {
        [DispId(1)]
        void BroadcastEvent(object sender, DCEventArgs e);
    }
    public enum DCRadioState
    {
        DC_Radio_On = 2,
        DC_Radio_Off = 1,
        DC_Radio_Unknown = 0,
    }
    public interface DCHostVInterface : System.ComponentModel.INotifyPropertyChanged
    {
        bool EnableHostDhcpServer(bool enable, DCHostProfile hostProfile);
        DHCPServerState DhcpState();
        bool EnableHostHttpServer(bool enable, DCHostProfile hostProfile);
        bool EnableHostICSServer(bool enable, DCHostProfile hostProfile);
        bool IsHostHttpServerRunning();
        bool ReconfigHostServices(DCHostProfile p, DCHostServiceType t);
        string GetVirtualMacAddress();
        DCDevice[] GetDeviceList();
        System.Collections.ObjectModel.ReadOnlyObservableCollection<DCDevice> neighbors { get; }
        int GetNumofDevices();
        DCMode p2pMode { get; }
        DCHostProfile p2pProfile { get; }
        bool persisted { get; set; }
        void RefreshDeviceListProperties(DCDevicePropertyMethod m);
        void StartWPSPinMode(string pin, PhysicalAddress bssid);
        void StartWPSPinMode(string pin);
        string StartWPSPinModeGeneratePin();
        string StartWPSPinModeGeneratePin(PhysicalAddress bssid);
        void StartWPSPushButtonMode(PhysicalAddress bssid);
        void StartWPSPushButtonMode();
        bool CancelWPSProcess();
        void Disconnect(DCDevice device);
        void DisconnectNetwork();
        bool SaveDeviceNetworkInfo(DCDevice d);
        string hostSSID { get; }
        string hostBSSID { get; }
        DCWirelessBand hostBand { get; }
        uint hostChannel { get; }
    }
    public enum DCProfileUserType
    {
        DC_Temp = 3,
        DC_PerUser = 2,
        DC_GroupPolicy = 1,
        DC_AllUser = 0,
    }

    public enum DHCPServerState : int
    {
        Disabled = 0x00000000,
        Failed = 0x00000003,
        Suspended = 0x00000002,
        Running = 0x00000001,
    }
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IWlanEvents
    {
        [DispId(1)]
        void ProcessEvent(object sender, DCEventArgs e);
    }
    public enum WPSMethod
    {
        WPS_PIN_KEYPAD = 2,
        WPS_PIN_DISPLAY = 1,
        WPS_PBC = 0
    }

    public interface DCP2PVInterface
    {
        // Methods
        void StartDiscovery();
        void StartDiscovery(uint timeoutSec, DCP2PVInterface.P2PDiscoveryType type);
        bool EnableServiceDiscovery(DCP2PVInterface.P2PServiceType type, string service);
        bool AddP2PService(DCP2PVInterface.P2PServiceType type, string service, string query);
        bool AddP2PService(DCP2PVInterface.P2PServiceType type, string service);
        bool QueryDeviceService(DCP2PDevice device, DCP2PVInterface.P2PServiceType type, string service);
        bool RemoveP2PService(DCP2PVInterface.P2PServiceType type, string service);
        void ConnectPeer(DCP2PDevice peer);
        string ConnectPeerUsingRandomPin(DCP2PDevice peer);
        void ConnectPeerUsingPeerPin(DCP2PDevice peer, string pin);
        void ConnectPeerUsingMyPin(DCP2PDevice peer, string pin);
        void JoinPeerGroup(DCP2PDevice peer, string pin);
        void JoinPeerGroup(DCP2PDevice peer);
        string JoinPeerGroupUsingRandomPin(DCP2PDevice peer);
        DCP2PDevice GetPeerInfo(PhysicalAddress mac);
        DCP2PDevice[] GetPeerList();
        void StopDiscovery();
        void CancelConnecting();
        void StartNewGroup(bool persistent, int freq);
        void StartNewGroup(bool persistent);
        bool StartPersistedGroup(P2PProfile myProfile);
        bool StartPersistedGroup(string name, int freq);
        bool StartPersistedGroup(string groupName);
        bool StartPersistedGroup();
        void EnableHT40Mode(bool enable);
        bool P2PConfigUpdate(DCP2PConfig config);
        void StartListen(uint timeoutSec);
        void StartListen();
        bool InvitePeer(DCP2PDevice peer);
        void SendP2PDiscProvRequest(PhysicalAddress peerAddr, WPSMethod method);
        void RejectP2PConnection(DCP2PDevice peer);
        P2PProfile Reconnect(DCRawDevice d);
        P2PProfile Reconnect(DCP2PDevice peer);
        P2PProfile AcceptReconnect(DCP2PDevice peer);
        bool IsReconnectable(DCRawDevice d);
        string IsReconnectable(DCP2PDevice peer);
        bool RemoveReconnectable(DCRawDevice peer);
        void CancelPendingConntionRequest();
        List<PhysicalAddress> GetReconnectableDevices();
        // Properties
        ReadOnlyObservableCollection<DCP2PDevice> peers { get; }
        // Nested Types
        public enum P2PConnectionResult
        {
            UserRejected = 12,
            IncompatibleProvision = 11,
            GOIntentConflict = 10,
            UnknownGroup = 9,
            NoCommonChannel = 8,
            UnknownError = 7,
            ProtocolError = 6,
            UnableToConnect = 5,
            InvalidParameter = 4,
            ReachedLimit = 3,
            Incompatible = 2,
            RequestSent = 1,
            Success = 0,
            InternalFailure = -1
        }
        public enum P2PDiscoveryType
        {
            Progressive = 2,
            Social = 1,
            Full = 0
        }
        public enum P2PInvitationResult
        {
            UnknownError = 100,
            UnknownGroup = 8,
            InvitationAccepted = 1,
            InvitationSent = 0,
            InvitationFailed = -1
        }

        public enum P2PReconnectAction
        {
            RejectReconnect = 2,
            AcceptReconnect = 1,
            RequestToReconnect = 0
        }

        public enum P2PServiceType
        {
            Service_All = 3,
            Service_DnsSD = 2,
            Service_Upnp = 1,
            Service_None = 0
        }
    }
}
namespace DCWlanProfile
{
    [Serializable]
    [GeneratedCode("xsd", "2.0.50727.42")]
    [XmlType(AnonymousType = true, Namespace = "http://www.microsoft.com/networking/WLAN/profile/v1")]
    public enum WLANProfileConnectionMode
    {
        auto = 0,
        manual = 1,
    }
    [Serializable]
    [GeneratedCode("xsd", "2.0.50727.42")]
    [XmlType(AnonymousType = true, Namespace = "http://www.microsoft.com/networking/WLAN/profile/v1")]
    public enum WLANProfileConnectionType
    {
        IBSS = 0,
        ESS = 1,
    }
    [Serializable]
    [GeneratedCode("xsd", "2.0.50727.42")]
    [XmlType(AnonymousType = true, Namespace = "http://www.microsoft.com/networking/WLAN/profile/v1")]
    public enum WLANProfileMSMConnectivityPhyType
    {
        a = 0,
        b = 1,
        g = 2,
        n = 3,
    }
    [Serializable]
    [GeneratedCode("xsd", "2.0.50727.42")]
    [XmlType(AnonymousType = true, Namespace = "http://www.microsoft.com/networking/WLAN/profile/v1")]
    public enum WLANProfileMSMSecurityAuthEncryptionAuthentication
    {
        open = 0,
        shared = 1,
        WPA = 2,
        WPAPSK = 3,
        WPA2 = 4,
        WPA2PSK = 5,
    }
    [Serializable]
    [GeneratedCode("xsd", "2.0.50727.42")]
    [XmlType(AnonymousType = true, Namespace = "http://www.microsoft.com/networking/WLAN/profile/v1")]
    public enum WLANProfileMSMSecurityAuthEncryptionEncryption
    {
        none = 0,
        WEP = 1,
        TKIP = 2,
        AES = 3,
    }
    [Serializable]
    [GeneratedCode("xsd", "2.0.50727.42")]
    [XmlType(AnonymousType = true, Namespace = "http://www.microsoft.com/networking/WLAN/profile/v1")]
    public enum WLANProfileMSMSecurityOneXAuthMode
    {
        machineOrUser = 0,
        machine = 1,
        user = 2,
        guest = 3,
    }
    [Serializable]
    [GeneratedCode("xsd", "2.0.50727.42")]
    [XmlType(AnonymousType = true, Namespace = "http://www.microsoft.com/networking/WLAN/profile/v1")]
    public enum WLANProfileMSMSecurityOneXAuthPeriod
    {
        [XmlEnum("1")]
        Item1 = 0,
        [XmlEnum("3600")]
        Item3600 = 1,
    }
    [Serializable]
    [GeneratedCode("xsd", "2.0.50727.42")]
    [XmlType(AnonymousType = true, Namespace = "http://www.microsoft.com/networking/WLAN/profile/v1")]
    public enum WLANProfileMSMSecurityOneXHeldPeriod
    {
        [XmlEnum("1")]
        Item1 = 0,
        [XmlEnum("3600")]
        Item3600 = 1,
    }
    [Serializable]
    [GeneratedCode("xsd", "2.0.50727.42")]
    [XmlType(AnonymousType = true, Namespace = "http://www.microsoft.com/networking/WLAN/profile/v1")]
    public enum WLANProfileMSMSecurityOneXMaxAuthFailures
    {
        [XmlEnum("1")]
        Item1 = 0,
        [XmlEnum("100")]
        Item100 = 1,
    }
    [Serializable]
    [GeneratedCode("xsd", "2.0.50727.42")]
    [XmlType(AnonymousType = true, Namespace = "http://www.microsoft.com/networking/WLAN/profile/v1")]
    public enum WLANProfileMSMSecurityOneXMaxStart
    {
        [XmlEnum("1")]
        Item1 = 0,
        [XmlEnum("100")]
        Item100 = 1,
    }
    [Serializable]
    [GeneratedCode("xsd", "2.0.50727.42")]
    [XmlType(AnonymousType = true, Namespace = "http://www.microsoft.com/networking/WLAN/profile/v1")]
    public enum WLANProfileMSMSecurityOneXSingleSignOnMaxDelay
    {
        [XmlEnum("0")]
        Item0 = 0,
        [XmlEnum("120")]
        Item120 = 1,
    }
    [Serializable]
    [GeneratedCode("xsd", "2.0.50727.42")]
    [XmlType(AnonymousType = true, Namespace = "http://www.microsoft.com/networking/WLAN/profile/v1")]
    public enum WLANProfileMSMSecurityOneXSingleSignOnType
    {
        preLogon = 0,
        postLogon = 1,
    }
    [Serializable]
    [GeneratedCode("xsd", "2.0.50727.42")]
    [XmlType(AnonymousType = true, Namespace = "http://www.microsoft.com/networking/WLAN/profile/v1")]
    public enum WLANProfileMSMSecurityOneXStartPeriod
    {
        [XmlEnum("1")]
        Item1 = 0,
        [XmlEnum("3600")]
        Item3600 = 1,
    }
    [Serializable]
    [GeneratedCode("xsd", "2.0.50727.42")]
    [XmlType(AnonymousType = true, Namespace = "http://www.microsoft.com/networking/WLAN/profile/v1")]
    public enum WLANProfileMSMSecurityOneXSupplicantMode
    {
        inhibitTransmission = 0,
        includeLearning = 1,
        compliant = 2,
    }
    [Serializable]
    [GeneratedCode("xsd", "2.0.50727.42")]
    [XmlType(AnonymousType = true, Namespace = "http://www.microsoft.com/networking/WLAN/profile/v1")]
    public enum WLANProfileMSMSecurityPMKCacheMode
    {
        disabled = 0,
        enabled = 1,
    }
    [Serializable]
    [GeneratedCode("xsd", "2.0.50727.42")]
    [XmlType(AnonymousType = true, Namespace = "http://www.microsoft.com/networking/WLAN/profile/v1")]
    public enum WLANProfileMSMSecurityPreAuthMode
    {
        disabled = 0,
        enabled = 1,
    }
    [Serializable]
    [GeneratedCode("xsd", "2.0.50727.42")]
    [XmlType(AnonymousType = true, Namespace = "http://www.microsoft.com/networking/WLAN/profile/v1")]
    public enum WLANProfileMSMSecuritySharedKeyKeyType
    {
        networkKey = 0,
        passPhrase = 1,
    }
}
