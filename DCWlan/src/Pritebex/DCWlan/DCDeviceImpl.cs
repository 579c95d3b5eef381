/*
 * Turns station entries and supplicant peer records into the DCDevice and DCP2PDevice objects that
 * callers see. DCDeviceImpl starts from a MAC address or a station entry and keeps first-seen and
 * last-seen ticks. It raises PropertyChanged when its IP address or linked P2P peer changes, and
 * takes its friendly name and type from that peer when one is set. DCP2PDeviceImpl copies a peer
 * record, parses its Wi-Fi Display hex with DCWFDInfoElement.Parse, and derives its device type
 * from that or from the primary device type string. Peers compare equal by device address.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Net;
using System.Net.NetworkInformation;
using Pritebex.DCWiFiDisplay;

namespace Pritebex.DCWlan
{
    /// <summary>A device of our network, from its station entry or from its MAC address.</summary>
    internal class DCDeviceImpl : DCDevice
    {
        private PhysicalAddress _mac;
        private string _name;
        private IPAddress _ip;
        private uint _aid;
        private long _startTime, _lastTime;
        private DCP2PDevice _p2pDevice;
        internal ObservableCollection<DCDeviceProperties> _properties = new ObservableCollection<DCDeviceProperties>();
        private ReadOnlyObservableCollection<DCDeviceProperties> _rproperties;
        private List<string> _sharedFolders = new List<string>();

        /// <summary>
        /// The address constructor runs first and sets the MAC, timestamps and collection view. The
        /// station's name, IP and AID then replace the defaults.
        /// </summary>
        public DCDeviceImpl(WlanSta s)
            : this(s.macAddress)
        {
            _name = s.name;
            _ip = s.ipAddress;
            _aid = s.AID;
        }

        public DCDeviceImpl(PhysicalAddress a)
        {
            _mac = a;
            // Defaults to the address's hex string, which has no separators (for example
            // "001122AABBCC").
            _name = a.ToString();
            // Ticks from local time, in 100-nanosecond units; Update refreshes only the last-seen
            // value.
            _startTime = _lastTime = DateTime.Now.Ticks;
            // A read-only view over the same collection, so items added to _properties show
            // through properties.
            _rproperties = new ReadOnlyObservableCollection<DCDeviceProperties>(_properties);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            // Copies the handler first, so a subscriber removed after the null check cannot leave
            // a null delegate to call.
            PropertyChangedEventHandler h = PropertyChanged;
            if (h != null) h(this, new PropertyChangedEventArgs(name));
        }

        public PhysicalAddress macAddress { get { return _mac; } }
        public string name { get { return _name; } }
        /// <summary>
        /// Prefers the linked peer's name when it is non-empty, else the stored name.
        /// </summary>
        public string friendlyName { get { return _p2pDevice != null && !string.IsNullOrEmpty(_p2pDevice.name) ? _p2pDevice.name : _name; } }
        public IPAddress ipAddress { get { return _ip; } }
        public IPAddress ip6Address { get { return null; } }
        public DCDeviceType type { get { return _p2pDevice != null ? _p2pDevice.type : DCDeviceType.DC_DeviceUnknown; } }
        public long StartTime { get { return _startTime; } }
        public long LastTime { get { return _lastTime; } }
        public uint AID { get { return _aid; } }
        public ReadOnlyObservableCollection<DCDeviceProperties> properties { get { return _rproperties; } }
        public List<string> sharedFolders { get { return _sharedFolders; } }
        /// <summary>
        /// True only once an IP address is known.
        /// </summary>
        public bool browsable { get { return _ip != null; } }

        public DCP2PDevice p2pDevice
        {
            get { return _p2pDevice; }
            // Raises friendlyName as well, because that value depends on the linked peer.
            internal set { _p2pDevice = value; OnPropertyChanged("p2pDevice"); OnPropertyChanged("friendlyName"); }
        }

        public string Description { get { return friendlyName; } }
        public PhysicalAddress Address { get { return _mac; } }
        public DCDeviceType Category { get { return type; } }

        /// <summary>Takes the newer station data of the same device.</summary>
        internal void Update(WlanSta s)
        {
            // The last-seen time is always refreshed. The IP is replaced, and the change raised,
            // only for a non-null address that differs, so a station entry without an IP never
            // clears a known one.
            _lastTime = DateTime.Now.Ticks;
            if (s.ipAddress != null && !s.ipAddress.Equals(_ip)) { _ip = s.ipAddress; OnPropertyChanged("ipAddress"); }
        }
    }

    /// <summary>A P2P peer, from the supplicant's peer record or from its address alone.</summary>
    internal class DCP2PDeviceImpl : DCP2PDevice
    {
        private PhysicalAddress _addr;
        /// <summary>
        /// Stays None when the record has no interface address.
        /// </summary>
        private PhysicalAddress _intfAddr = PhysicalAddress.None;
        private string _name = "", _model = "", _manufacturer = "", _modelNumber = "", _serialNumber = "", _ssid = "";
        private string _priDevType = "";
        private ushort _configMethods;
        private byte _groupCapab;
        private DCWFDInfoElement _wfd;
        private long _startTime, _lastTime;
        internal ObservableCollection<string> _upnpServices = new ObservableCollection<string>();
        private ReadOnlyObservableCollection<string> _rupnp;

        public DCP2PDeviceImpl(PhysicalAddress a)
        {
            _addr = a;
            _startTime = _lastTime = DateTime.Now.Ticks;
            _rupnp = new ReadOnlyObservableCollection<string>(_upnpServices);
        }

        public DCP2PDeviceImpl(DCWpaSupplicantLib.tag_p2p_device d)
            : this(new PhysicalAddress(d.p2p_device_addr ?? d.interface_addr))
        {
            if (d.interface_addr != null) _intfAddr = new PhysicalAddress(d.interface_addr);
            // Null strings become empty, so these getters never return null.
            _name = d.device_name ?? "";
            _model = d.model_name ?? "";
            _manufacturer = d.manufacturer ?? "";
            _modelNumber = d.model_number ?? "";
            _serialNumber = d.serial_number ?? "";
            _priDevType = d.pri_dev_type ?? "";
            _ssid = d.group_ssid ?? "";
            _configMethods = d.config_methods;
            _groupCapab = d.group_capab;
            // Null when the peer sent no Wi-Fi Display hex.
            _wfd = DCWFDInfoElement.Parse(d.wfd_subelems);
        }

        public override bool Equals(object obj)
        {
            // Matches any DCRawDevice with an equal Address. GetHashCode uses the same address,
            // keeping hashed collections consistent.
            DCRawDevice d = obj as DCRawDevice;
            return d != null && _addr.Equals(d.Address);
        }

        public override int GetHashCode() { return _addr.GetHashCode(); }

        public override string ToString() { return _addr.ToString(); }

        public PhysicalAddress p2pDeviceAddress { get { return _addr; } }
        public string name { get { return _name; } }
        public string model { get { return _model; } }
        public string manufacturer { get { return _manufacturer; } }
        public string modelNumber { get { return _modelNumber; } }
        public string serialNumber { get { return _serialNumber; } }
        public DCWFDInfoElement DCWFDInfo { get { return _wfd; } }
        public long StartTime { get { return _startTime; } }
        public long LastTime { get { return _lastTime; } }
        /// <summary>
        /// A new one-entry list on every call; the entry is None when no interface address was
        /// known.
        /// </summary>
        public List<PhysicalAddress> networkAddresses { get { return new List<PhysicalAddress> { _intfAddr }; } }
        /// <summary>Group capability bit 0: the peer owns a group.</summary>
        public bool isNetworkHost { get { return (_groupCapab & 0x01) != 0; } }
        /// <summary>
        /// Both host addresses are None unless group capability bit 0 is set.
        /// </summary>
        public PhysicalAddress HostAddress { get { return isNetworkHost ? _addr : PhysicalAddress.None; } }
        public PhysicalAddress HostNetworkAddress { get { return isNetworkHost ? _intfAddr : PhysicalAddress.None; } }
        public string networkSSID { get { return _ssid; } }
        /// <summary>
        /// The static PIN check uses the Label method bit.
        /// </summary>
        public bool configMethodSupportStaticPin { get { return (_configMethods & (int)DCConfigurationMethod.Label) != 0; } }
        public bool configMethodSupportPBC { get { return (_configMethods & (int)DCConfigurationMethod.PushButton) != 0; } }
        public bool configMethodSupportDisplayPin { get { return (_configMethods & (int)DCConfigurationMethod.Display) != 0; } }
        public bool configMethodSupportEnterPin { get { return (_configMethods & (int)DCConfigurationMethod.Keypad) != 0; } }
        public ReadOnlyObservableCollection<string> UpnpServices { get { return _rupnp; } }
        public string Description { get { return _name; } }
        public PhysicalAddress Address { get { return _addr; } }
        public DCDeviceType Category { get { return type; } }

        /// <summary>
        /// From the primary device type "category-OUI-subcategory" (WPS categories); a peer with
        /// Wi-Fi Display information is a direct display.
        /// </summary>
        public DCDeviceType type
        {
            get
            {
                // Wi-Fi Display information takes precedence over the primary device type.
                if (_wfd != null) return DCDeviceType.DC_DirectDisplay;
                // Example: "1-0050F204-5" splits into category 1 and subcategory 5, which gives
                // DC_Notebook.
                string[] p = _priDevType.Split('-');
                int cat, sub = 0;
                // An empty or non-numeric category, such as from the default "", gives
                // DC_DeviceUnknown.
                if (!int.TryParse(p[0], out cat)) return DCDeviceType.DC_DeviceUnknown;
                // A missing or non-numeric subcategory leaves sub at 0.
                if (p.Length > 2) int.TryParse(p[2], out sub);
                switch (cat)
                {
                    // Category 1 is a notebook for subcategory 5 or 8, and a desktop for any
                    // other.
                    case 1: return (sub == 5 || sub == 8) ? DCDeviceType.DC_Notebook : DCDeviceType.DC_DeskTop;
                    case 2: return DCDeviceType.DC_InputDevice;
                    // Category 3 is a multifunction device for subcategory 5, and a printer
                    // otherwise.
                    case 3: return sub == 5 ? DCDeviceType.DC_MFD : DCDeviceType.DC_Printer;
                    case 4: return DCDeviceType.DC_Camera;
                    case 5: return DCDeviceType.DC_Storage;
                    case 6: return DCDeviceType.DC_NetworkInfrastructure;
                    case 7: return DCDeviceType.DC_Display;
                    case 8: return DCDeviceType.DC_MediaDevice;
                    case 9: return DCDeviceType.DC_GameConsole;
                    case 10: return DCDeviceType.DC_SmartPhone;
                    default: return DCDeviceType.DC_DeviceUnknown;
                }
            }
        }
    }
}
