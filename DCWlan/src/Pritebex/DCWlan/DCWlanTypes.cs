/*
 * Data types passed between the wireless layer and its callers. Event arguments carry an event
 * type and an object, and adapter events also carry the adapter's GUID. StringWlanError turns a
 * Win32 or wlanapi code into message text, which DCException can carry. Host profile and DHCP
 * settings are shaped for XmlSerializer, with text properties standing in for address types it
 * cannot serialize. The remaining classes are plain records for radios, stations, P2P requests and
 * discovered device properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;
using System.Net.NetworkInformation;
using System.Xml.Serialization;

namespace Pritebex.DCWlan
{
    /// <summary>
    /// Carries an event's type and its object; the text form is taken once, at construction.
    /// </summary>
    public class DCEventArgs : EventArgs
    {
        private DCEventType _type;
        private object _eventObj;
        private string _description;

        /// <summary>desc is the event's object; description is its text.</summary>
        public DCEventArgs(DCEventType type, object desc)
        {
            _type = type;
            _eventObj = desc;
            // description is fixed here from desc.ToString(): a null desc gives an empty string,
            // and later changes to the object are not reflected in it.
            _description = (desc == null) ? "" : desc.ToString();
        }

        public DCEventType type { get { return _type; } }
        public object eventObj { get { return _eventObj; } }
        public string description { get { return _description; } }
    }

    public class DCAdapterEventArgs : DCEventArgs
    {
        private Guid _adapterId;

        /// <summary>
        /// Only the type and object of arg are copied, so the base constructor rebuilds description
        /// by calling ToString on the same object again.
        /// </summary>
        public DCAdapterEventArgs(Guid adapterId, DCEventArgs arg)
            : base(arg.type, arg.eventObj)
        {
            _adapterId = adapterId;
        }

        public Guid adapterId { get { return _adapterId; } }
    }

    /// <summary>Text of a Win32 / wlanapi error code.</summary>
    public class StringWlanError
    {
        private uint _code;

        public StringWlanError(uint code) { _code = code; }

        public uint code { get { return _code; } }

        public override string ToString()
        {
            // Win32Exception looks up the system message for the code, and the number is appended
            // in brackets; for example code 5023 yields that code's message followed by " (5023)".
            // The int cast keeps the bit pattern, so codes above int.MaxValue reach the lookup as
            // negative values.
            return new Win32Exception((int)_code).Message + " (" + _code + ")";
        }
    }

    public class DCException : Exception
    {
        public DCException(string message) : base(message) { }
        public DCException(StringWlanError error) : base(error.ToString()) { }
    }

    public class DCSsid
    {
        public string name;
        public DCSsid(string ssid) { name = ssid; }
        public override string ToString() { return name; }
    }

    public class DCRadio
    {
        public DCWirelessBand type;
        public DCRadioState state;
    }

    public class DCAllowedChannels
    {
        public int len;
        public byte[] channel;
    }

    /// <summary>P2P device settings handed to the supplicant.</summary>
    public class DCP2PConfig
    {
        public bool enabled = true;
        public string devName = Environment.MachineName;
        public string manufacturer = "";
        public string model = "";
        public string modelNum = "";
        public string SerialNum = "";
        public WPSMethod wps_method = WPSMethod.WPS_PBC;
        public int go_intent = 7;
        public int listen_channel;
        public int op_channel;
        public int listen_class;
        public int op_class;
        public bool block_multi_conn_req;
    }

    public class DCDhcpSettings
    {
        public bool autoIPAddress = true;
        /// <summary>
        /// IPAddress has no parameterless constructor, so XmlSerializer cannot handle it; the field
        /// is skipped and the subnet goes through subnetText instead.
        /// </summary>
        [XmlIgnore] public IPAddress subnet = IPAddress.Parse("192.168.137.0");
        [XmlIgnore] public IPAddress mask = IPAddress.Parse("255.255.255.0");
        /// <summary>
        /// A null address writes no element; reading an element parses its text, so malformed text
        /// throws while the settings are being deserialized.
        /// </summary>
        [XmlElement("subnet")] public string subnetText { get { return subnet == null ? null : subnet.ToString(); } set { subnet = IPAddress.Parse(value); } }
        [XmlElement("mask")] public string maskText { get { return mask == null ? null : mask.ToString(); } set { mask = IPAddress.Parse(value); } }
    }

    public class DCIcsSettings
    {
        public string wanInterfaceId = "";
    }

    public class DCFileSharingSettings
    {
        public bool enabled;
        public uint port;
        public string folderPath = "";
        public string folderName = "";
        public bool @readonly;
        public string subFolderPathForUpload = "";
        public int maxUploadFileSize;
    }

    /// <summary>The profile of the network this machine hosts (group owner / soft AP).</summary>
    public class DCHostProfile : DCProfile
    {
        public bool hostMode = true;
        [XmlIgnore] public PhysicalAddress bssid = PhysicalAddress.None;
        /// <summary>
        /// bssid is serialized as text: an empty value reads back as PhysicalAddress.None rather
        /// than reaching PhysicalAddress.Parse, and an absent element leaves the None default.
        /// </summary>
        [XmlElement("bssid")] public string bssidText { get { return bssid.ToString(); } set { bssid = string.IsNullOrEmpty(value) ? PhysicalAddress.None : PhysicalAddress.Parse(value); } }
        public DCAPWirelessBand hostapBand;
        public uint hostChannel;
        public DCPreamble hostpreamble;
        public uint hostBeaconInterval;
        public uint hostDTIM;
        public uint hostKeyindex;
        public DCProfileUserType userType;
        /// <summary>
        /// The nested settings objects start non-null, so callers can set their fields directly;
        /// deserialization replaces them with new objects when their elements are present.
        /// </summary>
        public DCP2PConfig p2pSettings = new DCP2PConfig();
        public bool enableDHCP;
        public DCDhcpSettings dhcpSettings = new DCDhcpSettings();
        public bool enableICS;
        public DCIcsSettings icsSettings = new DCIcsSettings();
        public DCFileSharingSettings fileSharingSettings = new DCFileSharingSettings();
    }

    /// <summary>A saved P2P group: its ssid, key, role and group owner address (text form).</summary>
    [Serializable]
    public struct P2PProfile
    {
        public string ssid;
        public string psk;
        public bool goMode;
        public string bssidStr;

        /// <summary>
        /// Flattens a host profile into strings and a bool: the key comes from wpapsk, the role
        /// from hostMode, and the address becomes its text form.
        /// </summary>
        public P2PProfile(DCHostProfile profile)
        {
            ssid = profile.ssid;
            psk = profile.wpapsk;
            goMode = profile.hostMode;
            bssidStr = profile.bssid.ToString();
        }
    }

    public class DCP2PConnectionRequest
    {
        public PhysicalAddress deviceAddr;
        public DCP2PDevicePasswordType connMethod;

        /// <summary>
        /// Gives an empty string when no address is set, so event descriptions built from this
        /// object never see null.
        /// </summary>
        public override string ToString() { return deviceAddr == null ? "" : deviceAddr.ToString(); }
    }

    public class DCP2PServiceDiscResp
    {
        public PhysicalAddress peerAddr;
        public DCP2PVInterface.P2PServiceType serviceType;
        public string serviceDesc;
    }

    /// <summary>A station of our network.</summary>
    public class WlanSta
    {
        public PhysicalAddress macAddress;
        public uint AID;
        public IPAddress ipAddress;
        public string name;

        internal WlanSta(PhysicalAddress mac)
        {
            macAddress = mac;
            // Until a better name is known, the station is named by its MAC address text.
            name = mac.ToString();
        }

        internal WlanSta(DCWpaSupplicantLib.tag_sta_info s)
            : this(new PhysicalAddress(s.addr))
        {
            AID = s.aid;
            // The address is taken only when exactly four bytes are present, so any other length
            // leaves ipAddress null.
            if (s.ip_addr != null && s.ip_addr.Length == 4) ipAddress = new IPAddress(s.ip_addr);
            // A device name replaces the MAC-based name only when it is non-empty.
            if (!string.IsNullOrEmpty(s.device_name)) name = s.device_name;
        }
    }

    /// <summary>What one discovery method learnt about a device.</summary>
    public class DCDeviceProperties
    {
        public string category;
        public DCDevicePropertyMethod method;
        public string friendlyName;
        public string name;
        public string deviceModel;
        public string manufacturer;
        public string uuid;
        public Uri deviceUri;
    }
}
