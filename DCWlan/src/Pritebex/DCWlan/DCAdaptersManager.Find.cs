using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Pritebex.DCWlan
{
    internal partial class DCAdapterImpl
    {
        /// <summary>
        /// An adapter supports direct connections when the supplicant drives it (P2P), or when it
        /// can host a soft AP itself.
        /// </summary>
        private bool IsAdapterSupported(string name, Guid guid)
        {
            return _wlanInterface != null && _wlanInterface.dcAdapterGuid == guid
                && (DCWlanVInterface.wpaSupplicantEnabled || _wlanInterface.softAPSupport);
        }
    }

    public partial class DCAdaptersManager
    {
        /// <summary>
        /// Opens every wireless interface and keeps the supported ones. An interface that cannot be
        /// opened is left out.
        /// </summary>
        private DCAdapter[] FindAllSupportedAdapters()
        {
            List<DCAdapter> list = new List<DCAdapter>();
            uint error;
            foreach (KeyValuePair<Guid, string> i in WlanAdapter.EnumInterfaces(out error))
            {
                // an adapter already listed keeps its open interface
                DCAdapter known = null;
                for (int k = 0; _adapters != null && k < _adapters.Count; k++)
                {
                    if (_adapters[k].guid == i.Key) known = _adapters[k];
                }
                if (known != null)
                {
                    list.Add(known);
                    continue;
                }
                try
                {
                    DCAdapterImpl a = new DCAdapterImpl(i.Value, i.Key);
                    a.supportDC = a.IsAdapterSupported();
                    if (a.supportDC)
                    {
                        a.type = DCWlanVInterface.wpaSupplicantEnabled ? DCMode.DC_Dual : DCMode.DC_Host;
                        list.Add(a);
                    }
                    else
                    {
                        a.wlanInterface.Dispose();
                    }
                }
                catch (Exception e)
                {
                    NativeWifi.traceSrc.TraceEvent(TraceEventType.Warning, 0, "Adapter {0} not usable: {1}", i.Value, e.Message);
                }
            }
            if (error != 0)
            {
                NativeWifi.traceSrc.TraceEvent(TraceEventType.Warning, 0, "No wlan interfaces: {0}", new StringWlanError(error));
            }
            return list.ToArray();
        }
    }
}
