/*
 * Creates the supplicant's COM adapter and control-message objects and subscribes to their control
 * and trace events. If any of that throws, _wpaAdapter is left null and the adapter keeps working
 * without the supplicant. Each control message goes through OnWpaCtlEvent, which strips the level
 * prefix and splits the text into words and key=value arguments. It then picks a DC event type and
 * payload from the first word and raises the event with NativeWifi.RaiseDCEvent under
 * _wpa_adapter_id. Service discovery responses are decoded by ParseServiceTlvs and raised as one
 * event per TLV. Request events set the shared _pendingConnectionReq flag, and the
 * negotiation-failure and group-started cases clear it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text;

namespace Pritebex.DCWlan
{
    /// <summary>
    /// Construction over the supplicant's COM objects, and the handler that turns the supplicant's
    /// control messages into DC events.
    /// </summary>
    partial class WpaWlanAdapter
    {
        /// <summary>
        /// Each constructor runs Init after the base constructor, so Init copies m_intfGuid as the
        /// base constructor left it.
        /// </summary>
        public WpaWlanAdapter() : base() { Init(); }

        public WpaWlanAdapter(string description) : base(description) { Init(); }

        public WpaWlanAdapter(Guid guid) : base(guid) { Init(); }

        private void Init()
        {
            // Every DC event this handler raises, including per-service events, carries this id.
            _wpa_adapter_id = m_intfGuid;
            // p2pDeviceAddress returns PhysicalAddress.None until another address is stored here.
            _p2p_dev_addr = PhysicalAddress.None;
            _p2pProfiles = new Dictionary<string, P2PProfile>();
            _p2pDeviceProfileNames = new Dictionary<string, string>();
            try
            {
                _wpaAdapter = new DCWpaSupplicantLib.WpaAdapterClass();
                _wpaCtl = new DCWpaSupplicantLib.DCWpaCtlMsgClass();
                _eventHandler = new DCWpaSupplicantLib._IDCWpaCtlMsgEvents_WpaCtlEventEventHandler(OnWpaCtlEvent);
                _traceEventHandler = new DCWpaSupplicantLib._IDCWpaCtlMsgEvents_WpaTraceEventEventHandler(OnWpaTraceEvent);
                // Subscription happens only after both COM objects and both delegates exist, so a
                // failed construction attaches no handler.
                _wpaCtl.WpaCtlEvent += _eventHandler;
                _wpaCtl.WpaTraceEvent += _traceEventHandler;
            }
            catch (Exception e)
            {
                // without the supplicant the adapter stays usable through wlanapi only
                _wpaAdapter = null;
                // The exception is traced rather than rethrown, so construction of the adapter
                // always completes.
                NativeWifi.traceSrc.TraceEvent(TraceEventType.Error, 0, "Wpa supplicant not available: " + e.Message);
            }
        }

        /// <summary>Address of this P2P device.</summary>
        internal PhysicalAddress p2pDeviceAddress { get { return _p2p_dev_addr; } }

        /// <summary>
        /// Supplicant trace text goes unchanged to the separate supplicant trace source at
        /// information level.
        /// </summary>
        private void OnWpaTraceEvent(string msg)
        {
            NativeWifi.traceSrcSupplicant.TraceInformation(msg);
        }

        /// <summary>
        /// Splits each word at its first '=', so a value may itself contain '='. Words with no '='
        /// or a leading '=' are skipped, and a repeated key keeps its last value. Leading and
        /// trailing quotes are trimmed, e.g. ssid="My group" gives key ssid and value My group.
        /// </summary>
        private static Dictionary<string, string> Args(string[] words)
        {
            Dictionary<string, string> d = new Dictionary<string, string>();
            foreach (string w in words)
            {
                int i = w.IndexOf('=');
                if (i > 0) d[w.Substring(0, i)] = w.Substring(i + 1).Trim('"', '\'');
            }
            return d;
        }

        /// <summary>
        /// PhysicalAddress.Parse wants dash-separated hex, e.g. 02:1a:2b:3c:4d:5e becomes
        /// 02-1A-2B-3C-4D-5E. A malformed address throws FormatException, which OnWpaCtlEvent's
        /// catch turns into a traced, dropped message.
        /// </summary>
        private static PhysicalAddress Mac(string s)
        {
            return PhysicalAddress.Parse(s.Replace(':', '-').ToUpperInvariant());
        }

        /// <summary>
        /// One control message ("[&lt;level&gt;]EVENT args...") to its DC event, raised through
        /// NativeWifi.RaiseDCEvent for this adapter. Connection requests are dropped while one is
        /// pending when multiple requests are blocked.
        /// </summary>
        internal void OnWpaCtlEvent(string msg)
        {
            NativeWifi.traceSrc.TraceInformation("WpaWlanAdapter::OnWpaCtlEvent: {0}", msg);
            // Drops the level tag, e.g. "<3>AP-STA-CONNECTED 02:..." becomes "AP-STA-CONNECTED
            // 02:...".
            if (msg.StartsWith("<") && msg.IndexOf('>') > 0) msg = msg.Substring(msg.IndexOf('>') + 1);
            // words, a quoted value (ssid="My group", name='My PC') counting as part of its word
            string[] w = System.Text.RegularExpressions.Regex.Matches(msg, "[^ =]+=\"[^\"]*\"|[^ =]+='[^']*'|\\S+").Cast<System.Text.RegularExpressions.Match>().Select(m => m.Value).ToArray();
            // Empty or all-whitespace messages yield no words and are ignored.
            if (w.Length == 0) return;
            Dictionary<string, string> a = Args(w);
            // e stays None for unknown event names and for service responses, which raise their
            // own events, so the method returns before the final raise.
            DCEventType e = DCEventType.DC_Event_None;
            object eventObj = null;
            // Marks events that are subject to the pending-request gate below.
            bool request = false;
            // Missing positional words (IndexOutOfRangeException), missing keys
            // (KeyNotFoundException), int.Parse and Mac failures all land in the catch.
            try
            {
                switch (w[0])
                {
                    case "P2P-DEVICE-FOUND":
                        e = DCEventType.DC_Event_P2P_Device_Discovered;
                        // Uses the p2p_dev_addr argument when present, else the second word.
                        eventObj = new DCP2PDeviceImpl(Mac(a.ContainsKey("p2p_dev_addr") ? a["p2p_dev_addr"] : w[1]));
                        break;
                    case "P2P-GO-NEG-REQUEST":
                        e = DCEventType.DC_Event_P2P_Connection_Request;
                        eventObj = new DCP2PConnectionRequest { deviceAddr = Mac(w[1]), connMethod = (DCP2PDevicePasswordType)int.Parse(a["dev_passwd_id"]) };
                        request = true;
                        break;
                    case "P2P-GO-NEG-SUCCESS":
                        e = DCEventType.DC_Event_P2P_Connection_SUCCESS;
                        eventObj = DCP2PVInterface.P2PConnectionResult.Success;
                        break;
                    case "P2P-GO-NEG-FAILURE":
                    case "P2P-GROUP-FORMATION-FAILURE":
                        e = DCEventType.DC_Event_P2P_Connection_FAILURE;
                        // P2P status codes from 7 on are one below their P2PConnectionResult (UnknownError is 7)
                        int st = a.ContainsKey("status") ? int.Parse(a["status"]) : -2;
                        // Missing status becomes -2 and UnknownError. For example, status 3 maps
                        // to 3, status 7 to 8 and status 9 to 10.
                        eventObj = st == -2 ? DCP2PVInterface.P2PConnectionResult.UnknownError : (DCP2PVInterface.P2PConnectionResult)(st >= 7 ? st + 1 : st);
                        // Clearing the flag lets the next connection request through the gate.
                        _pendingConnectionReq = false;
                        break;
                    case "P2P-GROUP-STARTED":
                        // The third word decides the role: exactly "GO" means group owner,
                        // anything else means client.
                        bool go = w[2] == "GO";
                        e = go ? DCEventType.DC_Event_P2P_GROUP_STARTED_GO : DCEventType.DC_Event_P2P_GROUP_STARTED_Client;
                        P2PProfile p = new P2PProfile();
                        p.ssid = a.ContainsKey("ssid") ? a["ssid"] : "";
                        p.psk = a.ContainsKey("passphrase") ? a["passphrase"] : "";
                        p.goMode = go;
                        // Absent fields become empty strings. The owner address is normalised
                        // through Mac, and PhysicalAddress.ToString gives hex with no separators,
                        // e.g. 021A2B3C4D5E.
                        p.bssidStr = a.ContainsKey("go_dev_addr") ? Mac(a["go_dev_addr"]).ToString() : "";
                        eventObj = p;
                        _pendingConnectionReq = false;
                        break;
                    case "P2P-GROUP-REMOVED":
                        e = DCEventType.DC_Event_P2P_GROUP_REMOVED;
                        // The payload is the second word as a raw string.
                        eventObj = w[1];
                        break;
                    case "P2P-PROV-DISC-SHOW-PIN":
                        e = DCEventType.DC_Event_P2P_PROV_DISC_SHOW_PIN;
                        eventObj = new DCP2PProvDiscRequest { deviceAddr = Mac(w[1]), connMethod = DCP2PDevicePasswordType.ShowPin, _pin = w[2] };
                        request = true;
                        break;
                    case "P2P-PROV-DISC-ENTER-PIN":
                        e = DCEventType.DC_Event_P2P_PROV_DISC_ENTER_PIN;
                        eventObj = new DCP2PProvDiscRequest { deviceAddr = Mac(w[1]), connMethod = DCP2PDevicePasswordType.EnterPin };
                        request = true;
                        break;
                    case "P2P-PROV-DISC-PBC-REQ":
                        e = DCEventType.DC_Event_P2P_PROV_DISC_PBC_REQ;
                        eventObj = new DCP2PProvDiscRequest { deviceAddr = Mac(w[1]), connMethod = DCP2PDevicePasswordType.PBC };
                        request = true;
                        break;
                    // Unlike the other provisioning cases this one is not a request, so it
                    // bypasses the gate.
                    case "P2P-PROV-DISC-PBC-RESP":
                        e = DCEventType.DC_Event_P2P_PROV_DISC_PBC_RESP;
                        eventObj = new DCP2PProvDiscRequest { deviceAddr = Mac(w[1]), connMethod = DCP2PDevicePasswordType.PBC };
                        break;
                    case "P2P-PROV-DISC-FAILURE":
                        e = DCEventType.DCEVENT_TYPE_P2P_PROV_DISC_FAILURE;
                        eventObj = new DCP2PProvDiscRequest { deviceAddr = Mac(a["p2p_dev_addr"]) };
                        break;
                    case "P2P-INVITATION-RECEIVED":
                        // The presence of a persistent argument, whatever its value, selects the
                        // persisted-group event.
                        e = a.ContainsKey("persistent") ? DCEventType.DC_Event_P2P_Invite_PersistedGroup : DCEventType.DC_Event_P2P_INVITATION_RECEIVED;
                        eventObj = new DCP2PConnectionRequest { deviceAddr = Mac(a["sa"]) };
                        request = true;
                        break;
                    case "P2P-INVITATION-RESULT":
                        e = DCEventType.DC_Event_P2P_INVITATION_RESULT;
                        int status = int.Parse(a["status"]);
                        // Status 0 maps to InvitationAccepted; any other status is cast
                        // numerically.
                        eventObj = status == 0 ? DCP2PVInterface.P2PInvitationResult.InvitationAccepted : (DCP2PVInterface.P2PInvitationResult)status;
                        break;
                    case "P2P-SERV-DISC-RESP":
                        // The list is built completely before any event is raised, so a parse
                        // error raises none of them. These events skip the request gate, and the
                        // fourth word is optional: without it the list is empty.
                        foreach (DCP2PServiceDiscResp r in ParseServiceTlvs(Mac(w[1]), w.Length > 3 ? w[3] : ""))
                        {
                            NativeWifi.RaiseDCEvent(_wpa_adapter_id, DCEventType.DC_Event_P2P_Service_Discovered, r);
                        }
                        break;
                    case "AP-STA-CONNECTED":
                        e = DCEventType.DC_Event_DeviceAuthenticated;
                        eventObj = Mac(w[1]);
                        break;
                    case "AP-STA-DISCONNECTED":
                        e = DCEventType.DC_Event_DeviceLeft;
                        eventObj = Mac(w[1]);
                        break;
                    // Events without a payload are raised with a null eventObj.
                    case "CTRL-EVENT-CONNECTED": e = DCEventType.DC_Event_ConnectedToNetwork; break;
                    case "CTRL-EVENT-DISCONNECTED": e = DCEventType.DC_Event_DisconnectedFromNetwork; break;
                    case "CTRL-EVENT-SCAN-RESULTS": e = DCEventType.DC_Event_Auto_Scan_Complete; break;
                    case "WPS-PBC-ACTIVE":
                    case "WPS-PIN-ACTIVE": e = DCEventType.DC_Event_WPS_Start; break;
                    case "WPS-SUCCESS": e = DCEventType.DC_Event_WPS_Success; break;
                    case "WPS-FAIL": e = DCEventType.DC_Event_WPS_Error; break;
                    case "WPS-TIMEOUT": e = DCEventType.DC_Event_WPS_Timeout; break;
                    case "WPS-OVERLAP-DETECTED": e = DCEventType.DC_Event_WPS_Fail_PBC_Overlap; break;
                    case "WPS-CRED-RECEIVED": e = DCEventType.DC_Event_WPS_ProfileCreated; break;
                    case "WPS-REG-SUCCESS":
                        e = DCEventType.DC_Event_WPS_DeviceEnrolled;
                        eventObj = Mac(w[1]);
                        break;
                }
            }
            catch (Exception exp)
            {
                // A malformed message is traced and dropped without raising anything.
                NativeWifi.traceSrc.TraceEvent(TraceEventType.Error, 0, "Bad supplicant message '{0}': {1}", msg, exp.Message);
                return;
            }

            if (e == DCEventType.DC_Event_None) return;
            if (request)
            {
                // While blocking is on and a request is pending, later requests are dropped. The
                // flag is set even when blocking is off, and only the failure and group-started
                // cases in this handler clear it.
                if (block_multi_conn_req && _pendingConnectionReq) return;
                _pendingConnectionReq = true;
            }
            NativeWifi.RaiseDCEvent(_wpa_adapter_id, e, eventObj);
        }

        /// <summary>
        /// Service response TLVs (hex): 2-byte little-endian length, protocol (1 DNS-SD, 2 UPnP),
        /// transaction id, status, data. UPnP data starts with the version byte.
        /// </summary>
        internal static List<DCP2PServiceDiscResp> ParseServiceTlvs(PhysicalAddress peer, string hex)
        {
            List<DCP2PServiceDiscResp> list = new List<DCP2PServiceDiscResp>();
            // Each byte comes from two hex characters; an odd trailing character is ignored, and
            // non-hex text throws FormatException.
            byte[] b = new byte[hex.Length / 2];
            for (int i = 0; i < b.Length; i++) b[i] = Convert.ToByte(hex.Substring(2 * i, 2), 16);
            // Continues while a two-byte length field still fits.
            for (int off = 0; off + 2 <= b.Length; )
            {
                // Little-endian, so bytes 07 00 give 7. For example, 07 00 02 01 00 10 41 42 43 is
                // one UPnP TLV whose description is ABC.
                int len = b[off] | (b[off + 1] << 8);
                // A TLV shorter than its three header bytes, or one that runs past the buffer,
                // ends parsing; entries found before it are kept.
                if (len < 3 || off + 2 + len > b.Length) break;
                // Byte off+3, the transaction id, is skipped.
                int proto = b[off + 2], status = b[off + 4];
                int data = off + 5, dlen = len - 3;
                // TLVs with a nonzero status or another protocol are skipped, but the offset still
                // advances past them.
                if (status == 0 && (proto == 1 || proto == 2))
                {
                    DCP2PServiceDiscResp r = new DCP2PServiceDiscResp();
                    r.peerAddr = peer;
                    r.serviceType = proto == 2 ? DCP2PVInterface.P2PServiceType.Service_Upnp : DCP2PVInterface.P2PServiceType.Service_DnsSD;
                    // Drops the UPnP version byte from the description.
                    if (proto == 2 && dlen > 0) { data++; dlen--; }
                    r.serviceDesc = Encoding.UTF8.GetString(b, data, dlen);
                    list.Add(r);
                }
                // The next TLV starts after this one's two length bytes plus len.
                off += 2 + len;
            }
            return list;
        }
    }
}
