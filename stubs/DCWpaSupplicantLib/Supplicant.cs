/*
 * Stand-in for the supplicant service behind DCWpaSupplicantLib (see DCWpaSupplicantLib.cs).
 * The devices in radio range come from plain files named by environment variables, read anew
 * at each discovery, listen or connect:
 *   DCWPA_PEERS_FILE       P2P devices, one a line of "key=value" fields split by ';' ('#' starts
 *                          a comment): name, addr (P2P device address) required; type (primary
 *                          device type, default 1-0050F204-1), go (yes: owns a group), methods
 *                          (what it accepts: pbc, display, keypad; none refuses; default all
 *                          three), pin (the PIN it shows), intent (GO intent, default 7), request
 *                          (pbc, pin or invite: asks us to connect when it finds us), model,
 *                          manufacturer.
 *   WLANAPI_NETWORKS_FILE  access points, as for the wlanapi stand-in: ssid;bssid;channel;quality;security
 * A peer's interface address is its device address with bit 4 of the first octet flipped.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace DCWpaSupplicantLib
{
    /// <summary>One supplicant instance on one adapter interface ("wi0": P2P device, "wi2": station only).</summary>
    public class WpaAdapterClass : IDisposable
    {
        const string GroupIfName = "wi1";
        const int DefaultFreq = 2437;

        [ThreadStatic] internal static WpaAdapterClass lastCreated;
        internal DCWpaCtlMsgClass ctl;

        private class Peer
        {
            public string name = "", type = "1-0050F204-1", pin, request, model = "", manufacturer = "", groupSsid;
            public byte[] addr, intf;
            public bool go;
            public ushort methods = 0x0188;
            public int intent = 7;
        }

        private class Group
        {
            public bool go, persistent;
            public string ssid, passphrase;
            public int freq;
            public Peer owner; // the group owner when we are client
            public List<Peer> stations = new List<Peer>();
        }

        private class Persisted { public string psk; public bool go; public byte[] bssid; }

        private readonly object _sync = new object();
        private readonly Random _rnd = new Random();
        private bool _running;
        private tag_wpa_trace_level _level;
        private int _generation; // queued negotiations of an older generation are dropped
        private byte[] _devAddr;
        private string _devName = "", _ssidPostfix = "";
        private int _goIntent = 7;
        private Dictionary<string, Peer> _peers = new Dictionary<string, Peer>();
        private Group _group;
        private Peer _pending; // the peer whose connection request or invitation waits for an answer
        private tag_WPA_BSS _bss;
        private Dictionary<string, Persisted> _persisted = new Dictionary<string, Persisted>();
        private string _net0Ssid;
        private List<string> _services = new List<string>();
        private int _serviceReq;

        public WpaAdapterClass()
        {
            lastCreated = this;
            // a locally administered address derived from this machine
            byte[] h = BitConverter.GetBytes(Environment.MachineName.GetHashCode());
            _devAddr = new byte[] { 0x02, 0xdc, h[0], h[1], h[2], h[3] };
        }

        public string adapterName { get; set; }

        public byte[] p2pDevAddr { get { return (byte[])_devAddr.Clone(); } }

        public tag_WPA_BSS current_bss { get { lock (_sync) return _bss; } }

        public tag_sta_info[] staList
        {
            get
            {
                lock (_sync)
                {
                    if (_group == null || !_group.go) return new tag_sta_info[0];
                    return _group.stations.Select((p, i) => new tag_sta_info { addr = p.intf, aid = (uint)i + 1, device_name = p.name }).ToArray();
                }
            }
        }

        #region start, trace and events
        public uint Start(tag_wpa_trace_level level)
        {
            if (adapterName != "wi0" && adapterName != "wi2") throw new ArgumentException("no interface " + adapterName);
            lock (_sync)
            {
                _generation++;
                _group = null;
                _bss = new tag_WPA_BSS();
                _level = level;
                _running = true;
            }
            Trace("supplicant started on " + adapterName);
            return (uint)Supplicant.ThreadId;
        }

        public void Stop()
        {
            lock (_sync)
            {
                _generation++;
                _running = false;
                _group = null;
                _bss = new tag_WPA_BSS();
            }
            Trace("supplicant stopped");
        }

        public void Dispose() { if (_running) Stop(); }

        private void Trace(string line)
        {
            DCWpaCtlMsgClass c = ctl;
            if (c != null && _level != tag_wpa_trace_level.TRACE_LEVEL_NOTRACE) c.RaiseTrace(line);
        }

        private void CheckRunning(bool p2p)
        {
            if (!_running) throw new InvalidOperationException("supplicant not running");
            if (p2p && adapterName != "wi0") throw new InvalidOperationException("P2P not enabled on " + adapterName);
        }

        /// <summary>
        /// Runs the step on the supplicant's thread: it changes the state under the lock and
        /// returns the control messages, which are then raised. A step given a generation is
        /// dropped when the generation has moved on (cancel, disconnect, stop).
        /// </summary>
        private void Post(Func<List<string>> step, int generation = -1)
        {
            Supplicant.Post(() =>
            {
                List<string> lines;
                lock (_sync)
                {
                    if (!_running || (generation >= 0 && generation != _generation)) return;
                    lines = step();
                }
                DCWpaCtlMsgClass c = ctl;
                foreach (string l in lines)
                {
                    Trace("event: " + l);
                    if (c != null) c.RaiseCtl("<3>" + l);
                }
            });
        }
        #endregion

        #region radio environment
        internal static string Mac(byte[] a) { return a == null ? "00:00:00:00:00:00" : string.Join(":", a.Select(b => b.ToString("x2"))); }

        private static byte[] ParseMac(string s)
        {
            string[] p = s.Trim().Split(':', '-');
            if (p.Length != 6) throw new FormatException("bad address " + s);
            return p.Select(x => Convert.ToByte(x, 16)).ToArray();
        }

        private static byte[] Intf(byte[] dev)
        {
            byte[] a = (byte[])dev.Clone();
            a[0] ^= 0x10;
            return a;
        }

        /// <summary>The P2P devices in range now.</summary>
        private static List<Peer> ReadPeers()
        {
            List<Peer> list = new List<Peer>();
            string path = Environment.GetEnvironmentVariable("DCWPA_PEERS_FILE");
            if (string.IsNullOrEmpty(path) || !File.Exists(path)) return list;
            foreach (string line in File.ReadAllLines(path))
            {
                if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#")) continue;
                Peer p = new Peer();
                foreach (string f in line.Split(';'))
                {
                    int i = f.IndexOf('=');
                    if (i < 0) continue;
                    string k = f.Substring(0, i).Trim().ToLowerInvariant(), v = f.Substring(i + 1).Trim();
                    switch (k)
                    {
                        case "name": p.name = v; break;
                        case "addr": p.addr = ParseMac(v); break;
                        case "type": p.type = v; break;
                        case "go": p.go = v == "yes" || v == "1" || v == "true"; break;
                        case "methods":
                            p.methods = 0;
                            foreach (string m in v.Split(','))
                            {
                                string mm = m.Trim();
                                p.methods |= (ushort)(mm == "pbc" ? 0x0080 : mm == "display" ? 0x0008 : mm == "keypad" ? 0x0100 : 0);
                            }
                            break;
                        case "pin": p.pin = v; break;
                        case "intent": p.intent = int.Parse(v); break;
                        case "request": p.request = v; break;
                        case "model": p.model = v; break;
                        case "manufacturer": p.manufacturer = v; break;
                    }
                }
                if (p.addr == null) continue;
                p.intf = Intf(p.addr);
                if (p.go) p.groupSsid = "DIRECT-" + p.addr[5].ToString("x2") + "-" + p.name;
                list.Add(p);
            }
            return list;
        }

        /// <summary>Access points in range: ssid and bssid.</summary>
        private static List<KeyValuePair<string, byte[]>> ReadNetworks()
        {
            List<KeyValuePair<string, byte[]>> list = new List<KeyValuePair<string, byte[]>>();
            string path = Environment.GetEnvironmentVariable("WLANAPI_NETWORKS_FILE");
            if (string.IsNullOrEmpty(path) || !File.Exists(path)) return list;
            foreach (string line in File.ReadAllLines(path))
            {
                string[] f = line.Split(';');
                if (line.StartsWith("#") || f.Length < 2) continue;
                try { list.Add(new KeyValuePair<string, byte[]>(f[0], ParseMac(f[1]))); }
                catch (FormatException) { }
            }
            return list;
        }

        private Peer Find(byte[] addr)
        {
            if (addr == null) return null;
            foreach (Peer p in _peers.Values)
            {
                if (p.addr.SequenceEqual(addr) || p.intf.SequenceEqual(addr)) return p;
            }
            return null;
        }

        private static bool Same(Peer a, Peer b) { return a != null && b != null && a.addr.SequenceEqual(b.addr); }

        private string NewPin()
        {
            // 7 random digits and the WPS checksum digit
            int pin = _rnd.Next(1000000, 10000000), acc = 0;
            for (int v = pin * 10, w = 3; v > 0; w = 4 - w) { v /= 10; acc += w * (v % 10); }
            return (pin * 10 + (10 - acc % 10) % 10).ToString("D8");
        }

        private string NewText(int n, string chars)
        {
            StringBuilder s = new StringBuilder();
            for (int i = 0; i < n; i++) s.Append(chars[_rnd.Next(chars.Length)]);
            return s.ToString();
        }

        private static string DevInfo(Peer p)
        {
            return string.Format("p2p_dev_addr={0} pri_dev_type={1} name='{2}' config_methods=0x{3:x} dev_capab=0x25 group_capab=0x{4:x}",
                Mac(p.addr), p.type, p.name, p.methods, p.go ? 1 : 0);
        }

        /// <summary>Finds the devices in range (all, or only those asking us to connect) and their requests.</summary>
        private List<string> Found(bool onlyRequests)
        {
            List<string> lines = new List<string>();
            List<string> requests = new List<string>();
            if (!onlyRequests) _peers.Clear();
            foreach (Peer p in ReadPeers())
            {
                if (onlyRequests && p.request == null) continue;
                _peers[Mac(p.addr)] = p;
                lines.Add("P2P-DEVICE-FOUND " + Mac(p.addr) + " " + DevInfo(p));
                bool member = _group != null && (_group.stations.Any(s => Same(s, p)) || Same(_group.owner, p));
                if (p.request == null || member) continue;
                _pending = p;
                if (p.request == "invite")
                {
                    int n = 0, id = -1;
                    foreach (Persisted g in _persisted.Values) { if (g.bssid != null && g.bssid.SequenceEqual(p.addr)) id = n; n++; }
                    requests.Add("P2P-INVITATION-RECEIVED sa=" + Mac(p.addr) + " go_dev_addr=" + Mac(p.addr) + " bssid=" + Mac(p.intf) + (id >= 0 ? " persistent=" + id : "") + " freq=" + DefaultFreq);
                }
                else
                {
                    requests.Add("P2P-GO-NEG-REQUEST " + Mac(p.addr) + " dev_passwd_id=" + (p.request == "pin" ? 5 : 4) + " go_intent=" + p.intent);
                }
            }
            lines.AddRange(requests);
            return lines;
        }
        #endregion

        #region groups
        private List<string> RemoveGroup(string reason)
        {
            List<string> lines = new List<string>();
            if (_group != null)
            {
                foreach (Peer s in _group.stations) lines.Add("AP-STA-DISCONNECTED " + Mac(s.intf) + " p2p_dev_addr=" + Mac(s.addr));
                if (!_group.go) lines.Add("CTRL-EVENT-DISCONNECTED bssid=" + Mac(_bss.bssid) + " reason=3 locally_generated=1");
                lines.Add("P2P-GROUP-REMOVED " + GroupIfName + " " + (_group.go ? "GO" : "client") + " reason=" + reason);
            }
            else if (_bss.bssid != null)
            {
                lines.Add("CTRL-EVENT-DISCONNECTED bssid=" + Mac(_bss.bssid) + " reason=3 locally_generated=1");
            }
            _group = null;
            _bss = new tag_WPA_BSS();
            return lines;
        }

        /// <summary>Starts our group as owner (a new one when ssid is null); the joining peer, if any, becomes its station.</summary>
        private List<string> StartGO(string ssid, string passphrase, bool persistent, int freq, Peer joining)
        {
            List<string> lines = RemoveGroup("REQUESTED");
            _group = new Group { go = true, persistent = persistent, freq = freq > 0 ? freq : DefaultFreq };
            _group.ssid = ssid ?? "DIRECT-" + NewText(2, "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789") + _ssidPostfix;
            _group.passphrase = passphrase ?? NewText(8, "ABCDEFGHJKLMNPQRSTUVWXYZabcdefghijkmnopqrstuvwxyz23456789");
            if (persistent) _persisted[_group.ssid] = new Persisted { psk = _group.passphrase, go = true, bssid = (byte[])_devAddr.Clone() };
            lines.Add(string.Format("P2P-GROUP-STARTED {0} GO ssid=\"{1}\" freq={2} passphrase=\"{3}\" go_dev_addr={4}{5}",
                GroupIfName, _group.ssid, _group.freq, _group.passphrase, Mac(_devAddr), persistent ? " [PERSISTENT]" : ""));
            _bss = new tag_WPA_BSS { ssid = _group.ssid, bssid = Intf(_devAddr), freq = _group.freq, qual = 100 };
            if (joining != null) lines.AddRange(Join(joining));
            return lines;
        }

        private List<string> Join(Peer p)
        {
            if (Same(_pending, p)) _pending = null;
            _group.stations.RemoveAll(s => Same(s, p));
            _group.stations.Add(p);
            return new List<string> { "AP-STA-CONNECTED " + Mac(p.intf) + " p2p_dev_addr=" + Mac(p.addr) };
        }

        /// <summary>Joins the group the peer owns (ssid and passphrase as it gives them).</summary>
        private List<string> StartClient(Peer owner, string ssid, string passphrase)
        {
            List<string> lines = RemoveGroup("REQUESTED");
            if (Same(_pending, owner)) _pending = null;
            _group = new Group { go = false, owner = owner, freq = DefaultFreq, ssid = ssid ?? owner.groupSsid ?? "DIRECT-" + owner.addr[5].ToString("x2") + "-" + owner.name };
            _group.passphrase = passphrase ?? NewText(8, "ABCDEFGHJKLMNPQRSTUVWXYZabcdefghijkmnopqrstuvwxyz23456789");
            _bss = new tag_WPA_BSS { ssid = _group.ssid, bssid = owner.intf, freq = _group.freq, qual = 100 };
            lines.Add(string.Format("P2P-GROUP-STARTED {0} client ssid=\"{1}\" freq={2} passphrase=\"{3}\" go_dev_addr={4}",
                GroupIfName, _group.ssid, _group.freq, _group.passphrase, Mac(owner.addr)));
            lines.Add("CTRL-EVENT-CONNECTED - Connection to " + Mac(owner.intf) + " completed");
            return lines;
        }

        /// <summary>Config method the peer needs for our WPS method (we display: it types; we type: it displays).</summary>
        private static ushort Needed(tag_p2p_wps_method m)
        {
            return (ushort)(m == tag_p2p_wps_method.P2P_PBC ? 0x0080 : m == tag_p2p_wps_method.P2P_PIN_KEYPAD ? 0x0008 : 0x0100);
        }

        /// <summary>
        /// Group formation with the peer: its answer (refused, method not accepted, both intents
        /// 15), GO negotiation by intent (a group owner peer stays owner), then the WPS exchange,
        /// where a PIN we type must be the one the peer shows.
        /// </summary>
        private List<string> Form(Peer p, tag_p2p_wps_method method, string pin, bool join)
        {
            List<string> lines = new List<string>();
            int status = p.methods == 0 ? 11 : (p.methods & Needed(method)) == 0 ? 10 : 0;
            int peerIntent = p.go ? 15 : p.intent;
            if (status == 0 && !join && _goIntent == 15 && peerIntent == 15) status = 9;
            if (join && status == 0 && !p.go) status = 8;
            if (status != 0)
            {
                if (Same(_pending, p)) _pending = null;
                lines.Add(join ? "P2P-GROUP-FORMATION-FAILURE" : "P2P-GO-NEG-FAILURE status=" + status);
                return lines;
            }
            bool weGO = !join && _goIntent >= peerIntent;
            if (!join) lines.Add(string.Format("P2P-GO-NEG-SUCCESS role={0} freq={1} ht40=0 peer_dev={2} peer_iface={3} wps_method={4}",
                weGO ? "GO" : "client", DefaultFreq, Mac(p.addr), Mac(p.intf), method == tag_p2p_wps_method.P2P_PBC ? "PBC" : method == tag_p2p_wps_method.P2P_PIN_KEYPAD ? "Keypad" : "Display"));
            if (method == tag_p2p_wps_method.P2P_PIN_KEYPAD && p.pin != null && p.pin != pin)
            {
                if (Same(_pending, p)) _pending = null;
                lines.Add("WPS-FAIL msg=8 config_error=18");
                lines.Add("P2P-GROUP-FORMATION-FAILURE");
                return lines;
            }
            lines.Add("P2P-GROUP-FORMATION-SUCCESS");
            lines.AddRange(weGO ? StartGO(null, null, false, 0, p) : StartClient(p, null, null));
            return lines;
        }
        #endregion

        #region station and WPS
        public void Scan()
        {
            CheckRunning(false);
            Post(() => new List<string> { "CTRL-EVENT-SCAN-STARTED", "CTRL-EVENT-SCAN-RESULTS" });
        }

        public void Disconnect()
        {
            CheckRunning(false);
            lock (_sync) _generation++;
            Post(() => RemoveGroup("REQUESTED"));
        }

        public void ConfigNetwork0_PSK(string ssid, string psk)
        {
            CheckRunning(false);
            if (string.IsNullOrEmpty(ssid) || psk == null || psk.Length < 8 || psk.Length > 64) throw new ArgumentException("invalid network");
            lock (_sync) _net0Ssid = ssid;
        }

        /// <summary>Links to the configured network when an access point of its SSID is in range.</summary>
        public void ConnectNetwork(int id)
        {
            CheckRunning(false);
            string ssid;
            lock (_sync) ssid = _net0Ssid;
            if (id != 0 || ssid == null) throw new ArgumentException("no network " + id);
            Post(() =>
            {
                List<string> lines = RemoveGroup("REQUESTED");
                foreach (KeyValuePair<string, byte[]> n in ReadNetworks())
                {
                    if (n.Key != ssid) continue;
                    _bss = new tag_WPA_BSS { ssid = ssid, bssid = n.Value, freq = DefaultFreq, qual = 100 };
                    lines.Add("CTRL-EVENT-CONNECTED - Connection to " + Mac(n.Value) + " completed [id=0 id_str=]");
                    return lines;
                }
                lines.Add("CTRL-EVENT-NETWORK-NOT-FOUND");
                return lines;
            });
        }

        public void StartWPSPushButtonControl(byte[] bssid) { StartWPS(bssid, null); }

        /// <summary>An empty PIN asks for a new one, which is returned.</summary>
        public string StartWPSPinMethod(byte[] bssid, string pin)
        {
            if (string.IsNullOrEmpty(pin)) pin = NewPin();
            StartWPS(bssid, pin);
            return pin;
        }

        /// <summary>
        /// As group owner: the registrar for the peer whose request waits (a PIN must be the one it
        /// shows, if it shows one). Otherwise: the enrollee of an access point in range (of the
        /// BSSID if one is given); push button with more than one in range is an overlap.
        /// </summary>
        private void StartWPS(byte[] bssid, string pin)
        {
            CheckRunning(false);
            Post(() =>
            {
                List<string> lines = new List<string> { pin == null ? "WPS-PBC-ACTIVE" : "WPS-PIN-ACTIVE" };
                if (_group != null && _group.go)
                {
                    Peer p = _pending;
                    if (p == null) lines.Add("WPS-TIMEOUT");
                    else if (pin != null && p.pin != null && p.pin != pin) lines.Add("WPS-FAIL msg=8 config_error=18");
                    else
                    {
                        lines.Add("WPS-REG-SUCCESS " + Mac(p.intf) + " " + Guid.NewGuid());
                        lines.AddRange(Join(p));
                    }
                    return lines;
                }
                bool any = bssid == null || bssid.Length == 0 || bssid.All(b => b == 0);
                List<KeyValuePair<string, byte[]>> aps = ReadNetworks().Where(n => any || n.Value.SequenceEqual(bssid)).ToList();
                if (aps.Count == 0) lines.Add("WPS-TIMEOUT");
                else if (pin == null && aps.Count > 1) lines.Add("WPS-OVERLAP-DETECTED");
                else
                {
                    lines.AddRange(RemoveGroup("REQUESTED"));
                    _bss = new tag_WPA_BSS { ssid = aps[0].Key, bssid = aps[0].Value, freq = DefaultFreq, qual = 100 };
                    lines.Add("WPS-CRED-RECEIVED");
                    lines.Add("WPS-SUCCESS");
                    lines.Add("CTRL-EVENT-CONNECTED - Connection to " + Mac(aps[0].Value) + " completed");
                }
                return lines;
            });
        }

        public void EnableHT40Mode(bool enable) { CheckRunning(false); }

        public void SetDisplayIEsCmd(string ies)
        {
            CheckRunning(true);
            if (ies == null || ies.IndexOf(' ') < 1) throw new ArgumentException("bad display IE " + ies);
        }
        #endregion

        #region P2P
        public tag_p2p_device get_p2pPeerDevice(byte[] addr)
        {
            lock (_sync)
            {
                Peer p = Find(addr);
                return p == null ? new tag_p2p_device() : Device(p);
            }
        }

        public tag_p2p_device[] get_p2pPeerList(bool all)
        {
            lock (_sync) return _peers.Values.Select(Device).ToArray();
        }

        private static tag_p2p_device Device(Peer p)
        {
            return new tag_p2p_device
            {
                p2p_device_addr = p.addr, interface_addr = p.intf, device_name = p.name, manufacturer = p.manufacturer,
                model_name = p.model, model_number = "", serial_number = "", group_ssid = p.groupSsid ?? "", pri_dev_type = p.type,
                config_methods = p.methods, dev_capab = 0x25, group_capab = (byte)(p.go ? 1 : 0), wfd_subelems = ""
            };
        }

        public void P2PConfig(string devName, string priDevType, string manufacturer, string model, string modelNum, string serialNum, string ssidPostfix, string wpsMethod)
        {
            CheckRunning(true);
            if (string.IsNullOrEmpty(devName) || devName.Length > 32) throw new ArgumentException("bad device name");
            lock (_sync)
            {
                _devName = devName;
                _ssidPostfix = ssidPostfix ?? "";
            }
            Trace("P2P device " + devName + " " + priDevType + " " + wpsMethod);
        }

        public void P2PConfigOperation(int goIntent, int listenChannel, int opChannel, int listenClass, int opClass)
        {
            CheckRunning(true);
            if (goIntent < 0 || goIntent > 15) throw new ArgumentOutOfRangeException("goIntent");
            lock (_sync) _goIntent = goIntent;
        }

        public void P2PDiscover(uint timeoutSec, tag_p2p_discovery_type type)
        {
            CheckRunning(true);
            Post(() => Found(false));
        }

        public void P2PStopDiscover()
        {
            CheckRunning(true);
            Post(() => new List<string> { "P2P-FIND-STOPPED" });
        }

        /// <summary>While we listen, the devices in range that want to connect to us find us.</summary>
        public void P2PListen(uint timeoutSec)
        {
            CheckRunning(true);
            Post(() => Found(true));
        }

        /// <summary>0 when the connection is started (its result comes as events); -1 for an unknown peer.</summary>
        public int P2PConnectPeer(byte[] addr, string pin, tag_p2p_wps_method method, bool join, out string outPin)
        {
            CheckRunning(true);
            outPin = null;
            Peer p;
            int generation;
            lock (_sync)
            {
                p = Find(addr);
                generation = _generation;
            }
            if (p == null) return -1;
            if (method == tag_p2p_wps_method.P2P_PIN_AUTO) method = string.IsNullOrEmpty(pin) ? tag_p2p_wps_method.P2P_PIN_DISPLAY : tag_p2p_wps_method.P2P_PIN_KEYPAD;
            if (method == tag_p2p_wps_method.P2P_PIN_DISPLAY && string.IsNullOrEmpty(pin)) pin = NewPin();
            if (method == tag_p2p_wps_method.P2P_PIN_DISPLAY) outPin = pin;
            Post(() => Form(p, method, pin, join), generation);
            return 0;
        }

        public void P2PCancelConnecting()
        {
            CheckRunning(true);
            lock (_sync)
            {
                _generation++;
                _pending = null;
            }
        }

        public void P2PSendProvReq(byte[] addr, tag_p2p_wps_method method)
        {
            CheckRunning(true);
            Peer p;
            lock (_sync) p = Find(addr);
            if (p == null) throw new ArgumentException("unknown peer " + Mac(addr));
            Post(() =>
            {
                string a = Mac(p.addr);
                if ((p.methods & Needed(method)) == 0) return new List<string> { "P2P-PROV-DISC-FAILURE p2p_dev_addr=" + a + " status=1" };
                if (method == tag_p2p_wps_method.P2P_PBC) return new List<string> { "P2P-PROV-DISC-PBC-RESP " + a };
                if (method == tag_p2p_wps_method.P2P_PIN_KEYPAD) return new List<string> { "P2P-PROV-DISC-ENTER-PIN " + a + " " + DevInfo(p) };
                return new List<string> { "P2P-PROV-DISC-SHOW-PIN " + a + " " + NewPin() + " " + DevInfo(p) };
            });
        }

        public void P2PAddGroup(bool persistent, int freq)
        {
            CheckRunning(true);
            Post(() => StartGO(null, null, persistent, freq, null));
        }

        public bool P2PGetGOState(out string ssid, out byte[] passphrase)
        {
            CheckRunning(true);
            lock (_sync)
            {
                bool go = _group != null && _group.go;
                ssid = go ? _group.ssid : null;
                passphrase = go ? Encoding.ASCII.GetBytes(_group.passphrase) : null;
                return go;
            }
        }

        /// <summary>Invites the peer into our group on the given group interface.</summary>
        public void P2PInvite(string groupIfName, byte[] peerAddr, byte[] goAddr)
        {
            CheckRunning(true);
            Peer p;
            lock (_sync) p = Find(peerAddr);
            if (p == null) throw new ArgumentException("unknown peer " + Mac(peerAddr));
            Post(() =>
            {
                int status = (_group == null || groupIfName != GroupIfName) ? 8 : p.methods == 0 ? 11 : 0;
                List<string> lines = new List<string> { "P2P-INVITATION-RESULT status=" + status };
                if (status == 0 && _group.go) lines.AddRange(Join(p));
                return lines;
            });
        }

        public void P2PConfigPersistedGroup(string ssid, string psk, bool goMode, byte[] bssid)
        {
            CheckRunning(true);
            if (string.IsNullOrEmpty(ssid)) throw new ArgumentException("no ssid");
            lock (_sync) _persisted[ssid] = new Persisted { psk = psk, go = goMode, bssid = bssid };
        }

        /// <summary>
        /// Restarts a persisted group we owned (the last one for an empty name). A peer whose
        /// invitation to that group waits joins it.
        /// </summary>
        public bool P2PStartPersitedGroup(string ssid, int freq)
        {
            CheckRunning(true);
            lock (_sync)
            {
                if (string.IsNullOrEmpty(ssid)) ssid = _persisted.Where(g => g.Value.go).Select(g => g.Key).LastOrDefault();
                Persisted g0;
                if (ssid == null || !_persisted.TryGetValue(ssid, out g0) || !g0.go) return false;
                Peer inviter = _pending != null && _pending.request == "invite" ? _pending : null;
                Post(() => StartGO(ssid, g0.psk, true, freq, inviter));
                return true;
            }
        }

        /// <summary>Invites the peer to a persisted group; our role in it is the one saved with it.</summary>
        public bool P2PInivtePersistedGroup(string ssid, byte[] peerAddr)
        {
            CheckRunning(true);
            lock (_sync)
            {
                Persisted g;
                Peer p = Find(peerAddr);
                if (p == null || ssid == null || !_persisted.TryGetValue(ssid, out g)) return false;
                Post(() =>
                {
                    if (p.methods == 0) return new List<string> { "P2P-INVITATION-RESULT status=11" };
                    List<string> lines = new List<string> { "P2P-INVITATION-RESULT status=0" };
                    lines.AddRange(g.go ? StartGO(ssid, g.psk, true, 0, p) : StartClient(p, ssid, g.psk));
                    return lines;
                });
                return true;
            }
        }

        public int P2PServiceAddUpnp(int version, string service) { return AddService("upnp " + version + " " + service); }
        public int P2PServiceDelUpnp(int version, string service) { return DelService("upnp " + version + " " + service); }
        public int P2PServiceAddDnsSD(byte[] query, byte[] response) { return AddService("bonjour " + BitConverter.ToString(query)); }
        public int P2PServiceDelDnsSD(byte[] query) { return DelService("bonjour " + BitConverter.ToString(query)); }

        private int AddService(string s)
        {
            CheckRunning(true);
            lock (_sync) { if (!_services.Contains(s)) _services.Add(s); }
            return 0;
        }

        private int DelService(string s)
        {
            CheckRunning(true);
            lock (_sync) return _services.Remove(s) ? 0 : -1;
        }

        /// <summary>Returns the request id; the peers in range here offer no services, so no response comes.</summary>
        public int P2PServiceDiscoveryUpnp(byte[] addr, int version, string service) { return ServiceRequest(); }
        public int P2PServiceDiscoveryRaw(byte[] addr, byte[] tlvs) { return ServiceRequest(); }
        public void P2PServiceDiscoveryCancel(int id) { CheckRunning(true); }

        private int ServiceRequest()
        {
            CheckRunning(true);
            return Interlocked.Increment(ref _serviceReq);
        }
        #endregion
    }

    /// <summary>The supplicant's event thread: steps run in order, each after a short radio delay.</summary>
    internal static class Supplicant
    {
        const int DelayMs = 30;
        private static readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        private static readonly Thread _thread = StartThread();

        internal static int ThreadId { get { return _thread.ManagedThreadId; } }

        private static Thread StartThread()
        {
            Thread t = new Thread(() =>
            {
                foreach (Action a in _queue.GetConsumingEnumerable())
                {
                    Thread.Sleep(DelayMs);
                    try { a(); }
                    catch (Exception e) { Console.Error.WriteLine("supplicant: " + e); }
                }
            });
            t.IsBackground = true;
            t.Name = "supplicant";
            t.Start();
            return t;
        }

        internal static void Post(Action a) { _queue.Add(a); }
    }
}
