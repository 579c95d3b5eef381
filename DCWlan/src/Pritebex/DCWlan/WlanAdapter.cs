/*
 * Wraps one wireless interface over the Native Wifi API. A constructor enumerates the interfaces
 * and keeps the GUID of the first match, and every later call passes that GUID to wlanapi together
 * with the shared NativeWifi.Handle. Native results are read at fixed byte offsets of the wlanapi
 * structures, copied into managed values, and freed with WlanFreeMemory inside the same call, so
 * no native memory outlives a method. Failures surface as Win32 codes, or for getters as null, 0,
 * or an unknown or invalid enum value. Scan entries become DCNetworkImpl objects that decode BSS
 * fields and information elements, and profiles round-trip through WLANProfile XML with a host
 * profile embedded as an extra element.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using DCWlanProfile;

namespace Pritebex.DCWlan
{
    public enum _WLAN_INTERFACE_STATE
    {
        wlan_interface_state_not_ready = 0,
        wlan_interface_state_connected = 1,
        wlan_interface_state_ad_hoc_network_formed = 2,
        wlan_interface_state_disconnecting = 3,
        wlan_interface_state_disconnected = 4,
        wlan_interface_state_associating = 5,
        wlan_interface_state_discovering = 6,
        wlan_interface_state_authenticating = 7,
    }

    public enum _DOT11_PHY_TYPE : uint
    {
        dot11_phy_type_unknown = 0,
        /// <summary>
        /// any and unknown share the value 0, so they compare equal; GetRadioPhyType's fallback is
        /// therefore also the "any" value.
        /// </summary>
        dot11_phy_type_any = 0,
        dot11_phy_type_fhss = 1,
        dot11_phy_type_dsss = 2,
        dot11_phy_type_irbaseband = 3,
        dot11_phy_type_ofdm = 4,
        dot11_phy_type_hrdsss = 5,
        dot11_phy_type_erp = 6,
        dot11_phy_type_ht = 7,
    }

    public enum _DOT11_RADIO_STATE
    {
        dot11_radio_state_unknown = 0,
        dot11_radio_state_on = 1,
        dot11_radio_state_off = 2,
    }

    public enum _WLAN_POWER_SETTING
    {
        wlan_power_setting_no_saving = 0,
        wlan_power_setting_low_saving = 1,
        wlan_power_setting_medium_saving = 2,
        wlan_power_setting_maximum_saving = 3,
        /// <summary>
        /// Not a state the driver reports here; GetPowerSetting returns it when the query fails.
        /// </summary>
        wlan_power_setting_invalid = 4,
    }

    /// <summary>
    /// One wireless interface over the Native Wifi API (wlanapi). Members return the Win32 error
    /// code of the call they make (0 on success) unless they return data.
    /// </summary>
    internal class WlanAdapter : IDisposable
    {
        // WLAN_INTF_OPCODE values
        const uint OP_AUTOCONF_ENABLED = 1, OP_RADIO_STATE = 4, OP_INTERFACE_STATE = 6, OP_CURRENT_CONNECTION = 7,
            OP_CHANNEL_NUMBER = 8, OP_HOSTED_NETWORK_CAPABLE = 15, OP_POWER_SETTING = 0x10000103;
        /// <summary>
        /// Codes this class produces itself: ERROR_NOT_FOUND when no interface matches, and
        /// ERROR_INVALID_STATE when the wlanapi handle is not open.
        /// </summary>
        const uint ERROR_NOT_FOUND = 1168, ERROR_INVALID_STATE = 5023;
        /// <summary>
        /// Caps PHY counts read from native buffers, so a bad count cannot drive the loops past 64
        /// entries.
        /// </summary>
        const int MAX_PHY = 64;

        public Guid m_intfGuid;
        public string m_intfDesc = "";
        public _WLAN_INTERFACE_STATE m_state;
        /// <summary>
        /// Holds the outcome of construction: the enumeration code, the GetState code for a matched
        /// interface, or ERROR_NOT_FOUND.
        /// </summary>
        protected uint m_error;
        /// <summary>
        /// The radio and PHY arrays start empty and are only replaced by a successful
        /// GetRadioStates or GetRadioTypes; until then, counts are 0 and lookups return unknown.
        /// </summary>
        private _DOT11_RADIO_STATE[] m_softRadio = new _DOT11_RADIO_STATE[0];
        private _DOT11_RADIO_STATE[] m_hardRadio = new _DOT11_RADIO_STATE[0];
        private _DOT11_PHY_TYPE[] m_phyTypes = new _DOT11_PHY_TYPE[0];

        /// <summary>The first interface.</summary>
        public WlanAdapter() { Open(i => true); }

        /// <summary>The first interface whose description is the given one.</summary>
        public WlanAdapter(string description) { Open(i => i.Value == description); }

        /// <summary>
        /// Matches by GUID; like the other constructors it never throws when nothing matches, so
        /// callers must check GetWlanErrorCode.
        /// </summary>
        public WlanAdapter(Guid guid) { Open(i => i.Key == guid); }

        /// <summary>Lists the interfaces: guid and description.</summary>
        internal static List<KeyValuePair<Guid, string>> EnumInterfaces(out uint error)
        {
            List<KeyValuePair<Guid, string>> list = new List<KeyValuePair<Guid, string>>();
            IntPtr p = IntPtr.Zero;
            // With no open handle, wlanapi is not called at all; the list comes back empty and
            // error is ERROR_INVALID_STATE.
            error = NativeWifi.Handle == IntPtr.Zero ? ERROR_INVALID_STATE : NativeWifi.WlanEnumInterfaces(NativeWifi.Handle, IntPtr.Zero, out p);
            if (error != 0) return list;
            // WLAN_INTERFACE_INFO_LIST: count, index, then entries of guid, WCHAR[256], state
            int n = Marshal.ReadInt32(p);
            for (int i = 0; i < n; i++)
            {
                // Each WLAN_INTERFACE_INFO is 532 bytes: a 16-byte GUID, a 512-byte description
                // and a 4-byte state, after the 8-byte list header. The description string starts
                // right after the GUID, at entry offset 16.
                IntPtr e = p + 8 + i * 532;
                list.Add(new KeyValuePair<Guid, string>((Guid)Marshal.PtrToStructure(e, typeof(Guid)), Marshal.PtrToStringUni(e + 16)));
            }
            NativeWifi.WlanFreeMemory(p);
            return list;
        }

        private void Open(Predicate<KeyValuePair<Guid, string>> match)
        {
            // EnumInterfaces writes m_error first; a match then overwrites it with the GetState
            // result.
            foreach (KeyValuePair<Guid, string> i in EnumInterfaces(out m_error))
            {
                if (match(i))
                {
                    m_intfGuid = i.Key;
                    m_intfDesc = i.Value;
                    m_error = GetState();
                    return;
                }
            }
            // An empty list, or one with no match, is reported as ERROR_NOT_FOUND, but only when
            // the enumeration itself succeeded, so an enumeration failure code is kept as it is.
            if (m_error == 0) m_error = ERROR_NOT_FOUND;
        }

        public uint GetWlanErrorCode() { return m_error; }

        #region query helpers
        private uint Query(uint opcode, out byte[] data)
        {
            data = null;
            uint size;
            IntPtr p;
            uint ret = NativeWifi.WlanQueryInterface(NativeWifi.Handle, ref m_intfGuid, opcode, IntPtr.Zero, out size, out p, IntPtr.Zero);
            if (ret == 0)
            {
                // The native buffer is copied into a managed array and freed at once; on failure
                // data stays null and nothing needs freeing.
                data = new byte[size];
                Marshal.Copy(p, data, 0, (int)size);
                NativeWifi.WlanFreeMemory(p);
            }
            return ret;
        }

        private uint QueryUInt(uint opcode, out uint value)
        {
            byte[] d;
            uint ret = Query(opcode, out d);
            // A failed query or a reply shorter than four bytes yields 0, so callers must check
            // the return code to tell failure from a real 0.
            value = (ret == 0 && d.Length >= 4) ? BitConverter.ToUInt32(d, 0) : 0;
            return ret;
        }

        private uint SetUInt(uint opcode, uint value)
        {
            // A four-byte unmanaged buffer carries the value; the finally block frees it even if
            // WlanSetInterface throws.
            IntPtr p = Marshal.AllocHGlobal(4);
            try
            {
                Marshal.WriteInt32(p, (int)value);
                return NativeWifi.WlanSetInterface(NativeWifi.Handle, ref m_intfGuid, opcode, 4, p, IntPtr.Zero);
            }
            finally { Marshal.FreeHGlobal(p); }
        }

        /// <summary>WLAN_CONNECTION_ATTRIBUTES of the current link, or null.</summary>
        private byte[] CurrentConnection()
        {
            byte[] d;
            // Gives null when the query fails or the reply is shorter than 560 bytes; the CA_
            // constants below are byte offsets into this buffer.
            return (Query(OP_CURRENT_CONNECTION, out d) == 0 && d.Length >= 560) ? d : null;
        }
        // offsets in WLAN_CONNECTION_ATTRIBUTES
        const int CA_PROFILE = 8, CA_SSID = 520, CA_BSSID = 560, CA_PHY = 568, CA_QUALITY = 576;
        #endregion

        #region state, radio, power
        public uint GetState()
        {
            uint s;
            uint ret = QueryUInt(OP_INTERFACE_STATE, out s);
            // m_state changes only on success, so a failed query leaves the last known state in
            // place.
            if (ret == 0) m_state = (_WLAN_INTERFACE_STATE)s;
            return ret;
        }

        /// <summary>Reads the software and hardware state of each radio (PHY).</summary>
        public uint GetRadioStates()
        {
            byte[] d;
            uint ret = Query(OP_RADIO_STATE, out d);
            if (ret != 0) return ret;
            // WLAN_RADIO_STATE: count, then per PHY: index, software state, hardware state
            int n = Math.Min(BitConverter.ToInt32(d, 0), MAX_PHY);
            m_softRadio = new _DOT11_RADIO_STATE[n];
            m_hardRadio = new _DOT11_RADIO_STATE[n];
            for (int i = 0; i < n; i++)
            {
                m_softRadio[i] = (_DOT11_RADIO_STATE)BitConverter.ToInt32(d, 4 + i * 12 + 4);
                m_hardRadio[i] = (_DOT11_RADIO_STATE)BitConverter.ToInt32(d, 4 + i * 12 + 8);
            }
            return 0;
        }

        /// <summary>Reads the PHY types from the interface capability.</summary>
        public uint GetRadioTypes()
        {
            IntPtr p;
            uint ret = NativeWifi.WlanGetInterfaceCapability(NativeWifi.Handle, ref m_intfGuid, IntPtr.Zero, out p);
            if (ret != 0) return ret;
            // WLAN_INTERFACE_CAPABILITY: type, dot11d, max ssid list, max bssid list, count, PHY types
            int n = Math.Min(Marshal.ReadInt32(p, 16), MAX_PHY);
            m_phyTypes = new _DOT11_PHY_TYPE[n];
            for (int i = 0; i < n; i++)
            {
                m_phyTypes[i] = (_DOT11_PHY_TYPE)(uint)Marshal.ReadInt32(p, 20 + 4 * i);
            }
            NativeWifi.WlanFreeMemory(p);
            return 0;
        }

        /// <summary>
        /// Counts the radios seen by the last successful GetRadioStates, so it is 0 until that
        /// method has run.
        /// </summary>
        public int GetRadioNumber() { return m_softRadio.Length; }

        /// <summary>
        /// The index is checked against the cached array; out-of-range indexes give the unknown
        /// value rather than throwing.
        /// </summary>
        public _DOT11_PHY_TYPE GetRadioPhyType(uint i) { return i < m_phyTypes.Length ? m_phyTypes[i] : _DOT11_PHY_TYPE.dot11_phy_type_unknown; }

        public _DOT11_RADIO_STATE GetSoftwareRadio(uint i) { return i < m_softRadio.Length ? m_softRadio[i] : _DOT11_RADIO_STATE.dot11_radio_state_unknown; }

        /// <summary>State of the hardware switch, the same for every radio.</summary>
        public _DOT11_RADIO_STATE GetHardwareRadio()
        {
            // Refreshes the radio states on every call and reads PHY 0 only; a failed refresh or a
            // reply with no PHYs gives unknown.
            if (GetRadioStates() != 0 || m_hardRadio.Length == 0) return _DOT11_RADIO_STATE.dot11_radio_state_unknown;
            return m_hardRadio[0];
        }

        public uint EnableSoftRadio(uint n, bool on)
        {
            // Builds one 12-byte PHY_RADIO_STATE: the PHY index, the requested software state, and
            // 0 for the hardware state.
            IntPtr p = Marshal.AllocHGlobal(12);
            try
            {
                Marshal.WriteInt32(p, (int)n);
                Marshal.WriteInt32(p, 4, (int)(on ? _DOT11_RADIO_STATE.dot11_radio_state_on : _DOT11_RADIO_STATE.dot11_radio_state_off));
                Marshal.WriteInt32(p, 8, 0);
                return NativeWifi.WlanSetInterface(NativeWifi.Handle, ref m_intfGuid, OP_RADIO_STATE, 12, p, IntPtr.Zero);
            }
            finally { Marshal.FreeHGlobal(p); }
        }

        public _WLAN_POWER_SETTING GetPowerSetting()
        {
            uint v;
            // Any query failure is mapped to wlan_power_setting_invalid instead of an error code.
            return QueryUInt(OP_POWER_SETTING, out v) == 0 ? (_WLAN_POWER_SETTING)v : _WLAN_POWER_SETTING.wlan_power_setting_invalid;
        }

        public uint SetPowerSetting(_WLAN_POWER_SETTING s) { return SetUInt(OP_POWER_SETTING, (uint)s); }

        /// <summary>Auto configuration (the OS managing the connections) on or off.</summary>
        public bool IsACMControlOn()
        {
            uint v;
            return QueryUInt(OP_AUTOCONF_ENABLED, out v) == 0 && v != 0;
        }

        /// <summary>
        /// Sends 1 or 0 as a four-byte value; the result is a Win32 code.
        /// </summary>
        public uint EnableACMControl(bool on) { return SetUInt(OP_AUTOCONF_ENABLED, on ? 1u : 0u); }
        #endregion

        #region current link
        public virtual string GetCurrentSsid()
        {
            byte[] c = CurrentConnection();
            // A DOT11_SSID holds a 4-byte length at offset 520 and up to 32 bytes of SSID from
            // 524. The length is capped at 32 and decoded as UTF-8; with no current connection,
            // the result is an empty string.
            return c == null ? "" : Encoding.UTF8.GetString(c, CA_SSID + 4, Math.Min(BitConverter.ToInt32(c, CA_SSID), 32));
        }

        public virtual byte[] GetCurrentBssid()
        {
            byte[] c = CurrentConnection();
            if (c == null) return null;
            byte[] b = new byte[6];
            // The BSSID is the six bytes at offset 560; the result is null when there is no
            // current connection.
            Array.Copy(c, CA_BSSID, b, 0, 6);
            return b;
        }

        public virtual uint GetCurrentChannel()
        {
            uint ch;
            // The return code is discarded; because QueryUInt zeroes the value on failure, a
            // failed query reads as channel 0.
            QueryUInt(OP_CHANNEL_NUMBER, out ch);
            return ch;
        }

        public virtual uint GetCurrentSignal()
        {
            byte[] c = CurrentConnection();
            // Reads the signal quality word at offset 576; with no current connection the result
            // is 0.
            return c == null ? 0 : BitConverter.ToUInt32(c, CA_QUALITY);
        }

        public _DOT11_PHY_TYPE GetCurrentPhyType()
        {
            byte[] c = CurrentConnection();
            return c == null ? _DOT11_PHY_TYPE.dot11_phy_type_unknown : (_DOT11_PHY_TYPE)BitConverter.ToUInt32(c, CA_PHY);
        }

        public virtual string GetCurrentProfileName()
        {
            byte[] c = CurrentConnection();
            // The profile name fills offsets 8 to 519 as 256 UTF-16 characters; the trailing NUL
            // padding is trimmed.
            return c == null ? null : Encoding.Unicode.GetString(c, CA_PROFILE, 512).TrimEnd('\0');
        }

        public static DCWirelessBand ConvertPhyTypeToBand(_DOT11_PHY_TYPE t)
        {
            // Maps a PHY type to a band: DSSS and HR-DSSS give B, OFDM gives A, ERP gives G and HT
            // gives N. Every other type, including FHSS and IR baseband, gives unknown.
            switch (t)
            {
                case _DOT11_PHY_TYPE.dot11_phy_type_dsss:
                case _DOT11_PHY_TYPE.dot11_phy_type_hrdsss: return DCWirelessBand.DC_DOT11B;
                case _DOT11_PHY_TYPE.dot11_phy_type_ofdm: return DCWirelessBand.DC_DOT11A;
                case _DOT11_PHY_TYPE.dot11_phy_type_erp: return DCWirelessBand.DC_DOT11G;
                case _DOT11_PHY_TYPE.dot11_phy_type_ht: return DCWirelessBand.DC_DOT11N;
                default: return DCWirelessBand.DC_DOT11_Unknown;
            }
        }

        /// <summary>
        /// Channel number of a centre frequency in MHz (kHz values are scaled down): 2.4 GHz
        /// channels 1-13 are 5 MHz apart from 2412, 14 is 2484; 5 GHz channels are (f - 5000) / 5.
        /// 0 when the frequency is not a channel of the band.
        /// </summary>
        public static uint ConvertGHztoCh(uint freq, DCWirelessBand band)
        {
            // Values above one million are taken as kHz. For example, 2437000 becomes 2437, which
            // falls in the 2.4 GHz range, and (2437 - 2407) / 5 gives channel 6.
            if (freq > 1000000) freq /= 1000;
            if (band == DCWirelessBand.DC_DOT11A || band == DCWirelessBand.DC_DOT11AN)
            {
                // The A and AN bands accept only frequencies between 5000 and 6000 MHz; 5180 gives
                // (5180 - 5000) / 5 = 36. The division truncates, so an off-grid frequency such as
                // 5182 also gives 36.
                return (freq > 5000 && freq < 6000) ? (freq - 5000) / 5 : 0;
            }
            if (freq == 2484) return 14;
            // Outside 2412 to 2472, with 2484 as the one exception, the result is 0; 2472 gives
            // (2472 - 2407) / 5 = 13.
            return (freq >= 2412 && freq <= 2472) ? (freq - 2407) / 5 : 0;
        }
        #endregion

        #region profiles
        /// <summary>Writes the profile as WLAN profile XML; a host profile keeps its settings inside.</summary>
        public virtual uint CreateNewProfile(DCProfile profile)
        {
            // Overwrite is true, so an existing profile with the same name is replaced.
            return ImportProfile(ToXml(profile), true);
        }

        internal static string ToXml(DCProfile profile)
        {
            WLANProfile p = new WLANProfile();
            p.Profile = profile;
            DCHostProfile host = profile as DCHostProfile;
            if (host != null)
            {
                XmlDocument doc = new XmlDocument();
                using (XmlWriter w = doc.CreateNavigator().AppendChild())
                {
                    // XmlSerializer names the root element after the type, which lets FromXml find
                    // this element by the DCHostProfile type name.
                    new XmlSerializer(typeof(DCHostProfile)).Serialize(w, host);
                }
                // The serialized host profile rides in the extension elements of WLANProfile, next
                // to the base profile in p.Profile.
                p.Any1 = new XmlElement[] { doc.DocumentElement };
            }
            StringWriter sw = new StringWriter();
            new XmlSerializer(typeof(WLANProfile)).Serialize(sw, p);
            return sw.ToString();
        }

        internal static DCProfile FromXml(string xml)
        {
            WLANProfile p = (WLANProfile)new XmlSerializer(typeof(WLANProfile)).Deserialize(new StringReader(xml));
            if (p.Any1 != null)
            {
                foreach (XmlElement e in p.Any1)
                {
                    // The first extension element whose local name is DCHostProfile wins, and the
                    // full host profile is returned. Without one, the base profile from the
                    // standard XML is returned.
                    if (e.LocalName == typeof(DCHostProfile).Name)
                    {
                        return (DCHostProfile)new XmlSerializer(typeof(DCHostProfile)).Deserialize(new XmlNodeReader(e));
                    }
                }
            }
            return p.Profile;
        }

        public virtual DCProfile GetProfile(string name)
        {
            string xml = ExportProfile(name);
            // A failed export gives null rather than an error code.
            return xml == null ? null : FromXml(xml);
        }

        /// <summary>The first stored profile that is a host profile, or null.</summary>
        public DCHostProfile GetHostProfile()
        {
            // GetProfiles returns null on failure, which is treated as an empty list. Every
            // profile is exported and parsed in list order until one turns out to be a host
            // profile.
            foreach (string name in GetProfiles() ?? new string[0])
            {
                DCHostProfile p = GetProfile(name) as DCHostProfile;
                if (p != null) return p;
            }
            return null;
        }

        public virtual unsafe uint EditProfileUI(string name, HWND__* hWnd)
        {
            uint reason;
            // The profile editor dialog is opened with hWnd as its owner; the reason code it
            // reports is discarded.
            return NativeWifi.WlanUIEditProfile(NativeWifi.WLAN_CLIENT_VERSION, name, ref m_intfGuid, (IntPtr)hWnd, 0, IntPtr.Zero, out reason);
        }

        public virtual uint DeleteProfile(string name)
        {
            return NativeWifi.WlanDeleteProfile(NativeWifi.Handle, ref m_intfGuid, name, IntPtr.Zero);
        }

        public virtual uint RenameProfile(string oldname, string newname)
        {
            return NativeWifi.WlanRenameProfile(NativeWifi.Handle, ref m_intfGuid, oldname, newname, IntPtr.Zero);
        }

        public virtual uint SetProfilePosition(string name, uint pos)
        {
            return NativeWifi.WlanSetProfilePosition(NativeWifi.Handle, ref m_intfGuid, name, pos, IntPtr.Zero);
        }

        /// <summary>The profile XML with the key in plain text, or null.</summary>
        public virtual string ExportProfile(string name)
        {
            IntPtr p;
            uint flags = 4; // WLAN_PROFILE_GET_PLAINTEXT_KEY
            if (NativeWifi.WlanGetProfile(NativeWifi.Handle, ref m_intfGuid, name, IntPtr.Zero, out p, ref flags, IntPtr.Zero) != 0) return null;
            // The XML is copied into a managed string before the native buffer is freed.
            string xml = Marshal.PtrToStringUni(p);
            NativeWifi.WlanFreeMemory(p);
            return xml;
        }

        public virtual uint ImportProfile(string xml, bool overWrite)
        {
            uint reason;
            // The flags argument is 0, and the reason code wlanapi reports on rejection is
            // discarded; only the return code reaches the caller.
            return NativeWifi.WlanSetProfile(NativeWifi.Handle, ref m_intfGuid, 0, xml, null, overWrite, IntPtr.Zero, out reason);
        }

        public virtual string[] GetProfiles()
        {
            IntPtr p;
            if (NativeWifi.WlanGetProfileList(NativeWifi.Handle, ref m_intfGuid, IntPtr.Zero, out p) != 0) return null;
            // WLAN_PROFILE_INFO_LIST: count, index, then entries of WCHAR[256] and flags
            string[] names = new string[Marshal.ReadInt32(p)];
            // Each WLAN_PROFILE_INFO is 516 bytes: a 512-byte name followed by 4 bytes of flags,
            // starting after the 8-byte header.
            for (int i = 0; i < names.Length; i++) names[i] = Marshal.PtrToStringUni(p + 8 + i * 516);
            NativeWifi.WlanFreeMemory(p);
            return names;
        }

        public virtual uint ConnectProfile(string name)
        {
            NativeWifi.WLAN_CONNECTION_PARAMETERS cp = new NativeWifi.WLAN_CONNECTION_PARAMETERS();
            cp.strProfile = name;
            cp.dot11BssType = 3; // any
            return NativeWifi.WlanConnect(NativeWifi.Handle, ref m_intfGuid, ref cp, IntPtr.Zero);
        }

        public virtual uint DisconnectNetwork()
        {
            return NativeWifi.WlanDisconnect(NativeWifi.Handle, ref m_intfGuid, IntPtr.Zero);
        }
        #endregion

        #region scan
        public virtual uint Scan()
        {
            // Starts a scan on this interface only. Results are read later through GetNetworkList.
            return NativeWifi.WlanScan(NativeWifi.Handle, ref m_intfGuid, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
        }

        public virtual DCNetwork[] GetNetworkList() { return GetBSSScanList(); }

        /// <summary>The BSS entries of the last scan, or null.</summary>
        public DCNetwork[] GetBSSScanList()
        {
            IntPtr p;
            // Requests every BSS type (3) without a security filter; on failure the result is
            // null, not an empty array.
            if (NativeWifi.WlanGetNetworkBssList(NativeWifi.Handle, ref m_intfGuid, IntPtr.Zero, 3, false, IntPtr.Zero, out p) != 0) return null;
            int n = Marshal.ReadInt32(p, 4);
            DCNetwork[] list = new DCNetwork[n];
            for (int i = 0; i < n; i++)
            {
                // Entries are 360 bytes each after the 8-byte header. Each is copied whole, and
                // its IE offset (352) and size (356) are relative to the entry's own start, so the
                // IEs are copied from e + ieOffset.
                IntPtr e = p + 8 + i * 360; // WLAN_BSS_ENTRY
                byte[] entry = new byte[360];
                Marshal.Copy(e, entry, 0, 360);
                int ieOffset = BitConverter.ToInt32(entry, 352), ieSize = BitConverter.ToInt32(entry, 356);
                byte[] ies = new byte[ieSize];
                Marshal.Copy(e + ieOffset, ies, 0, ieSize);
                list[i] = new DCNetworkImpl(entry, ies);
            }
            NativeWifi.WlanFreeMemory(p);
            return list;
        }
        #endregion

        #region hosted network (soft AP)
        private IntPtr HostedStatus()
        {
            IntPtr p;
            // Gives IntPtr.Zero when the status query fails; otherwise the caller owns the buffer
            // and must free it.
            return NativeWifi.WlanHostedNetworkQueryStatus(NativeWifi.Handle, out p, IntPtr.Zero) == 0 ? p : IntPtr.Zero;
        }

        public bool IsHostedNetworkCapable()
        {
            uint v;
            return QueryUInt(OP_HOSTED_NETWORK_CAPABLE, out v) == 0 && v != 0;
        }

        public bool IsHostedNetworkEnabled()
        {
            uint size, type;
            IntPtr p;
            // Property 3 is the hosted network's enabled flag, returned as a four-byte BOOL; a
            // failed query counts as not enabled.
            if (NativeWifi.WlanHostedNetworkQueryProperty(NativeWifi.Handle, 3, out size, out p, out type, IntPtr.Zero) != 0) return false;
            bool on = Marshal.ReadInt32(p) != 0;
            NativeWifi.WlanFreeMemory(p);
            return on;
        }

        public uint EnableWlanHostedNetwork(bool enable)
        {
            IntPtr p = Marshal.AllocHGlobal(4);
            try
            {
                uint reason;
                Marshal.WriteInt32(p, enable ? 1 : 0);
                // Writes the enabled flag as a four-byte BOOL; the failure reason code is
                // discarded.
                return NativeWifi.WlanHostedNetworkSetProperty(NativeWifi.Handle, 3, 4, p, out reason, IntPtr.Zero);
            }
            finally { Marshal.FreeHGlobal(p); }
        }

        public uint StopWlanHostedNetwork()
        {
            uint reason;
            return NativeWifi.WlanHostedNetworkForceStop(NativeWifi.Handle, out reason, IntPtr.Zero);
        }

        public virtual bool IsSoftAPRunning()
        {
            IntPtr p = HostedStatus();
            if (p == IntPtr.Zero) return false;
            // State value 2 is the active state; the first word of the status holds it.
            bool active = Marshal.ReadInt32(p) == 2;
            NativeWifi.WlanFreeMemory(p);
            return active;
        }

        /// <summary>The virtual interface of the hosted network (boxed Guid), or null.</summary>
        public ValueType GetHostedNetworkInterfaceId()
        {
            IntPtr p = HostedStatus();
            if (p == IntPtr.Zero) return null;
            // The Guid at offset 4 is copied into a boxed value before the buffer is freed.
            Guid g = (Guid)Marshal.PtrToStructure(p + 4, typeof(Guid));
            NativeWifi.WlanFreeMemory(p);
            return g;
        }

        public virtual string GetAPssid()
        {
            uint size, type;
            IntPtr p;
            // Property 0 holds the connection settings: the SSID length, then its bytes from
            // offset 4. The length is capped at 32 before copying.
            if (NativeWifi.WlanHostedNetworkQueryProperty(NativeWifi.Handle, 0, out size, out p, out type, IntPtr.Zero) != 0) return null;
            byte[] ssid = new byte[Math.Min(Marshal.ReadInt32(p), 32)];
            Marshal.Copy(p + 4, ssid, 0, ssid.Length);
            NativeWifi.WlanFreeMemory(p);
            return Encoding.UTF8.GetString(ssid);
        }

        /// <summary>The stations of the hosted network, or null.</summary>
        public virtual WlanSta[] GetAPDeviceList()
        {
            IntPtr p = HostedStatus();
            if (p == IntPtr.Zero) return null;
            // WLAN_HOSTED_NETWORK_STATUS: state, guid, bssid (+2), phy, frequency, count, peers of mac (+2) and auth state
            int n = Marshal.ReadInt32(p, 36);
            WlanSta[] list = new WlanSta[n];
            for (int i = 0; i < n; i++)
            {
                byte[] mac = new byte[6];
                Marshal.Copy(p + 40 + i * 12, mac, 0, 6);
                // Only the MAC is known here, so AID and IP are left unset and the name is the MAC
                // text.
                list[i] = new WlanSta(new PhysicalAddress(mac));
            }
            NativeWifi.WlanFreeMemory(p);
            return list;
        }
        #endregion

        #region vendor (IHV) commands
        /// <summary>Sends a command buffer to the vendor's IHV service.</summary>
        public unsafe uint WlanConfigIHVSettings(byte* buf, uint len)
        {
            uint ret;
            // Control type 0 addresses the IHV service. No output buffer is given, and the byte
            // count returned is discarded.
            return NativeWifi.WlanIhvControl(NativeWifi.Handle, ref m_intfGuid, 0, len, (IntPtr)buf, 0, IntPtr.Zero, out ret);
        }

        /// <summary>Sets a vendor OID: the driver gets the OID followed by the data.</summary>
        public unsafe uint WlanSetAthOid(uint oid, byte* data, uint len)
        {
            // The request is the 4-byte OID in machine byte order, followed by len bytes of data;
            // for len 4 the driver receives 8 bytes.
            byte[] inBuf = new byte[4 + len];
            BitConverter.GetBytes(oid).CopyTo(inBuf, 0);
            Marshal.Copy((IntPtr)data, inBuf, 4, (int)len);
            uint ret;
            // The array is pinned only for the duration of the call; control type 1 addresses the
            // driver.
            fixed (byte* p = inBuf)
            {
                return NativeWifi.WlanIhvControl(NativeWifi.Handle, ref m_intfGuid, 1, (uint)inBuf.Length, (IntPtr)p, 0, IntPtr.Zero, out ret);
            }
        }

        /// <summary>Queries a vendor OID into data (at most len bytes).</summary>
        public unsafe uint WlanGetOid(uint oid, byte* data, uint len)
        {
            uint ret;
            // The input is just the OID itself, passed by the address of the parameter. The driver
            // writes at most len bytes into data, and the count it returns is discarded.
            return NativeWifi.WlanIhvControl(NativeWifi.Handle, ref m_intfGuid, 1, 4, (IntPtr)(&oid), len, (IntPtr)data, out ret);
        }
        #endregion

        /// <summary>
        /// No native resource is held between calls, because every buffer is freed in the method
        /// that got it, so there is nothing to release here.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>A network found by a scan, read from a WLAN_BSS_ENTRY and its IEs.</summary>
    internal class DCNetworkImpl : DCNetwork
    {
        private DCSsid _ssid;
        private byte[] _bssid = new byte[6];
        private uint _rssi, _channel;
        private ushort _capability;
        private DCWirelessBand _band;
        private DCNetworkType _type;
        private double[] _rates;
        private bool _wpa, _wpa2, _wps, _ht, _athSuperG, _athXR;

        public DCNetworkImpl(byte[] e, byte[] ies)
        {
            // The SSID length at offset 0 is capped at 32, and the name is decoded as UTF-8 from
            // offset 4.
            _ssid = new DCSsid(Encoding.UTF8.GetString(e, 4, Math.Min(BitConverter.ToInt32(e, 0), 32)));
            Array.Copy(e, 40, _bssid, 0, 6);
            // BSS type 2 is independent, which maps to ad hoc; every other value is treated as
            // infrastructure.
            _type = BitConverter.ToUInt32(e, 48) == 2 ? DCNetworkType.DC_AdHoc : DCNetworkType.DC_Infrastructure;
            _rssi = BitConverter.ToUInt32(e, 60); // link quality 0-100
            _capability = BitConverter.ToUInt16(e, 88);
            uint freq = BitConverter.ToUInt32(e, 92); // kHz
            // The centre frequency is in kHz: above 4,000,000 (4 GHz) the entry counts as band A,
            // otherwise as G.
            _band = freq > 4000000 ? DCWirelessBand.DC_DOT11A : DCWirelessBand.DC_DOT11G;
            _channel = WlanAdapter.ConvertGHztoCh(freq, _band);
            // The rate set length is in bytes, so it is halved to count 2-byte rates, up to 126.
            // Bit 15 is masked off and the rest is in 0.5 Mbps units; 0x800C gives 12 × 0.5 = 6
            // Mbps.
            _rates = new double[Math.Min(BitConverter.ToInt32(e, 96) / 2, 126)];
            for (int i = 0; i < _rates.Length; i++) _rates[i] = (BitConverter.ToUInt16(e, 100 + 2 * i) & 0x7FFF) * 0.5;
            // Each element is an id byte, a length byte and that many data bytes. The loop stops
            // as soon as a header or body would run past the array, so a truncated element is
            // ignored. For example, [48, 20, ...] sets _wpa2 and moves on to offset 22.
            for (int i = 0; i + 2 <= ies.Length && i + 2 + ies[i + 1] <= ies.Length; i += 2 + ies[i + 1])
            {
                int id = ies[i], len = ies[i + 1];
                if (id == 48) _wpa2 = true;
                else if (id == 45) _ht = true;
                else if (id == 221 && len >= 4 && ies[i + 2] == 0x00 && ies[i + 3] == 0x50 && ies[i + 4] == 0xF2)
                {
                    // With this vendor prefix, element type 1 marks WPA and type 4 marks WPS.
                    if (ies[i + 5] == 1) _wpa = true;
                    if (ies[i + 5] == 4) _wps = true;
                }
                else if (id == 221 && len >= 4 && ies[i + 2] == 0x00 && ies[i + 3] == 0x03 && ies[i + 4] == 0x7F)
                {
                    // vendor capability element: bit 0 turbo (Super G), bit 3 XR
                    if (len >= 7) { _athSuperG = (ies[i + 8] & 0x01) != 0; _athXR = (ies[i + 8] & 0x08) != 0; }
                }
            }
        }

        public DCSsid ssid { get { return _ssid; } }
        public byte[] bssid { get { return _bssid; } }
        /// <summary>
        /// Reads bit 0x10 of the capability field, the privacy bit; it is only used when neither
        /// WPA element was seen.
        /// </summary>
        public bool securityEnabled { get { return (_capability & 0x10) != 0; } }
        public DCAuthMethod authentication
        {
            // The strongest indication wins: RSN gives WPA2-PSK, then the WPA vendor element gives
            // WPA-PSK, then the privacy bit alone gives shared key, and otherwise the network is
            // open.
            get { return _wpa2 ? DCAuthMethod.DC_Auth_WPA2PSK : _wpa ? DCAuthMethod.DC_Auth_WPAPSK : securityEnabled ? DCAuthMethod.DC_Auth_Share : DCAuthMethod.DC_Auth_Open; }
        }
        public DCEncryptionMethod encryption
        {
            // Follows the same order as authentication: RSN gives AES, WPA gives TKIP, privacy
            // alone gives WEP104, and otherwise no encryption.
            get { return _wpa2 ? DCEncryptionMethod.DC_Encrypt_AES : _wpa ? DCEncryptionMethod.DC_Encrypt_Tkip : securityEnabled ? DCEncryptionMethod.DC_Encrypt_WEP104 : DCEncryptionMethod.DC_Encrypt_None; }
        }
        /// <summary>
        /// Boxes the 0–100 link quality, not a dBm value.
        /// </summary>
        public ValueType signal { get { return _rssi; } }
        /// <summary>
        /// An HT element upgrades the band derived from the frequency: A becomes AN and G becomes
        /// GN.
        /// </summary>
        public DCWirelessBand band { get { return _ht ? (_band == DCWirelessBand.DC_DOT11A ? DCWirelessBand.DC_DOT11AN : DCWirelessBand.DC_DOT11GN) : _band; } }
        public uint channel { get { return _channel; } }
        public double[] rates_mbps { get { return _rates; } }
        public bool wpsEnabled { get { return _wps; } }
        public DCNetworkType type { get { return _type; } }
        public bool athSuperG { get { return _athSuperG; } }
        public bool athXR { get { return _athXR; } }
        public bool wpa { get { return _wpa || _wpa2; } }
        public bool dot11n { get { return _ht; } }
    }

    /// <summary>Vendor (IHV) command header; the two views share the first words.</summary>
    [StructLayout(LayoutKind.Explicit, Size = 28)]
    internal struct AthIhvCmd
    {
        /// <summary>
        /// cmd and ihv_obj name the same first word, and each later pair does the same; writing one
        /// name overwrites the other.
        /// </summary>
        [FieldOffset(0)] public uint cmd;
        [FieldOffset(0)] public uint ihv_obj;
        [FieldOffset(4)] public uint cmd_mode;
        [FieldOffset(4)] public uint ihv_op;
        [FieldOffset(8)] public uint cmd_type;
        [FieldOffset(8)] public uint sub_cmd;
        [FieldOffset(12)] public uint cmd_data;
    }

    /// <summary>Vendor soft AP configuration OID; only the mode word is set here.</summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct _ATH_AP_CONFIG
    {
        public uint AP;
    }

    /// <summary>Vendor allowed channel list OID (60 bytes, fits the 64-byte query).</summary>
    [StructLayout(LayoutKind.Sequential)]
    internal unsafe struct _ATH_ALLOW_CHN_LIST
    {
        /// <summary>
        /// The length bytes and fields before the arrays take 10 bytes; two padding bytes follow so
        /// the uint arrays start at offset 12, giving 12 + 24 + 24 = 60 bytes.
        /// </summary>
        public byte channelListLen_g;
        public byte channelListLen_g_ht40;
        public byte channelListLen_a;
        public byte channelListLen_a_ht40;
        public ushort channelList_g;
        public ushort channelList_g_ht40;
        public byte _11apostJSt;
        public byte _11apostJSt_ht40;
        public fixed uint channelList_a[6];
        public fixed uint channelList_a_ht40[6];
    }
}

/// <summary>Native window handle type of the profile editing dialog.</summary>
public struct HWND__
{
}

/// <summary>The native memory helpers the C++/CLI code used (new, memset, delete).</summary>
internal static unsafe class Module1
{
    /// <summary>
    /// The memory comes from AllocHGlobal, so it must be released through delete, which calls
    /// FreeHGlobal.
    /// </summary>
    public static void* @new(uint size) { return (void*)Marshal.AllocHGlobal((int)size); }

    public static void memset(void* p, int value, uint size)
    {
        // Writes byte by byte, so only the low byte of value is stored in each position.
        for (uint i = 0; i < size; i++) ((byte*)p)[i] = (byte)value;
    }

    public static void delete(void* p) { Marshal.FreeHGlobal((IntPtr)p); }
}
