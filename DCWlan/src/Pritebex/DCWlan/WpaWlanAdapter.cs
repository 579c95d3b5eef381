/*
 * Drives a supplicant-backed wireless adapter for station connects, Wi-Fi Direct peers, groups and
 * services, and Wi-Fi Display elements. UsingP2PInterface starts the supplicant on an existing
 * _wpaAdapter. In P2P mode it also creates _peers and loads the saved groups, so the peer, group
 * and reconnect methods depend on it having run. Many methods forward one call to _wpaAdapter, log
 * exceptions to NativeWifi.traceSrc and return a default, while the connect and join paths throw
 * DCException. Saved groups and the peer-to-group map persist per interface GUID and are
 * re-registered at load. Peer addresses are often matched ignoring their first hex digit.
 */
using System;
using System.Security.Cryptography;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Net.NetworkInformation;
using System.Text;

namespace Pritebex.DCWlan
{
    partial class WpaWlanAdapter : WlanAdapter, DCP2PVInterface, DCWiFiDisplay.DCWFDInterface
    {
        /// <summary>
        /// Set from the supplicant start result in UsingP2PInterface. A failed start, a failed P2P
        /// device configuration and ReleaseSupplicant each clear it, and UsingP2PInterface returns
        /// its value.
        /// </summary>
        public bool _wpa_supplicant_running = false;

        private static Guid _wpa_adapter_id = new Guid();

        private DCWpaSupplicantLib.WpaAdapterClass _wpaAdapter;

        /// <summary>
        /// Static, so one flag is shared by every adapter instance. DisconnectNetwork,
        /// CancelConnecting, RejectP2PConnection, CancelPendingConntionRequest and _ConnectPeer
        /// each clear it.
        /// </summary>
        private static bool _pendingConnectionReq = false;

        // true for p2p adapter, false otherwise
        private bool _p2pMode = false;

        /// <summary>
        /// Supplies EnableTrace and the WpaCtlEvent and WpaTraceEvent sources. ReleaseSupplicant
        /// detaches _eventHandler and _traceEventHandler from it before disposing it.
        /// </summary>
        private DCWpaSupplicantLib.DCWpaCtlMsgClass _wpaCtl;

        private DCWpaSupplicantLib._IDCWpaCtlMsgEvents_WpaCtlEventEventHandler _eventHandler;

        private DCWpaSupplicantLib._IDCWpaCtlMsgEvents_WpaTraceEventEventHandler _traceEventHandler;

        /// <summary>
        /// This device's own P2P address, read from the supplicant once P2P configuration succeeds,
        /// and PhysicalAddress.None otherwise. UpdateP2PPeerList and GetPeerList use it to keep
        /// this device out of the peer lists.
        /// </summary>
        private PhysicalAddress _p2p_dev_addr;

        /// <summary>
        /// Created only when UsingP2PInterface succeeds in P2P mode. StartDiscovery empties it and
        /// UpdateP2PPeerList fills it from discovery events.
        /// </summary>
        private ObservableCollection<DCP2PDevice> _peers;

        /// <summary>
        /// Read-only view over _peers, exposed through the peers property, so callers see every
        /// change but cannot edit the list.
        /// </summary>
        private ReadOnlyObservableCollection<DCP2PDevice> _rpeers;

        /// <summary>
        /// Saved persistent groups keyed by host profile name. Only _LoadP2pProfiles assigns it,
        /// and it creates an empty dictionary when loading fails.
        /// </summary>
        private Dictionary<string, P2PProfile> _p2pProfiles;

        /// <summary>
        /// Maps a peer address string, as produced by PhysicalAddress.ToString (twelve hex digits
        /// without separators), to the key of its group in _p2pProfiles. Several devices can point
        /// to one profile name.
        /// </summary>
        private Dictionary<string, string> _p2pDeviceProfileNames;

        /// <summary>
        /// Static flag written by BlockMultipleConnecReq and shared by all instances.
        /// </summary>
        private static bool block_multi_conn_req = false;

        /// <summary>
        /// Handle returned by the last EnableServiceDiscovery query, or -1 when none is
        /// outstanding. The next EnableServiceDiscovery call cancels a stored handle before issuing
        /// a new query.
        /// </summary>
        private int _pendingServiceDiscReq = -1;

        /// <summary>
        /// Tears down the supplicant session when an adapter exists: it detaches the event
        /// handlers, disposes the control object and stops the adapter, then disposes and drops the
        /// adapter. Because _wpaAdapter is cleared at the end, a second call does nothing. Dispose
        /// reaches this method through Dispose(true).
        /// </summary>
        private void ReleaseSupplicant()
        {
            NativeWifi.traceSrc.TraceInformation("WpaWlanAdapter::~WpaWlanAdapter: ");

            if (_wpaAdapter != null)
            {
                try
                {
                    // The handlers are removed while _wpaCtl still refers to the control object.
                    // An exception here, in Dispose or in Stop skips the rest of the try block and
                    // goes to the catch.
                    _wpaCtl.WpaCtlEvent -= _eventHandler;
                    _wpaCtl.WpaTraceEvent -= _traceEventHandler;

                    IDisposable id = _wpaCtl as System.IDisposable;
                    if (id != null)
                    {
                        id.Dispose();
                    }

                    _wpaCtl = null;
                    _eventHandler = null;
                    _traceEventHandler = null;

                    _wpaAdapter.Stop();

                }
                catch (Exception exp)
                {
                    // Fallback when any step above throws. In P2P mode a zero-filled 24-byte
                    // command is built in native memory and sent through WlanConfigIHVSettings,
                    // and its return value is traced.
                    NativeWifi.traceSrc.TraceEvent(TraceEventType.Error, 0, exp.Message);

                    if (_p2pMode)
                    {

                        // no vstat when supplicant stopped
                        UInt32 size = 24;

                        unsafe
                        {
                            // The buffer comes from Module1.@new and is released with
                            // Module1.delete after the call. memset zeroes every byte the command
                            // fields below do not set.
                            byte* buf = (byte*)Module1.@new(size);
                            Module1.memset(buf, 0, size);

                            AthIhvCmd* cmd = (AthIhvCmd*)buf;
                            cmd->sub_cmd = 0x0;
                            cmd->ihv_obj = 0x3; //CLRCMD_ID_VIRTUALSTA
                            cmd->ihv_op = 0; //CLRCMD_OP_REMOVEPORT

                            UInt32 ret = WlanConfigIHVSettings(buf, size);
                            object[] param = { ret };
                            NativeWifi.traceSrc.TraceEvent(TraceEventType.Stop, 0, "Using Ihv cmd to remove vstat port, ret = {0}", param);

                            Module1.delete(buf);
                        }
                    }
                }

                // Runs whether or not the teardown threw, so once an adapter existed the running
                // flag is always cleared and the adapter is always disposed and dropped.
                _wpa_supplicant_running = false;

                IDisposable disposableWpaClass = _wpaAdapter as System.IDisposable;
                if (disposableWpaClass != null)
                {
                    disposableWpaClass.Dispose();
                }

                _wpaAdapter = null;
            }
        }

        /// <summary>
        /// Starts the supplicant on the existing _wpaAdapter and, for P2P, configures the device
        /// and loads saved groups; it returns whether the supplicant is running. When _wpaAdapter
        /// is null nothing is started and the current flag is returned. The adapter name, "wi0" for
        /// P2P and "wi2" otherwise, is set before Start.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool UsingP2PInterface([MarshalAs(UnmanagedType.U1)] bool bStartP2P, DCP2PConfig config)
        {
            {
                object[] param = { bStartP2P, config };
                NativeWifi.traceSrc.TraceInformation("WpaWlanAdapter::UsingP2PInterface:  {0}  {1} ", param);
            }

            // stop existing session if any
            if (_wpaAdapter != null)
            {
                try
                {
                    if (bStartP2P)
                    {
                        _wpaAdapter.adapterName = "wi0";
                    }
                    else 
                    {
                        _wpaAdapter.adapterName = "wi2";
                    }

                    int ret;

                    // Maps the supplicant trace source's switch level to a native trace level.
                    // Information gives TRACE_LEVEL_INFO, Critical and Error both give
                    // TRACE_LEVEL_EXERR, All gives TRACE_LEVEL_INFO, and a combined flag value not
                    // listed falls to NOTRACE.
                    DCWpaSupplicantLib.tag_wpa_trace_level level = DCWpaSupplicantLib.tag_wpa_trace_level.TRACE_LEVEL_NOTRACE;

                    switch (NativeWifi.traceSrcSupplicant.Switch.Level)
                    {
                        case SourceLevels.Off:
                            level = DCWpaSupplicantLib.tag_wpa_trace_level.TRACE_LEVEL_NOTRACE;
                            break;
                        case SourceLevels.Critical:
                            level = DCWpaSupplicantLib.tag_wpa_trace_level.TRACE_LEVEL_EXERR;
                            break;
                        case SourceLevels.Error:
                            level = DCWpaSupplicantLib.tag_wpa_trace_level.TRACE_LEVEL_EXERR;
                            break;
                        case SourceLevels.Warning:
                            level = DCWpaSupplicantLib.tag_wpa_trace_level.TRACE_LEVEL_OUTPUT;
                            break;
                        case SourceLevels.Information:
                            level = DCWpaSupplicantLib.tag_wpa_trace_level.TRACE_LEVEL_INFO;
                            break;
                        case SourceLevels.Verbose:
                            level = DCWpaSupplicantLib.tag_wpa_trace_level.TRACE_LEVEL_VERBOSE;
                            break;
                        case SourceLevels.ActivityTracing:
                            level = DCWpaSupplicantLib.tag_wpa_trace_level.TRACE_LEVEL_ALL;
                            break;
                        case SourceLevels.All:
                            level = DCWpaSupplicantLib.tag_wpa_trace_level.TRACE_LEVEL_INFO;
                            break;
                        default:
                            level = DCWpaSupplicantLib.tag_wpa_trace_level.TRACE_LEVEL_NOTRACE;
                            break;
                    }

                    // start wpa_supplicant server
                    ret = 0;
                    // A negative return marks the supplicant as not running. Tracing and P2P
                    // configuration below still go ahead either way.
                    ret = (int)_wpaAdapter.Start(level);
                    /* Backward compatible to older bug that supplicant usually return native thread (0 normally)*/
                    _wpa_supplicant_running = (ret >= 0);

                    {
                        object[] param = { ret };
                        NativeWifi.traceSrc.TraceInformation("p2p supplicant server started, native thread {0}", param);
                    }

                    // When the separated-log attribute is "yes" in any letter case, tracing goes
                    // to the file from GetSupplicantLogFilePath, which first copies the previous
                    // log aside. Otherwise EnableTrace gets an empty path.
                    if (NativeWifi.traceSrcSupplicant.UseSeperatedLogFileAttribute.ToLower() == "yes")
                    {
                        ret = (int)_wpaCtl.EnableTrace(GetSupplicantLogFilePath());
                    }
                    else
                    {
                        ret = (int)_wpaCtl.EnableTrace("");
                    }

                    {
                        object[] param = { ret, level };
                        NativeWifi.traceSrc.TraceInformation("wpa ctl trace enabled, native thread {0}, tracelLevel {1}", param);
                    }
                    // _p2pMode must be set before P2PConfigDevice, which does nothing and returns
                    // false unless _p2pMode is true.
                    _p2pMode = bStartP2P;
  
                    // The device address, peer collection and saved profiles are created only on
                    // this branch. Methods that use _peers or the profile dictionaries therefore
                    // need a successful P2P start first. P2PConfigUpdate then sends the channel
                    // and intent settings from the same config.
                    if (bStartP2P && P2PConfigDevice(config))
                    {
                        _p2p_dev_addr = new PhysicalAddress(_wpaAdapter.p2pDevAddr);
                        _peers = new ObservableCollection<DCP2PDevice>();
                        _rpeers = new ReadOnlyObservableCollection<DCP2PDevice>(_peers);
                        _LoadP2pProfiles();
                        P2PConfigUpdate(config);
                    } else {
                        // Reached for a non-P2P start or a failed device configuration, and P2P
                        // mode is turned back off. A failed P2PConfigDevice has also cleared
                        // _wpa_supplicant_running, so the method returns false.
                        _p2p_dev_addr = PhysicalAddress.None;
                        _p2pMode = false;
                    }

                }
                catch (Exception exp)
                {
                    _wpa_supplicant_running = false;
                    NativeWifi.traceSrc.TraceEvent(TraceEventType.Error, 0, exp.Message);
                }

            }

            return _wpa_supplicant_running;
        }

        /// <summary>
        /// Event sink that keeps _peers in step with discovery. A discovered device is fetched from
        /// the supplicant and added, and a discovered service is attached to the matching peer.
        /// Events of other types, or with a null eventObj, are ignored.
        /// </summary>
        public void UpdateP2PPeerList(DCEventArgs arg)
        {
            {
                object[] param = { arg.eventObj };
                NativeWifi.traceSrc.TraceInformation("WpaWlanAdapter::UpdateP2PPeerList:  {0} ", param);
            }

            DCRawDevice dev = null;
            if (arg.eventObj != null && arg.type == DCEventType.DC_Event_P2P_Device_Discovered)
            {

                dev = (DCRawDevice)arg.eventObj;

                PhysicalAddress addr = dev.Address;

                // Skips an empty address and this device's own address. The next test also skips
                // an address that equals ours in every hex digit but the first, for example
                // "12AABBCCDDEE" against our "02AABBCCDDEE".
                if (addr != PhysicalAddress.None && !_p2p_dev_addr.Equals(addr))
                {
                    if (String.Compare(addr.ToString(), 1, _p2p_dev_addr.ToString(), 1, addr.ToString().Length - 1) != 0 &&
                       (arg.type == DCEventType.DC_Event_P2P_Device_Discovered))
                    {

                        DCP2PDeviceImpl peer = null;

                        try
                        {
                            // A failed lookup is only traced. peer stays null, so the event is
                            // dropped.
                            DCWpaSupplicantLib.tag_p2p_device d = _wpaAdapter.get_p2pPeerDevice(addr.GetAddressBytes());
                            peer = new DCP2PDeviceImpl(d);
                        }
                        catch (Exception exp)
                        {
                            NativeWifi.traceSrc.TraceInformation(exp.Message);
                        }

                        if (peer != null)
                        {

                            // Contains and Remove rely on DCP2PDeviceImpl equality. Removing first
                            // and then re-adding replaces stale details and moves the peer to the
                            // end, so observers see a Remove followed by an Add.
                            if (_peers.Contains(peer))
                            {
                                _peers.Remove(peer);
                            }

                            _peers.Add(peer);
                        }
                    }
                }
            }

            else if (arg.eventObj != null && arg.type == DCEventType.DC_Event_P2P_Service_Discovered)
            {
                // Only the first peer with the same address is updated, and only UPnP descriptions
                // are stored, and only when that peer's list exists. A response for an unknown
                // peer or another service type is just traced.
                DCP2PServiceDiscResp resp = (DCP2PServiceDiscResp)arg.eventObj;

                {
                    object[] param = { resp.peerAddr.ToString(), resp.serviceDesc };
                    NativeWifi.traceSrc.TraceInformation("Update peer serivce, service address: {0}, {1} ", param);
                }

                foreach (DCP2PDevice d in _peers)
                {

                    if (d.Address.Equals(resp.peerAddr) == true)
                    {
                        if (resp.serviceType == DCP2PVInterface.P2PServiceType.Service_Upnp)
                        {
                            DCP2PDeviceImpl peer = (DCP2PDeviceImpl)d;
                            if (peer._upnpServices != null)
                            {
                                peer._upnpServices.Add(resp.serviceDesc);
                            }
                        }

                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Starts WPS against an optional BSSID. A null pin selects push-button; any other pin
        /// starts the PIN method and returns the PIN the supplicant hands back. A null bssid
        /// becomes an empty byte array. Push-button and any failure return "".
        /// </summary>
        public string StartWPSMethod(string pin, PhysicalAddress bssid)
        {
            byte[] realBssid = new byte[0];
            string newPin = "";

            try
            {
                if (bssid != null)
                {
                    realBssid = bssid.GetAddressBytes();
                }

                if (pin == null)
                {
                    _wpaAdapter.StartWPSPushButtonControl(realBssid);
                }
                else
                {
                    newPin = _wpaAdapter.StartWPSPinMethod(realBssid, pin);
                }

            }
            catch (Exception exp)
            {
                NativeWifi.traceSrc.TraceEvent(TraceEventType.Error, 0, exp.Message);
            }

            return newPin;
        }

        /// <summary>
        /// Records a host group as a persistent profile. It stores the profile under
        /// profile.profileName (replacing an older entry with that name), registers the group with
        /// the supplicant, maps every device with a P2P address to that name and writes both
        /// dictionaries to disk. A supplicant error is logged, but the mapping and the save still
        /// happen.
        /// </summary>
        public void SaveP2pNetwork(DCHostProfile profile, List<DCDevice> devices)
        {
            string host = profile.profileName;

            P2PProfile persisted = new P2PProfile(profile);

            _p2pProfiles[host] = persisted;

            try
            {

                // profile.bssid is read inside the try, so a null BSSID is logged like any
                // supplicant error and the method carries on.
                _wpaAdapter.P2PConfigPersistedGroup(
                   profile.ssid,
                   profile.wpapsk,
                   profile.hostMode,
                   profile.bssid.GetAddressBytes());
                           
            }

            catch (Exception exp)
            {
                NativeWifi.traceSrc.TraceEvent(TraceEventType.Error, 0, exp.Message);
            }

            // update host-device mapping
            foreach (DCDevice dev in devices)
            {
                if (dev.p2pDevice != null)
                {
                    _p2pDeviceProfileNames[dev.p2pDevice.Address.ToString()] = host;
                }
            }

            _SaveP2pProfiles();
        }

        /// <summary>
        /// Sends the device identity and WPS preference to the supplicant, and does nothing but
        /// return false unless _p2pMode is set. A config without a manufacturer is replaced by a
        /// fresh DCP2PConfig. Otherwise the caller's own object is used, and its listen_class and
        /// op_class may be changed.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool P2PConfigDevice(DCP2PConfig config)
        {
            DCP2PConfig my_config = null;
            string mac_as_device;
            string dev_name;
            string wps_method = null;
            bool bRet = false;

            {
                object[] param = { config };
                NativeWifi.traceSrc.TraceInformation("Pritebex::DCWlan::DCP2PVInterface::P2PConfigDevice:  {0} ", param);
            }

            if (_p2pMode)
            {

                if (config != null && config.manufacturer != null)
                {
                    my_config = config;
                }
                else
                {
                    my_config = new DCP2PConfig();
                }

                // Fixed string passed unchanged as the second P2PConfig argument.
                mac_as_device = "1-0050F204-1";

                // The short name always begins with "-". The converted name is used when its
                // length equals the original, as with an ASCII name such as "Laptop", which gives
                // "-Laptop". Otherwise the fixed text "-DC3.X" is sent.
                dev_name = "-";
                string utf8dev_name = StringToUTF8Octecs(my_config.devName);

                 // If no case matches, wps_method stays null.
                 if (my_config.wps_method == WPSMethod.WPS_PBC)
                {
                    wps_method = "push_button";
                }
                else if (my_config.wps_method == WPSMethod.WPS_PIN_DISPLAY)
                {
                    wps_method = "display";
                }
                else if (my_config.wps_method == WPSMethod.WPS_PIN_KEYPAD)
                {
                    wps_method = "keypad";
                }


                // Workaround:  If we failed to convert it (presumably because device name isn't 
                // Latin-1), just send a "dumb" device name.
                // The device name is cut to 20 characters.

                if (utf8dev_name.Length != my_config.devName.Length)
                {
                    dev_name += "DC3.X";
                }
                else
                {
                    dev_name += utf8dev_name;
                }
                // Example: a 30-character ASCII name becomes "-" followed by its first 19
                // characters.
                if (dev_name.Length > 20)
                {
                    dev_name = dev_name.Substring(0, 20);
                }

                // For listen and operating channels 0 to 11 the class is set to 81, and other
                // channels keep whatever class the config already had. These classes are not sent
                // in this call; when my_config is the caller's object they stay on it.
                if (my_config.listen_channel >= 0 && my_config.listen_channel <= 11)
                {
                    my_config.listen_class = 81;
                }

                if (my_config.op_channel >= 0 && my_config.op_channel <= 11)
                {
                    my_config.op_class = 81;
                }

                try
                {
                    // The raw device name goes first and the prefixed, trimmed dev_name seventh.
                    // Manufacturer, model, model number and serial pass through
                    // StringToUTF8Octecs, which returns null or empty values unchanged.
                    _wpaAdapter.P2PConfig(
                        my_config.devName,
                        mac_as_device,
                        StringToUTF8Octecs(my_config.manufacturer),
                        StringToUTF8Octecs(my_config.model),
                        StringToUTF8Octecs(my_config.modelNum),
                        StringToUTF8Octecs(my_config.SerialNum),
                        dev_name,
                        wps_method
                        );

                    bRet = true;
                }
                catch (Exception exp)
                {
                    // A configuration failure also marks the supplicant as not running, so
                    // UsingP2PInterface returns false.
                    _wpa_supplicant_running = false;
                    bRet = false;
                    NativeWifi.traceSrc.TraceEvent(TraceEventType.Error, 0, exp.Message);
                }
            }

            return bRet;
        }
        
        /// <summary>
        /// Returns the SSID of the supplicant's current BSS only when GetState returns 0. In any
        /// other state, for a null SSID or on an exception, it returns "".
        /// </summary>
        public override string GetCurrentSsid()
        {
            string name = null;

            name = "";

            if (0 == GetState())
            {
                try
                {
                    DCWpaSupplicantLib.tag_WPA_BSS p2p_bss = _wpaAdapter.current_bss;
                    name = p2p_bss.ssid;
                    if (name == null)
                    {
                        name = "";
                    }
                }
                catch (Exception exp)
                {
                    NativeWifi.traceSrc.TraceEvent(TraceEventType.Error, 0, exp.Message);
                }
            }

            return name;
        }

        /// <summary>
        /// Returns the current BSS's BSSID bytes when GetState returns 0. The caller gets null in
        /// any other state or on an exception. When the BSS has no BSSID it gets the empty array
        /// from PhysicalAddress.None.
        /// </summary>
        public override byte[] GetCurrentBssid()
        {
            byte[] bssid = null;

            bssid = null;

            if (0 == GetState())
            {
                try
                {
                    DCWpaSupplicantLib.tag_WPA_BSS p2p_bss = _wpaAdapter.current_bss;
                    bssid = p2p_bss.bssid;
                    if (bssid == null)
                    {
                        bssid = PhysicalAddress.None.GetAddressBytes();
                    }
                }
                catch (Exception exp)
                {
                    NativeWifi.traceSrc.TraceEvent(TraceEventType.Error, 0, exp.Message);
                }
            }

            return bssid;
        }

        /// <summary>
        /// Reads the current frequency and converts it with WlanAdapter.ConvertGHztoCh. Frequencies
        /// above 5000 use the 802.11a band and all others the 802.11g band, so 5180 goes the DOT11A
        /// way and 2437 the DOT11G way. When the state is not 0 or the read fails, freq stays 0 and
        /// is converted as DOT11G.
        /// </summary>
        public override UInt32 GetCurrentChannel()
        {
            UInt32 freq = 0;

            freq = 0;

            if (0 == GetState())
            {
                try
                {
                    DCWpaSupplicantLib.tag_WPA_BSS p2p_bss = _wpaAdapter.current_bss;
                    freq = (UInt32)p2p_bss.freq;
                }
                catch (Exception exp)
                {
                    NativeWifi.traceSrc.TraceEvent(TraceEventType.Error, 0, exp.Message);
                }
            }

            UInt32 chan = 0;

            if (freq > 5000)
            {
                chan = WlanAdapter.ConvertGHztoCh(freq, DCWirelessBand.DC_DOT11A);
            }
            else
            {
                chan = WlanAdapter.ConvertGHztoCh(freq, DCWirelessBand.DC_DOT11G);
            }

            return chan;
        }


        /// <summary>
        /// Returns the current BSS quality value cast to UInt32, or 0 when GetState is not 0 or the
        /// read fails.
        /// </summary>
        public override UInt32 GetCurrentSignal()
        {
            UInt32 qual = 0;

            qual = 0;

            if (0 == GetState())
            {
                try
                {
                    DCWpaSupplicantLib.tag_WPA_BSS p2p_bss = _wpaAdapter.current_bss;
                    qual = (UInt32)p2p_bss.qual;
                }
                catch (Exception exp)
                {
                    NativeWifi.traceSrc.TraceEvent(TraceEventType.Error, 0, exp.Message);
                }
            }

            return qual;
        }

        public override string GetCurrentProfileName()
        {
            return null;
        }

        /// <summary>
        /// create new profile
        /// </summary>
        public override UInt32 CreateNewProfile(DCProfile profile)
        {
            return base.CreateNewProfile(profile);
        }

        /// <summary>
        /// launch profile editing dialog
        /// </summary>
        public override unsafe UInt32 EditProfileUI(String name, HWND__* hWnd)
        {
            return base.EditProfileUI(name, hWnd);
        }

        /// <summary>
        /// remove existing profile name if it exists
        /// </summary>
        public override UInt32 DeleteProfile(String name)
        {
            return base.DeleteProfile(name);
        }

        /// <summary>
        /// Connects with a stored profile through supplicant network slot 0. The profile's SSID and
        /// PSK are written into network 0 and then network 0 is connected, so each call replaces
        /// the previous slot-0 settings. A profile without a PSK throws DCException before any
        /// supplicant call, and a supplicant failure returns 0x54f instead of 0.
        /// </summary>
        public override UInt32 ConnectProfile(String name)
        {
            {
                object[] param = { name };
                NativeWifi.traceSrc.TraceInformation("WpaWlanAdapter::ConnectProfile:  {0} ", param);
            }

            // get profile info
            UInt32 result = 0;
            DCProfile profile = null;
            profile = GetProfile(name);

            if (profile.wpapsk == null || profile.wpapsk.Length == 0)
            {
                throw new DCException("WPA Supplicant does not support this profile");
            }


            try
            {
                // load given profile
                _wpaAdapter.ConfigNetwork0_PSK(profile.ssid, profile.wpapsk);

                _wpaAdapter.ConnectNetwork(0);
            }
            catch (Exception exp)
            {
                result = 0x54f;
                NativeWifi.traceSrc.TraceEvent(TraceEventType.Error, 0, exp.Message);
                
            }

            return result;
        }

        public override UInt32 RenameProfile(String oldname, String newname)
        {
            return base.RenameProfile(oldname, newname);
        }

        public override UInt32 SetProfilePosition(String profileName, UInt32 pos)
        {
            throw new DCException("WPA Supplicant function not implemented");
        }

        public override String ExportProfile(String name)
        {
            return base.ExportProfile(name);
        }

        public override UInt32 ImportProfile(String xmlProfile, [MarshalAs(UnmanagedType.U1)] Boolean overWrite)
        {
            return base.ImportProfile(xmlProfile, overWrite);
        }

        public override DCProfile GetProfile(String profileName)
        {
            return base.GetProfile(profileName);
        }


        /// <summary>
        /// Returns 0, or 0x54f when the supplicant call throws. The static pending-connection flag
        /// is cleared in both cases.
        /// </summary>
        public override UInt32 DisconnectNetwork()
        {

            NativeWifi.traceSrc.TraceInformation("WpaWlanAdapter::DisconnectNetwork: ");

            UInt32 result = 0;
            try
            {
                _wpaAdapter.Disconnect();
            }
            catch (Exception exp)
            {
                result = 0x54f;
                NativeWifi.traceSrc.TraceEvent(TraceEventType.Error, 0, exp.Message);
                // User might have removed wi0 already
            }

            // if connecting is still in process, it will be canceled
             _pendingConnectionReq = false;
            return result;
        }

        /// <summary>
        /// Requests a scan and returns at once: 0 on success, or 0x54f when the request throws. No
        /// results are read here.
        /// </summary>
        public override UInt32 Scan()
        {

            NativeWifi.traceSrc.TraceInformation("WpaWlanAdapter::Scan: ");

            UInt32 result = 0;
            try
            {
                _wpaAdapter.Scan();
            }
            catch (Exception exp)
            {
                result = 0x54f;

                NativeWifi.traceSrc.TraceEvent(TraceEventType.Error, 0, exp.Message);
                // User might have removed wi0 already
            }

            return result;
        }

        public override String[] GetProfiles()
        {
            return base.GetProfiles();
        }

        public override DCNetwork[] GetNetworkList()
        {
            NativeWifi.traceSrc.TraceInformation("WpaWlanAdapter::GetNetworkList: ");

            throw new DCException("WPA Supplicant function not implemented");
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsSoftAPRunning()
        {
            return false;
        }

        /// <summary>
        /// The return value is the SSID alone; the group-owner flag and passphrase from
        /// P2PGetGOState are not part of it. On an exception the error is logged and ssid is
        /// returned as it stands.
        /// </summary>
        public override string GetAPssid()
        {
            bool is_go;
            string ssid = null;
            byte[] passphrase = null;

            NativeWifi.traceSrc.TraceInformation("WpaWlanAdapter::GetAPssid: ");

            is_go = false;
            ssid = null;
            passphrase = null;

            try
            {
                is_go = _wpaAdapter.P2PGetGOState(out ssid, out passphrase);


            }
            catch (Exception exp)
            {
                NativeWifi.traceSrc.TraceEvent(TraceEventType.Error, 0, exp.Message);
                is_go = false;
            }

            return ssid;
        }

        /// <summary>
        /// Wraps each station record from the supplicant in a WlanSta, keeping the same order.
        /// Returns null when the supplicant reports no list or the read throws before the array
        /// exists. A failure part-way through the loop returns the partly filled array.
        /// </summary>
        public override WlanSta[] GetAPDeviceList()
        {
            int i;
            DCWpaSupplicantLib.tag_sta_info[] stalist = null;

            NativeWifi.traceSrc.TraceInformation("WpaWlanAdapter::GetAPDeviceList: ");

            WlanSta[] stations = null;

            stations = null;

            try
            {
                stalist = _wpaAdapter.staList;
                if (stalist != null)
                {
                    stations = new WlanSta[stalist.Length];
                    for (i = 0; i < stalist.Length; i++)
                    {
                        stations[i] = new WlanSta(stalist[i]);
                    }
                }
            }
            catch (Exception exp)
            {
                NativeWifi.traceSrc.TraceEvent(TraceEventType.Error, 0, exp.Message);
            }

            return stations;
        }


        //
        // implements P2P related items here
        //
        public virtual void StartDiscovery()
        {
            // Full discovery, with timeout 0 passed unchanged to the supplicant.
            StartDiscovery(0, DCP2PVInterface.P2PDiscoveryType.Full);
        }

        /// <summary>
        /// Empties _peers so the collection holds only devices that UpdateP2PPeerList reports from
        /// the new search, then starts the supplicant search. Social and Progressive map to their
        /// native types; any other value runs a full search.
        /// </summary>
        public virtual void StartDiscovery(uint timeout, DCP2PVInterface.P2PDiscoveryType t)
        {
            DCWpaSupplicantLib.tag_p2p_discovery_type wpaType;

            {
                object[] param = { timeout, t };
                NativeWifi.traceSrc.TraceInformation("WpaWlanAdapter::StartDiscovery:  {0}  {1} ", param);
            }

            _peers.Clear();
 
            if (t == DCP2PVInterface.P2PDiscoveryType.Social)
            {
                wpaType = DCWpaSupplicantLib.tag_p2p_discovery_type.P2P_FIND_ONLY_SOCIAL;
            }
            else if (t == DCP2PVInterface.P2PDiscoveryType.Progressive)
            {
                wpaType = DCWpaSupplicantLib.tag_p2p_discovery_type.P2P_FIND_PROGRESSIVE;
            }
            else // full
            {
                wpaType = DCWpaSupplicantLib.tag_p2p_discovery_type.P2P_FIND_TYPE_FULL;
            }

            try
            {
                // return immediately; events (P2P_FIND_STOPPED, P2P_DEVICE_FOUND) are sent to listeners
                _wpaAdapter.P2PDiscover(timeout, wpaType);
 
            }
            catch (Exception exp)
            {
                NativeWifi.traceSrc.TraceEvent(TraceEventType.Error, 0, exp.Message);
  
            }

        }

        /// <summary>
        /// Push-button connect: the empty pin makes _ConnectPeer use PBC. The PIN it returns is
        /// discarded.
        /// </summary>
        public virtual void ConnectPeer(DCP2PDevice peer)
        {
            _ConnectPeer(peer.p2pDeviceAddress, "", DCWpaSupplicantLib.tag_p2p_wps_method.P2P_PBC);
        }

        /// <summary>
        /// A null pin makes _ConnectPeer send an empty pin with PIN display. The PIN the supplicant
        /// generates is returned so the caller can show it.
        /// </summary>
        public virtual string ConnectPeerUsingRandomPin(DCP2PDevice peer)
        {
            return _ConnectPeer(peer.p2pDeviceAddress, null, DCWpaSupplicantLib.tag_p2p_wps_method.P2P_PIN_DISPLAY);
        }

        /// <summary>
        /// The peer's PIN is entered on this side. It must be 8 characters for the keypad method:
        /// an empty pin turns into push-button, and any other length throws DCException.
        /// </summary>
        public virtual void ConnectPeerUsingPeerPin(DCP2PDevice peer, string pin)
        {
            _ConnectPeer(peer.p2pDeviceAddress, pin, DCWpaSupplicantLib.tag_p2p_wps_method.P2P_PIN_KEYPAD);

        }

        /// <summary>
        /// Same pin checks as the keypad variant, but with the display method, for a PIN shown by
        /// this device.
        /// </summary>
        public virtual void ConnectPeerUsingMyPin(DCP2PDevice peer, string pin)
        {
            _ConnectPeer(peer.p2pDeviceAddress, pin, DCWpaSupplicantLib.tag_p2p_wps_method.P2P_PIN_DISPLAY);
        }

        /// <summary>
        /// Returns the supplicant's record for mac only when it has a non-empty device name. An
        /// unknown peer or a failed lookup yields null.
        /// </summary>
        public virtual DCP2PDevice GetPeerInfo(PhysicalAddress mac)
        {
            DCP2PDeviceImpl peer = null;

            object[] param = { mac };
            NativeWifi.traceSrc.TraceInformation("WpaWlanAdapter::GetPeerInfo: {0}", param);


            peer = null;

            try
            {
                DCWpaSupplicantLib.tag_p2p_device d = _wpaAdapter.get_p2pPeerDevice(mac.GetAddressBytes());

                if (!string.IsNullOrEmpty(d.device_name))
                {
                    peer = new DCP2PDeviceImpl(d);
                }
            }
            catch (Exception exp)
            {
                NativeWifi.traceSrc.TraceEvent(TraceEventType.Error, 0, exp.Message);
            }

            return peer;
        }


        /// <summary>
        /// Reads the supplicant peer list and copies every entry except this device, in two passes.
        /// The first pass counts entries whose interface address matches _p2p_dev_addr when the
        /// first hex digit is ignored; the second fills an array sized for the rest. For example, 3
        /// entries with one match give a 2-element array.
        /// </summary>
        public virtual DCP2PDevice[] GetPeerList()
        {
            DCWpaSupplicantLib.tag_p2p_device[] list = null;

            NativeWifi.traceSrc.TraceInformation("WpaWlanAdapter::GetPeerList: ");


            DCP2PDeviceImpl[] pv = null;
            pv = null;

            try
            {
                list = _wpaAdapter.get_p2pPeerList(true);

                // filter out this device in array
                if (list != null && list.Length > 0)
                {
                    int i = 0;
                    int current = 0;

                    for (i = 0; i < list.Length; i++)
                    {
                        PhysicalAddress my_addr = new PhysicalAddress(list[i].interface_addr);

                        if (String.Compare(my_addr.ToString(), 1, _p2p_dev_addr.ToString(), 1, my_addr.ToString().Length - 1) == 0)
                        {
                            current++;
                        }
                    }

                    // When every entry is this device, when the list is null or empty, or when
                    // anything throws, the result stays null rather than an empty array.
                    if (list.Length > current)
                    {
                        pv = new DCP2PDeviceImpl[list.Length - current];

                        int j = 0;

                        for (i = 0; i < list.Length; i++)
                        {
                            PhysicalAddress my_addr = new PhysicalAddress(list[i].interface_addr);

                            if (String.Compare(my_addr.ToString(), 1, _p2p_dev_addr.ToString(), 1, my_addr.ToString().Length - 1) != 0)
                            {
                                pv[j] = new DCP2PDeviceImpl(list[i]);
                                j++;
                            }
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                NativeWifi.traceSrc.TraceEvent(TraceEventType.Error, 0, exp.Message);
            }

            return pv;

        }

        public virtual void StopDiscovery()
        {
            NativeWifi.traceSrc.TraceInformation("WpaWlanAdapter::StopDiscovery: ");

            try
            {
                _wpaAdapter.P2PStopDiscover();

            }
            catch (Exception exp)
            {
                NativeWifi.traceSrc.TraceEvent(TraceEventType.Error, 0, exp.Message);
            }
        }


        /// <summary>
        /// Passes persistent and freq to P2PAddGroup. Errors are only logged, so the caller gets no
        /// failure signal.
        /// </summary>
        public virtual void StartNewGroup([MarshalAs(UnmanagedType.U1)] bool persistent, int freq)
        {
            {
                object[] param = { persistent };
                NativeWifi.traceSrc.TraceInformation("WpaWlanAdapter::StartNewGroup:  {0} ", param);
            }

            try
            {
                _wpaAdapter.P2PAddGroup(persistent, freq);
            }
            catch (Exception exp)
            {
                NativeWifi.traceSrc.TraceEvent(TraceEventType.Error, 0, exp.Message);
            }
        }


        /// <summary>
        /// Same as the two-argument overload, with freq 0.
        /// </summary>
        public virtual void StartNewGroup([MarshalAs(UnmanagedType.U1)] bool persistent)
        {
            {
                object[] param = { persistent };
                NativeWifi.traceSrc.TraceInformation("WpaWlanAdapter::StartNewGroup:  {0} ", param);
            }

            try
            {
                int freq = 0;
                _wpaAdapter.P2PAddGroup(persistent, freq);
            }

            catch (Exception exp)
            {
                NativeWifi.traceSrc.TraceEvent(TraceEventType.Error, 0, exp.Message);
            }
        }

        /// <summary>
        /// Returns the supplicant result for starting the saved group called name at freq, or false
        /// if the call throws.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool StartPersistedGroup(string name, int freq)
        {
            bool ret = false;

            {
                object[] param = { name };
                NativeWifi.traceSrc.TraceInformation("WpaWlanAdapter::StartPersistedGroup:  {0} ", param);
            }

            ret = false;

            try
            {
                ret = _wpaAdapter.P2PStartPersitedGroup(name, freq);

            }
            catch (Exception exp)
            {
                NativeWifi.traceSrc.TraceEvent(TraceEventType.Error, 0, exp.Message);
                // User might have removed wi0 already
            }

            return ret;

        }

        /// <summary>
        /// Same as the name-and-frequency overload, with freq 0.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool StartPersistedGroup(string ssidName)
        {
            bool ret = false;

            {
                object[] param = { ssidName };
                NativeWifi.traceSrc.TraceInformation("WpaWlanAdapter::StartPersistedGroup:  {0} ", param);
            }

            ret = false;

            try
            {
                int freq = 0;

                ret = _wpaAdapter.P2PStartPersitedGroup(ssidName, freq);

            }
            catch (Exception exp)
            {

                NativeWifi.traceSrc.TraceEvent(TraceEventType.Error, 0, exp.Message);
               // User might have removed wi0 already
            }

            return ret;

        }

        /// <summary>
        /// Registers the profile's group with the supplicant first, so the definition the
        /// supplicant holds matches this profile, then starts it by SSID with freq 0. If
        /// PhysicalAddress.Parse rejects bssidStr, the exception is caught inside the try: nothing
        /// is registered or started, and false is returned.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool StartPersistedGroup(P2PProfile myProfile)
        {
            bool ret = false;

            {
                object[] param = { myProfile.ssid};
                NativeWifi.traceSrc.TraceInformation("WpaWlanAdapter::StartPersistedGroup:  {0} ", param);
            }

            ret = false;

            try
            {

                _wpaAdapter.P2PConfigPersistedGroup(
                    myProfile.ssid,
                    myProfile.psk,
                    myProfile.goMode,
                    PhysicalAddress.Parse(myProfile.bssidStr).GetAddressBytes());

                int freq = 0;

                ret = _wpaAdapter.P2PStartPersitedGroup(myProfile.ssid, freq);

            }
            catch (Exception exp)
            {
                NativeWifi.traceSrc.TraceEvent(TraceEventType.Error, 0, exp.Message);
                // User might have removed wi0 already
            }

            return ret;
        }


        /// <summary>
        /// Passes an empty name and freq 0 to P2PStartPersitedGroup and returns its result, or
        /// false if the call throws.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool StartPersistedGroup()
        {
            bool ret = false;

            {
                NativeWifi.traceSrc.TraceInformation("WpaWlanAdapter::StartPersistedGroup:   ");
            }

            ret = false;

            try
            {
                int freq = 0;

                ret = _wpaAdapter.P2PStartPersitedGroup("", freq);

            }
            catch (Exception exp)
            {

                NativeWifi.traceSrc.TraceEvent(TraceEventType.Error, 0, exp.Message);
                 // User might have removed wi0 already
            }

            return ret;

        }

        /// <summary>
        /// The flag is cleared before the supplicant call, so it stays cleared even when
        /// P2PCancelConnecting throws.
        /// </summary>
        public virtual void CancelConnecting()
        {
            NativeWifi.traceSrc.TraceInformation("[ender]Pritebex::DCWlan::DCP2PVInterface::CancelConnecting: ");

            try
            {
                _pendingConnectionReq = false;
                _wpaAdapter.P2PCancelConnecting();

            }
            catch (Exception exp)
            {
                NativeWifi.traceSrc.TraceEvent(TraceEventType.Error, 0, exp.Message);
                // User might have removed wi0 already
            }
        }

        /// <summary>
        /// Forwards the HT40 setting; errors are only logged.
        /// </summary>
        public virtual void EnableHT40Mode([MarshalAs(UnmanagedType.U1)] bool enable)
        {

            try
            {
                _wpaAdapter.EnableHT40Mode(enable);

            }
            catch (Exception exp)
            {
                NativeWifi.traceSrc.TraceEvent(TraceEventType.Error, 0, exp.Message);
            }
        }

        /// <summary>
        /// Joins a peer's group. An empty pin selects push-button and an 8-character pin selects
        /// keypad; a null pin or any other length throws DCException before the supplicant is
        /// called. Unlike _ConnectPeer, it passes true as the fourth P2PConnectPeer argument and
        /// does not disconnect first.
        /// </summary>
        public virtual void JoinPeerGroup(DCP2PDevice peer, string pin)
        {

            NativeWifi.traceSrc.TraceInformation("WpaWlanAdapter::JoinPeerGroup:  {0}  {1} ", peer, pin);


            DCWpaSupplicantLib.tag_p2p_wps_method method;
            if (pin != null && pin.Length == 0)
            {
                method = DCWpaSupplicantLib.tag_p2p_wps_method.P2P_PBC;
            }
            else if (pin != null && pin.Length == 8)
            {
                method = DCWpaSupplicantLib.tag_p2p_wps_method.P2P_PIN_KEYPAD;
            }
            else
            {
                throw new DCException("Inavalid pin");
            }

            // result stays -1 when P2PConnectPeer throws. A supplicant exception is therefore
            // logged and then reported as the same DCException as a negative result.
            int result = -1;
            string outPin = null;

            {
                try
                {
                    result = _wpaAdapter.P2PConnectPeer(peer.p2pDeviceAddress.GetAddressBytes(), pin, method, true, out outPin);
                }
                catch (Exception exp)
                {
                    NativeWifi.traceSrc.TraceEvent(TraceEventType.Error, 0, exp.Message);
                }
                if (result < 0)
                {
                    throw new DCException("P2P connect failed: reason unknown.");
                }
            }
        }


        /// <summary>
        /// Push-button join through the empty pin.
        /// </summary>
        public virtual void JoinPeerGroup(DCP2PDevice peer)
        {

            JoinPeerGroup(peer, "");
        }

        /// <summary>
        /// Joins with PIN display and an empty pin, and returns the PIN the supplicant reports
        /// through its out parameter. A negative result or an exception ends in DCException.
        /// </summary>
        public virtual string JoinPeerGroupUsingRandomPin(DCP2PDevice peer)
        {

            {
                object[] param = { peer };
                NativeWifi.traceSrc.TraceInformation("Pritebex::DCWlan::DCP2PVInterface::JoinPeerGroupUsingRandomPin:  {0} ", param);
            }

            int result = -1;
            string retPin = null;

            string outPin = null;
            retPin = "";
            outPin = "";

            DCWpaSupplicantLib.tag_p2p_wps_method method = DCWpaSupplicantLib.tag_p2p_wps_method.P2P_PIN_DISPLAY;

            {
                try
                {
                    result = _wpaAdapter.P2PConnectPeer(peer.p2pDeviceAddress.GetAddressBytes(), outPin, method, true, out retPin);

                }
                catch (Exception exp)
                {
                    NativeWifi.traceSrc.TraceEvent(TraceEventType.Error, 0, exp.Message);
                }

                if (result < 0)
                {
                    throw new DCException("P2P connect failed: reason unknown.");
                }
            }

            return retPin;
        }

        /// <summary>
        /// Sends an invitation over the interface named "wi1", with PhysicalAddress.None as the
        /// group-owner address. The result is true on every call; invitation failures are only
        /// logged inside InvitePeerToGroup.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool InvitePeer(DCP2PDevice peer)
        {
            InvitePeerToGroup("wi1", peer.p2pDeviceAddress, PhysicalAddress.None);

            return true;
        }

        /// <summary>
        /// Maps the WPS method to the native one and sends a provision discovery request to
        /// peerAddr. Values not listed default to PBC, and errors are only logged.
        /// </summary>
        public virtual void SendP2PDiscProvRequest(PhysicalAddress peerAddr, WPSMethod method)
        { 
            DCWpaSupplicantLib.tag_p2p_wps_method wpaMethod;

            {
                object[] param = { peerAddr.ToString() };
                NativeWifi.traceSrc.TraceInformation("WpaWlanAdapter::SendP2PDiscProvRequest:  {0}", param);
            }

            wpaMethod = DCWpaSupplicantLib.tag_p2p_wps_method.P2P_PBC;
            if (method == WPSMethod.WPS_PBC)
            {
                wpaMethod = DCWpaSupplicantLib.tag_p2p_wps_method.P2P_PBC;
            }
            else if (method == WPSMethod.WPS_PIN_DISPLAY)
            {
                wpaMethod = DCWpaSupplicantLib.tag_p2p_wps_method.P2P_PIN_DISPLAY;
            }
            else if (method == WPSMethod.WPS_PIN_KEYPAD)
            {
                wpaMethod = DCWpaSupplicantLib.tag_p2p_wps_method.P2P_PIN_KEYPAD;
            }

            try
            {
                _wpaAdapter.P2PSendProvReq(peerAddr.GetAddressBytes(), wpaMethod);
                
            }
            catch (Exception exp)
            {
                NativeWifi.traceSrc.TraceEvent(TraceEventType.Error, 0, exp.Message);
            }
        }

        /// <summary>
        /// Clears the pending-connection flag, then calls _ConnectPeer with a null pin, which sends
        /// an empty pin with PIN display. A negative supplicant result throws DCException from
        /// here.
        /// </summary>
        public virtual void RejectP2PConnection(DCP2PDevice peer)
        {
            _pendingConnectionReq = false;
            _ConnectPeer(peer.p2pDeviceAddress, null,DCWpaSupplicantLib.tag_p2p_wps_method.P2P_PIN_DISPLAY );
        }

        /// <summary>
        /// Null until UsingP2PInterface has succeeded in P2P mode.
        /// </summary>
        public virtual ReadOnlyObservableCollection<DCP2PDevice> peers
        {
            get
            {
                return _rpeers;
            }
        }

        /// <summary>
        /// Puts the device in listen state for timeoutSec seconds; errors are only logged.
        /// </summary>
        public virtual void StartListen(uint timeoutSec)
        {
            object[] param = { timeoutSec };
            NativeWifi.traceSrc.TraceInformation("WpaWlanAdapter::StartListen: {0}", param);

            try
            {
                _wpaAdapter.P2PListen(timeoutSec);
            }
            catch (Exception exp)
            {
                NativeWifi.traceSrc.TraceEvent(TraceEventType.Error, 0, exp.Message);
            }
        }

        /// <summary>
        /// Unlike the overload above, an exception from P2PListen is not caught and reaches the
        /// caller.
        /// </summary>
        public virtual void StartListen()
        {
            NativeWifi.traceSrc.TraceInformation("WpaWlanAdapter::StartListen: ");

            _wpaAdapter.P2PListen(300); // 5 minutes

        }


        /// <summary>
        /// Sends the group-owner intent, the listen and operating channels and their classes to the
        /// supplicant. Returns true without doing anything when config is null, and false outside
        /// P2P mode or on failure. The classes are written back into the caller's config object.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool P2PConfigUpdate(DCP2PConfig config)
        {
            DCP2PConfig my_config = null;
            bool bRet;

            {
                object[] param = { config };
                NativeWifi.traceSrc.TraceInformation("Pritebex::DCWlan::DCP2PVInterface::P2PConfigUpdate:  {0} ", param);
            }

            bRet = false;

            if (_p2pMode)
            {

                my_config = config;

                if (my_config == null)
                {
                    return true;
                }

                if (my_config.listen_channel >= 0 && my_config.listen_channel <= 11)
                {
                    my_config.listen_class = 81;
                }

                // Operating channels 0 to 11 give class 81, 36 to 48 give 115, and 149 to 161 give
                // 124; for example, channel 44 gives 115 and channel 6 gives 81. Other channels,
                // such as 100, keep the existing op_class, and listen channels outside 0 to 11
                // keep their listen_class.
                if (my_config.op_channel >= 0 && my_config.op_channel <= 11)
                {
                    my_config.op_class = 81;
                }
                else if (my_config.op_channel >= 36 && my_config.op_channel <= 48)
                {
                    my_config.op_class = 115;
                }
                else if (my_config.op_channel >= 149 && my_config.op_channel <= 161)
                {
                    my_config.op_class = 124;
                }

                try
                {
                    _wpaAdapter.P2PConfigOperation(
                        my_config.go_intent,
                        my_config.listen_channel,
                        my_config.op_channel,
                        my_config.listen_class,
                        my_config.op_class
                        );

                    bRet = true;
                }
                catch (Exception exp)
                {
                    NativeWifi.traceSrc.TraceEvent(TraceEventType.Error, 0, exp.Message);
                }
            }

            return bRet;
        }

        /// <summary>
        /// Re-invites a known device to its saved persistent group. The saved profile is returned
        /// only when one exists with a non-empty SSID and the supplicant accepts the invitation.
        /// Otherwise a default P2PProfile comes back, which ConnectDisplay tells apart by its empty
        /// bssidStr.
        /// </summary>
        public virtual P2PProfile Reconnect(DCRawDevice d)
        {
            P2PProfile reprofile = new P2PProfile();

            try
            {
                P2PProfile profile = _GetSavedP2pProfile(d);
                if (!string.IsNullOrEmpty(profile.ssid))
                {
                    if (_wpaAdapter.P2PInivtePersistedGroup(profile.ssid, d.Address.GetAddressBytes()))
                    {
                        reprofile = profile;
                    }
                }

            }
            catch (Exception exp)
            {
                NativeWifi.traceSrc.TraceEvent(TraceEventType.Error, 0, exp.Message);
            }

            return reprofile;
        }

        /// <summary>
        /// Forwards to the DCRawDevice overload.
        /// </summary>
        public virtual P2PProfile Reconnect(DCP2PDevice peer)
        {
            DCRawDevice dev = null;
            dev = peer;
            return Reconnect(dev);
        }

        /// <summary>
        /// Starts the peer's saved persistent group locally with freq 0 instead of inviting the
        /// peer. Returns the profile when the start succeeds, and a default P2PProfile otherwise.
        /// </summary>
        public virtual P2PProfile AcceptReconnect(DCP2PDevice peer)
        {
            P2PProfile reprofile = new P2PProfile();


            try
            {
                P2PProfile profile = _GetSavedP2pProfile(peer);
                if (!string.IsNullOrEmpty(profile.ssid))
                {
                    if (_wpaAdapter.P2PStartPersitedGroup(profile.ssid, 0)) return profile;
                }
            }
            catch (Exception exp)
            {
                NativeWifi.traceSrc.TraceEvent(TraceEventType.Error, 0, exp.Message);
            }

            return reprofile;
        }

        /// <summary>
        /// P2PProfile is a value type, so boxing it into profile never gives null. The result is
        /// true exactly when a saved profile with a non-empty SSID is found for the address.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsReconnectable(DCRawDevice d)
        {
            ValueType profile = null;

            profile = _GetSavedP2pProfile(d);
            return (profile != null && !string.IsNullOrEmpty(((P2PProfile)profile).ssid));
        }

        /// <summary>
        /// Returns the saved SSID. When the peer has no saved profile, this is the SSID of a
        /// default P2PProfile.
        /// </summary>
        public virtual string IsReconnectable(DCP2PDevice peer)
        {
            ValueType profile = null;

            profile = _GetSavedP2pProfile(peer);
            return (profile == null ? null : ((P2PProfile)profile).ssid);
        }


        /// <summary>
        /// Forgets which profile a peer uses. An exact address key is removed; failing that, the
        /// first key that matches when the first hex digit is ignored is removed. The group itself
        /// stays in _p2pProfiles, and the files are rewritten only when an entry was removed.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool RemoveReconnectable(DCRawDevice peer)
        {
            bool found = false;

            found = false;

            if (_p2pDeviceProfileNames.ContainsKey(peer.Address.ToString()))
            {
                _p2pDeviceProfileNames.Remove(peer.Address.ToString());
                found = true;
            }
            else
            {
                foreach (KeyValuePair<string, string> entry in _p2pDeviceProfileNames)
                {
                    if (String.Compare(entry.Key, 1, peer.Address.ToString(), 1, peer.Address.ToString().Length - 1) == 0)
                    {
                        // break follows the removal at once, so enumeration does not continue over
                        // the changed dictionary.
                        _p2pDeviceProfileNames.Remove(entry.Key);
                        found = true;
                        break;
                    }
                }
            }

            if (found)
            {
                _SaveP2pProfiles();
            }

            return found;
        }

        /// <summary>
        /// Parses every key of the device map back into an address. The keys come from
        /// PhysicalAddress.ToString, so they round-trip through Parse. The list is empty when
        /// nothing is mapped.
        /// </summary>
        public virtual List<PhysicalAddress> GetReconnectableDevices()
        {
            List<PhysicalAddress> list = null;

            list = new List<PhysicalAddress>(0);
            foreach (KeyValuePair<string, string> entry in _p2pDeviceProfileNames)
            {
                list.Add(PhysicalAddress.Parse(entry.Key));
            }
            return list;
        }


        /// <summary>
        /// Starts a broadcast service discovery and keeps its handle in _pendingServiceDiscReq, so
        /// the next call can cancel it. Service_All only cancels and returns true. UPnP passes the
        /// service string with 0x10, and DNS-SD sends the raw query built below. Any other type
        /// returns false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool EnableServiceDiscovery(DCP2PVInterface.P2PServiceType type, string service)
        {
            bool retVal = false;
            int index = 0;
            byte[] multipleQuery = null;

            try
            {
                if (_pendingServiceDiscReq != -1)
                {
                    _wpaAdapter.P2PServiceDiscoveryCancel(_pendingServiceDiscReq);
                    _pendingServiceDiscReq = -1;
                }

                if (type == DCP2PVInterface.P2PServiceType.Service_All)
                {
                    retVal = true;
                }
                else if (type == DCP2PVInterface.P2PServiceType.Service_Upnp)
                {
                    _pendingServiceDiscReq = _wpaAdapter.P2PServiceDiscoveryUpnp(PhysicalAddress.None.GetAddressBytes(), 0x10, service);
                    retVal = (_pendingServiceDiscReq != -1); // block
                }
                else if (type == DCP2PVInterface.P2PServiceType.Service_DnsSD)
                {
                    // Query layout: the first two bytes of BitConverter.GetBytes(n + 5), one type
                    // byte and one version byte of 1, the n service characters, then the bytes 0,
                    // 0x0C and 1. The length counts the n + 5 bytes after it, so "_ipp" (4
                    // characters) gives length 9 in an 11-byte array.
                    multipleQuery = new byte[1];
                    byte[] serviceLen = new byte[2];
                    serviceLen = BitConverter.GetBytes(service.Length + 5);

                    byte type1 = 1;
                    byte version = 1;
                    int entrysize = service.Length + 7;
                    multipleQuery = new byte[entrysize];

                    index = 0;
                    multipleQuery[index] = serviceLen[0];
                    index++;

                    multipleQuery[index] = serviceLen[1];
                    index++;

                    multipleQuery[index] = type1;
                    index++;

                    multipleQuery[index] = version;
                    index++;

                    // Each character is cast to byte, which keeps only its low 8 bits.
                    for (int i = 0; i < service.Length; i++)
                    {
                        multipleQuery[index] = (byte)service[i];
                        index++;
                    }

                    multipleQuery[index] = 0;
                    index++;

                    multipleQuery[index] = 0x0C;
                    index++;

                    multipleQuery[index] = 1;
                    index++;

                    // A returned handle of -1 means the request was not issued; retVal becomes
                    // false and nothing is left to cancel.
                    _pendingServiceDiscReq = _wpaAdapter.P2PServiceDiscoveryRaw(PhysicalAddress.None.GetAddressBytes(), multipleQuery);
                    retVal = (_pendingServiceDiscReq != -1); // block
                }

            }
            catch (Exception exp)
            {
                NativeWifi.traceSrc.TraceEvent(TraceEventType.Error, 0, exp.Message);
            }

            return retVal;

        }


        /// <summary>
        /// Registers a local service for others to discover. For DNS-SD, the query bytes are
        /// query's characters followed by 0, 0x0C and 1, and the response data is service's
        /// characters; a 9-character query gives a 12-byte array. Service_All and any other type
        /// register nothing and return false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool AddP2PService(DCP2PVInterface.P2PServiceType type, string service, string query)
        {
            bool retVal = false;

            int index = 0;
            byte[] multipleQuery = null;

            retVal = false;
            byte[] serviceData = null;

            try
            {
                if (type == DCP2PVInterface.P2PServiceType.Service_All)
                {
                    retVal = false;     // anything registered before
                }
                else if (type == DCP2PVInterface.P2PServiceType.Service_Upnp)
                {
                    retVal = (_wpaAdapter.P2PServiceAddUpnp(0x10, service) != -1);
                }
                else if (type == DCP2PVInterface.P2PServiceType.Service_DnsSD)
                {
                    multipleQuery = new byte[1];

                    serviceData = new byte[1];

                    int entrysize = query.Length + 3;
                    multipleQuery = new byte[entrysize];

                    index = 0;

                    for (int i = 0; i < query.Length; i++)
                    {
                        multipleQuery[index] = (byte)query[i];
                        index++;
                    }

                    multipleQuery[index] = 0;
                    index++;

                    multipleQuery[index] = 0x0C;
                    index++;

                    multipleQuery[index] = 1;
                    index++;

                    serviceData = new byte[service.Length];

                    index = 0;

                    for (int i = 0; i < service.Length; i++)
                    {
                        serviceData[index] = (byte)service[i];
                        index++;
                    }

                    retVal = ( _wpaAdapter.P2PServiceAddDnsSD(multipleQuery, serviceData) != -1);

                }

            }
            catch (Exception exp)
            {
                NativeWifi.traceSrc.TraceEvent(TraceEventType.Error, 0, exp.Message);
            }

            return retVal;

        }

        /// <summary>
        /// The DNS-SD branch uses service for both parts. Its characters form the response data,
        /// and the same characters followed by 0, 0x0C and 1 form the query, so "abc" gives a
        /// 6-byte query and 3 bytes of data.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool AddP2PService(DCP2PVInterface.P2PServiceType type, string service)
        {
            bool retVal = false;

            int index = 0;
            byte[] dnssdQuery = null;

            retVal = false;
            byte[] serviceData = null;

             try
            {

                if (type == DCP2PVInterface.P2PServiceType.Service_All)
                {
                    retVal = false;     // anything registered before
                }
                else if (type == DCP2PVInterface.P2PServiceType.Service_Upnp)
                {
                    retVal = (_wpaAdapter.P2PServiceAddUpnp(0x10, service) != -1);
                }
                else if (type == DCP2PVInterface.P2PServiceType.Service_DnsSD)
                {
                    dnssdQuery = new byte[1];
                    serviceData = new byte[1];

                    int entrysize = service.Length + 3;
                    dnssdQuery = new byte[entrysize];

                    index = 0;

                    for (int i = 0; i < service.Length; i++)
                    {
                        dnssdQuery[index] = (byte)service[i];
                        index++;
                    }

                    // The data is copied before the three trailing bytes are written, so it holds
                    // only the service characters.
                    serviceData = new byte[entrysize - 3];
                    Array.Copy(dnssdQuery, 0, serviceData, 0, entrysize - 3);

                    dnssdQuery[index] = 0;
                    index++;

                    dnssdQuery[index] = 0x0C;
                    index++;

                    dnssdQuery[index] = 1;
                    index++;

                    retVal = (_wpaAdapter.P2PServiceAddDnsSD(dnssdQuery, serviceData) != -1);
                }

            }
            catch (Exception exp)
            {
                NativeWifi.traceSrc.TraceEvent(TraceEventType.Error, 0, exp.Message);
            }

            return retVal;

        }

        /// <summary>
        /// Builds the same DNS-SD query bytes as the two-argument AddP2PService, so passing the
        /// same string removes what that call added. UPnP removal uses 0x10, as adding does.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool RemoveP2PService(DCP2PVInterface.P2PServiceType type, string service)
        {
            bool retVal = false;

            int index = 0;
            byte[] multipleQuery = null;

            retVal = false;
            
            try
            {
                if (type == DCP2PVInterface.P2PServiceType.Service_All)
                {
                    retVal = false;     // anything registered before
                }
                else if (type == DCP2PVInterface.P2PServiceType.Service_Upnp)
                {
                    retVal = (_wpaAdapter.P2PServiceDelUpnp(0x10, service) != -1);
                }
                else if (type == DCP2PVInterface.P2PServiceType.Service_DnsSD)
                {
                    multipleQuery = new byte[1];

                    int entrysize = service.Length + 3;
                    multipleQuery = new byte[entrysize];

                    index = 0;

                    for (int i = 0; i < service.Length; i++)
                    {
                        multipleQuery[index] = (byte)service[i];
                        index++;
                    }

                    multipleQuery[index] = 0;
                    index++;

                    multipleQuery[index] = 0x0C;
                    index++;

                    multipleQuery[index] = 1;
                    index++;

                    retVal = (_wpaAdapter.P2PServiceDelDnsSD(multipleQuery) != -1);
                }

            }
            catch (Exception exp)
            {
                NativeWifi.traceSrc.TraceEvent(TraceEventType.Error, 0, exp.Message);
            }

            return retVal;
        }

        /// <summary>
        /// Sends a service query to one peer address, using the same UPnP call and DNS-SD byte
        /// layout as EnableServiceDiscovery. The handle is not stored in _pendingServiceDiscReq, so
        /// a later EnableServiceDiscovery call does not cancel it. Service_All returns true without
        /// sending anything.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool QueryDeviceService(DCP2PDevice device, DCP2PVInterface.P2PServiceType type, string service)
        {
            bool retVal = false;
            int index = 0;
            byte[] multipleQuery = null;
            byte[] serviceLen = null;

            retVal = false;
            
            try
            {
                if (type == DCP2PVInterface.P2PServiceType.Service_All)
                {
                    retVal = true;     // block
                }
                else if (type == DCP2PVInterface.P2PServiceType.Service_Upnp)
                {
                    // return immediately; event (P2P_SERV_DISC_RESP) is sent to listeners
                    retVal = (_wpaAdapter.P2PServiceDiscoveryUpnp(device.Address.GetAddressBytes(), 0x10, service) != -1);
                }
                else if (type == DCP2PVInterface.P2PServiceType.Service_DnsSD)
                {
                    multipleQuery = new byte[1];
                    serviceLen = new byte[2];
                    serviceLen = BitConverter.GetBytes(service.Length + 5);
                                        
                    byte type1 = 1;
                    byte version = 1;
                    int entrysize = service.Length + 7;
                    multipleQuery = new byte[entrysize];

                    index = 0;
                    multipleQuery[index] = serviceLen[0];
                    index++;

                    multipleQuery[index] = serviceLen[1];
                    index++;

                    multipleQuery[index] = type1;
                    index++;

                    multipleQuery[index] = version;
                    index++;

                    for (int i = 0; i < service.Length; i++)
                    {
                        multipleQuery[index] = (byte)service[i];
                        index++;
                    }

                    multipleQuery[index] = 0;
                    index++;

                    multipleQuery[index] = 0x0C;
                    index++;

                    multipleQuery[index] = 1;
                    index++;

                    // return immediately; event (P2P_SERV_DISC_RESP) is sent to listeners
                    retVal = (_wpaAdapter.P2PServiceDiscoveryRaw(device.Address.GetAddressBytes(), multipleQuery) != -1);
                }
            }
            catch (Exception exp)
            {
                NativeWifi.traceSrc.TraceEvent(TraceEventType.Error, 0, exp.Message);
            }

            return retVal;

        }

        //
        //  List of Display 
        //
        public virtual List<DCRawDevice> GetPairedDisplays()
        {
            // Every address with a saved profile mapping becomes a DCP2PDeviceImpl built from that
            // address alone; no supplicant lookup is made.
            List<DCRawDevice> devices = null;
            DCP2PDeviceImpl d = null;


            List<PhysicalAddress> p2pDevice = GetReconnectableDevices();

            devices = new List<DCRawDevice>(0);
            foreach (PhysicalAddress e in p2pDevice)
            {
                d = new DCP2PDeviceImpl(e);
                devices.Add(d);
            }
            return devices;
        }

        /// <summary>
        /// Returns true only when the display has a saved profile with an SSID and Reconnect hands
        /// back a profile with a non-empty bssidStr. That happens only when the invitation
        /// succeeded and the saved profile has a BSSID string.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool ConnectDisplay(DCRawDevice a)
        {
            bool ret = false;

            if (IsReconnectable(a))
            {
                P2PProfile r = Reconnect(a);
                if (!String.IsNullOrEmpty(r.bssidStr))
                {
                    ret = true;    
                }
            }

            return ret;
        }

        /// <summary>
        /// Encodes s as UTF-8, copies the bytes into native memory, builds a string from them with
        /// the String(sbyte*, int, int) constructor and frees the buffer. Null or empty input is
        /// returned unchanged. P2PConfigDevice compares the result's length with the input's to
        /// decide whether to use it.
        /// </summary>
        public static string StringToUTF8Octecs(String s)
        {
            int i;
            byte[] blob = null;

            string res = null;

            unsafe
            {
                sbyte* pb = null;

                if (!String.IsNullOrEmpty(s))
                {
                    UTF8Encoding utf8 = null;
                    utf8 = new UTF8Encoding();

                    blob = utf8.GetBytes(s);

                    pb = (sbyte*)Module1.@new((uint)blob.Length);

                    for (i = 0; i < blob.Length; i++)
                    {
                        pb[i] = (sbyte)blob[i];
                    }
                    res = new String(pb, 0, blob.Length);

                    Module1.delete(pb);

                    return res;
                }
                else
                {
                    return s;
                }
            }
        }

        /// <summary>
        /// Static setter for the flag shared by all instances.
        /// </summary>
        public static void BlockMultipleConnecReq([MarshalAs(UnmanagedType.U1)] Boolean block)
        {
            block_multi_conn_req = block;
        }

        public virtual void CancelPendingConntionRequest()
        {
            _pendingConnectionReq = false;
        }

        /// <summary>
        /// Shared path for the connect methods. It clears the pending-connection flag, picks the
        /// WPS method from the pin, disconnects the current link, asks the supplicant to connect
        /// and returns the PIN the supplicant reports. A negative result becomes DCException, with
        /// specific messages for -3 and -2.
        /// </summary>
        private string _ConnectPeer(PhysicalAddress mac, string pin, DCWpaSupplicantLib.tag_p2p_wps_method method)
        {
            int result = -1;
            string str = null;
            string outpin = null;

            {
                object[] param = { mac, pin };
                NativeWifi.traceSrc.TraceInformation("WpaWlanAdapter::_ConnectPeer:  {0}  {1} ", param);
            }

            outpin = null;
            _pendingConnectionReq = false;

            // Pin rules: null becomes "" with PIN display, whatever method was passed; "" forces
            // PBC; 8 characters keep the method, except that P2P_PIN_AUTO becomes keypad. Any
            // other length, such as "1234", throws before the supplicant is touched.
            if (pin == null)
            {
                pin = "";
                method = DCWpaSupplicantLib.tag_p2p_wps_method.P2P_PIN_DISPLAY;
            }
            else if (pin.Length==0)
            {
                method = DCWpaSupplicantLib.tag_p2p_wps_method.P2P_PBC;
            }
            else if (pin.Length == 8)
            {
                if (method == DCWpaSupplicantLib.tag_p2p_wps_method.P2P_PIN_AUTO)
                {
                    method = DCWpaSupplicantLib.tag_p2p_wps_method.P2P_PIN_KEYPAD;
                }
            }

            else
            {
                throw new DCException("Inavalid pin");
            }

            result = -1;

            {
                try
                {
                    // If Disconnect throws, P2PConnectPeer is skipped and result stays -1, which
                    // ends in the generic failure exception.
                    _wpaAdapter.Disconnect();

                    result = _wpaAdapter.P2PConnectPeer(mac.GetAddressBytes(), pin, method, false, out outpin);

                }
                catch (Exception exp)
                {
                    NativeWifi.traceSrc.TraceEvent(TraceEventType.Error, 0, exp.Message);
                }

                if (result < 0)
                {
                    str = "P2P Connection Failed: Unknwon Reason";
                    if (result == -3)
                    {
                        str = "P2P Connection Failed: used channel does not support P2P";
                    }
                    else if (result == -2)
                    {
                        str = "P2P Connection Failed: con-current channel does not support P2P";
                    }
                    throw new DCException(str);
                }
            }

            return outpin;
        }

        /// <summary>
        /// Forwards the invitation to the supplicant; errors are only logged.
        /// </summary>
        private void InvitePeerToGroup(string groupIntfName, PhysicalAddress peerAddr, PhysicalAddress goAddr)
        {
            {
                object[] param = { groupIntfName,  peerAddr,  goAddr  };
                NativeWifi.traceSrc.TraceInformation("WpaWlanAdapter::InvitePeerToGroup:  {0}  {1}  {2} ", param);
            }

            try
            {
                _wpaAdapter.P2PInvite(groupIntfName, peerAddr.GetAddressBytes(), goAddr.GetAddressBytes());

            }
            catch (Exception exp)
            {
                NativeWifi.traceSrc.TraceEvent(TraceEventType.Error, 0, exp.Message);
            }
        }

        /// <summary>
        /// Returns the supplicant config path under the user's local application data folder,
        /// creating a two-line default file when none exists. Returns null if that creation fails.
        /// AppendAllText needs the P2P folder to exist already, so a missing folder also ends in
        /// null.
        /// </summary>
        private string GetSupplicantConfigFilePath()
        {
            string path = null;
        
            path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
            path += @"\Pritebex\DirectConnect\Profiles\P2P\WpaSupplicant.config";

            if (!File.Exists(path))
            {
                //If the wpa_supplicant config file does not exist.
                NativeWifi.traceSrc.TraceInformation("Create new supplicant dummy config file");
                try
                {
                    File.AppendAllText(path, "ctrl_interface=dummyNoUse\nupdate_config=1\n");
                }
                catch (Exception exp)
                {
                    NativeWifi.traceSrc.TraceEvent(TraceEventType.Error, 0, exp.Message);
                    path = null;
                }
            }
            return path;
        }

        /// <summary>
        /// Copies an existing log to LastDCWpaSupplicant.log, overwriting any older backup, and
        /// returns the same path. A failing copy is not caught here; in UsingP2PInterface it
        /// reaches that method's catch and marks the supplicant as not running.
        /// </summary>
        private string GetSupplicantLogFilePath()
        {
            string path = null;
            path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
            path += @"\Pritebex\DirectConnect\DCWpaSupplicant.log";

            if (File.Exists(path))
            {
                NativeWifi.traceSrc.TraceInformation("Backup old supplicant log file");
                File.Copy(path, path.Replace("DCWpaSupplicant.log", "LastDCWpaSupplicant.log"), true);

            }

            return path;
        }

        /// <summary>
        /// Loads the saved groups and device map for this interface, then registers each group with
        /// the supplicant. The files live in a folder named after m_intfGuid. "_profiles" is
        /// protected with DPAPI for the current user, using the GUID bytes as extra entropy;
        /// "_profiles_devices" is plain BinaryFormatter data. A failure reading either file leaves
        /// both dictionaries empty and skips registration.
        /// </summary>
        private void _LoadP2pProfiles()
        {
            string path = null;
            int i = 0;
            P2PProfile profile;

            Stream stream = null;
            try
            {
                path = Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
                path += @"\Pritebex\DirectConnect\Profiles\P2P\p2p_" + m_intfGuid.ToString();
                path += @"\_profiles";

                byte[] data = File.ReadAllBytes(path);
                byte[] entropy = m_intfGuid.ToByteArray();
                byte[] decrypted = ProtectedData.Unprotect(data, entropy, DataProtectionScope.CurrentUser);

                MemoryStream m = new MemoryStream(decrypted);
                IFormatter formatter = new BinaryFormatter();
                _p2pProfiles = (Dictionary<string, P2PProfile>)formatter.Deserialize(m);
                m.Close();


                // Appending to the full profile path gives "_profiles_devices" in the same folder,
                // the name _SaveP2pProfiles writes.
                path += @"_devices";

                stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                _p2pDeviceProfileNames = (Dictionary<string, string>)formatter.Deserialize(stream);


            }
            catch (Exception exp)
            {
                // Both dictionaries are reset together, even when only the device file failed, so
                // profiles read from the first file are dropped. Later methods rely on the
                // dictionaries not being null after a P2P start.
                _p2pDeviceProfileNames = new Dictionary<string, string>();
                _p2pProfiles = new Dictionary<string, P2PProfile>();
                NativeWifi.traceSrc.TraceEvent(TraceEventType.Error, 0, exp.Message);
                return;
            }
            finally
            {
                if (stream != null) stream.Close();
            }
            {

                // Each saved group is re-registered with the supplicant, with bssidStr read as a
                // text address. A failure on one entry is logged and the rest continue.
                foreach (KeyValuePair<string, P2PProfile> entry in _p2pProfiles)
                {
                    profile = entry.Value;
                    try
                    {

                        // A missing or malformed bssidStr makes Parse throw. The catch skips just
                        // this profile, and the loop continues with the next.
                        byte[] bssid = PhysicalAddress.Parse(profile.bssidStr).GetAddressBytes();

                        _wpaAdapter.P2PConfigPersistedGroup(
                            profile.ssid,
                            profile.psk,
                            profile.goMode,
                            bssid);

                    }
                    catch (Exception exp)
                    {
                        NativeWifi.traceSrc.TraceEvent(TraceEventType.Error, 0, exp.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Writes both dictionaries in the layout _LoadP2pProfiles reads. The serialized profiles
        /// are protected with DPAPI for the current user, using the interface GUID bytes as
        /// entropy, and written to "_profiles"; the folder is created if needed. The device map is
        /// serialized directly to "_profiles_devices". Each file is replaced, not appended to.
        /// Errors are only logged, and if the second write fails the first file has already been
        /// replaced.
        /// </summary>
        private void _SaveP2pProfiles()
        {
            string path = null;
            MemoryStream m = null;
            Stream stream = null;
            Stream stream1 = null;

            IFormatter formatter = null;

            try
            {

                formatter = new BinaryFormatter();

                m = new MemoryStream();
                formatter.Serialize(m, _p2pProfiles);
                // MemoryStream.ToArray still works after Close, so the buffer can be read after
                // the stream is closed.
                m.Close();

                byte[] data = m.ToArray();
                byte[] entropy = m_intfGuid.ToByteArray();

                byte[] encrypted = ProtectedData.Protect(data, entropy, DataProtectionScope.CurrentUser);

                path = Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
                path += @"\Pritebex\DirectConnect\Profiles\P2P\p2p_" + m_intfGuid.ToString();

                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                path += @"\_profiles";

                stream1 = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None);

                stream1.Write(encrypted, 0, encrypted.Length);

                stream1.Close();

                path += "_devices";
                stream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None);
                formatter.Serialize(stream, _p2pDeviceProfileNames);
                stream.Close();
            }
            catch (Exception exp)
            {
                NativeWifi.traceSrc.TraceEvent(TraceEventType.Error, 0, exp.Message);
            }
        }

        /// <summary>
        /// Finds the profile name for the device's address, first by exact key and then by the
        /// first key equal to it when the first hex digit is ignored, and returns that profile. A
        /// missing mapping, or a name no longer in _p2pProfiles, gives a default P2PProfile, whose
        /// SSID the callers test.
        /// </summary>
        private P2PProfile _GetSavedP2pProfile(DCRawDevice d)
        {
            string key = null;
            P2PProfile profile = new P2PProfile();
            key = null;

            if (_p2pDeviceProfileNames.ContainsKey(d.Address.ToString()))
            {
                key = _p2pDeviceProfileNames[d.Address.ToString()];
            }
            else
            {
                foreach (KeyValuePair<string, string> entry in _p2pDeviceProfileNames)
                {
                    PhysicalAddress mac = PhysicalAddress.Parse(entry.Key);
                    if (String.Compare(mac.ToString(), 1, d.Address.ToString(), 1, d.Address.ToString().Length - 1) == 0)
                    {
                        key = entry.Value;
                        break;
                    }
                }
            }
            if (key != null && _p2pProfiles.ContainsKey(key))
            {
                profile = _p2pProfiles[key];
            }

            return profile;
        }

        /// <summary>
        /// With disposing true the supplicant is released first, and base.Dispose(true) runs in
        /// finally so it happens even if the release throws. The finalizer path goes straight to
        /// base.Dispose(false) without touching the supplicant objects.
        /// </summary>
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {

                try
                {
                    ReleaseSupplicant();
                }
                finally
                {
                    base.Dispose(true);
                }

            }
            else
            {
                base.Dispose(false);
            }
        }

        //
        // DCWFDInterface
        //
        public virtual DCWiFiDisplay.DCWFDDeviceInfo DCWFDDeviceInfoSub
        {
            // Write-only: each Wi-Fi Display setter in this group turns its value into an IE
            // string and sends it with SetDisplayIEsCmd. A null value, or a null adapter before
            // start or after release, is ignored silently.
            set
            {
                if (value != null)
                {
                    if (_wpaAdapter != null)
                    {
                        _wpaAdapter.SetDisplayIEsCmd(value.ToIEString());           
                    }
                }
            }
        }
        public virtual DCWiFiDisplay.DCWFDAssociatedBSSID DCWFDAssociatedBSSIDSub
        {
            set
            {
                if (value != null)
                {
                    if (_wpaAdapter != null)
                    {
                        _wpaAdapter.SetDisplayIEsCmd(value.ToIEString());
                    }
                }
            }
        }
        public virtual DCWiFiDisplay.DCWFDAudioFormats DCWFDAudioFormatsSub
        {
            set
            {
                if (value != null)
                {
                    if (_wpaAdapter != null)
                    {
                        _wpaAdapter.SetDisplayIEsCmd(value.ToIEString());
                    }
                }
            }
        }
        public virtual DCWiFiDisplay.DCWFDVideoFormats DCWFDVideoFormatsSub
        {
            set
            {
                if (value != null)
                {
                    if (_wpaAdapter != null)
                    {
                        _wpaAdapter.SetDisplayIEsCmd(value.ToIEString());
                    }
                }
            }
        }
        public virtual DCWiFiDisplay.DCWFD3DVideoFormats DCWFD3DVideoFormatsSub
        {
            set
            {
                if (value != null)
                {
                    if (_wpaAdapter != null)
                    {
                        _wpaAdapter.SetDisplayIEsCmd(value.ToIEString());
                    }
                }
            }
        }
        public virtual DCWiFiDisplay.DCWFDContentProtection DCWFDContentProtectionSub
        {
            set
            {
                if (value != null)
                {
                    if (_wpaAdapter != null)
                    {
                        _wpaAdapter.SetDisplayIEsCmd(value.ToIEString());
                    }
                }
            }
        }
        public virtual DCWiFiDisplay.DCWFDCoupledSinkInfo DCWFDCoupledSinkInfoSub
        {
            set
            {
                if (value != null)
                {
                    if (_wpaAdapter != null)
                    {
                        _wpaAdapter.SetDisplayIEsCmd(value.ToIEString());
                    }
                }
            }
        }
        public virtual DCWiFiDisplay.DCWFDExtendedCapability DCWFDExtendedCapabilitySub
        {
            set
            {
                if (value != null)
                {
                    if (_wpaAdapter != null)
                    {
                        _wpaAdapter.SetDisplayIEsCmd(value.ToIEString());
                    }
                }
            }
        }
        /// <summary>
        /// Follows the same pattern: the local IP address element is sent through the same
        /// SetDisplayIEsCmd call as the other display elements.
        /// </summary>
        public virtual DCWiFiDisplay.DCWFDLocalIPAddress DCWFDLocalIPAddressSub
        {
            set
            {
                if (value != null)
                {
                    if (_wpaAdapter != null)
                    {
                        _wpaAdapter.SetDisplayIEsCmd(value.ToIEString());
                    }
                }
            }
        }
        public virtual DCWiFiDisplay.DCWFDSessionInfo DCWFDSessionInfoSub
        {
            set
            {
                if (value != null)
                {
                    if (_wpaAdapter != null)
                    {
                        _wpaAdapter.SetDisplayIEsCmd(value.ToIEString());
                    }
                }
            }
        }

    }
}
