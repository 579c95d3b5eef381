/*
 * Stand-in for DCWpaSupplicantLib, the COM interop library of the supplicant service that drives
 * the Wi-Fi device (a native Windows COM server that can't be had here). It has only the types
 * and members that DCWlan calls, and does the supplicant's work in a plain form: each
 * WpaAdapterClass is one supplicant on one interface, with its P2P device, peer table, group and
 * persisted groups; the DCWpaCtlMsgClass created after it receives its control messages, in the
 * text form of the supplicant's control-interface events, on the supplicant's own thread shortly
 * after the call that causes them (see Supplicant.cs).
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

    /// <summary>
    /// Control message channel of the supplicant created last on this thread: its events and
    /// trace lines (the trace also goes to the file given to EnableTrace).
    /// </summary>
    public class DCWpaCtlMsgClass : IDisposable
    {
        public event _IDCWpaCtlMsgEvents_WpaCtlEventEventHandler WpaCtlEvent;
        public event _IDCWpaCtlMsgEvents_WpaTraceEventEventHandler WpaTraceEvent;

        private WpaAdapterClass _adapter;
        private string _logFile;

        public DCWpaCtlMsgClass()
        {
            _adapter = WpaAdapterClass.lastCreated;
            if (_adapter != null) _adapter.ctl = this;
        }

        /// <summary>Trace lines also go to this file; an empty path turns the file off.</summary>
        public int EnableTrace(string logFilePath)
        {
            _logFile = string.IsNullOrEmpty(logFilePath) ? null : logFilePath;
            return 0;
        }

        internal void RaiseCtl(string msg)
        {
            _IDCWpaCtlMsgEvents_WpaCtlEventEventHandler h = WpaCtlEvent;
            if (h != null) h(msg);
        }

        internal void RaiseTrace(string msg)
        {
            _IDCWpaCtlMsgEvents_WpaTraceEventEventHandler h = WpaTraceEvent;
            if (h != null) h(msg);
            if (_logFile != null)
            {
                try { System.IO.File.AppendAllText(_logFile, DateTime.Now.ToString("HH:mm:ss.fff ") + msg + Environment.NewLine); }
                catch (Exception) { _logFile = null; }
            }
        }

        public void Dispose()
        {
            if (_adapter != null && _adapter.ctl == this) _adapter.ctl = null;
            _adapter = null;
        }
    }
}
