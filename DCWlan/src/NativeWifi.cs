using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Diagnostics;

using System.Windows;
using System.Windows.Threading;
using System.Collections.Generic;
using System.Net.NetworkInformation;

using System.Management;
using System.Diagnostics.Tracing;
using DCWlanProfile;
using System.Net.Sockets;
using System.Xml.Serialization;
using Pritebex.DCWlan;

    partial class NativeWifi:IDisposable
    {
        static unsafe void* m_hWlanClient = (void*)0;
        static public TraceSource traceSrc;
        static public TraceSource traceSrcDhcpServer;
        static public MyTraceSource traceSrcSupplicant;

        // use a single serialized client per running process - to access data on WLAN API handle
        // these must be shared across instances of same process, but not other processes


        static  System.Threading.Mutex m_mut = new System.Threading.Mutex();


        static List<DCWlanVInterface> m_interfaces;
        static DCAdaptersManager m_manager;
        static System.ValueType m_hostedNetworkPhyId;

        public static unsafe void* GetWlanHandle()
        {
            if (m_hWlanClient != null)
            {
                return NativeWifi.m_hWlanClient;
            }
            else
            {
                // Callers must not proceed without the WLAN client handle.
                throw new DCException("Cannot init wlanapi handle.");
            }
        }

        /// <summary>
        /// The first manager wins. The method returns false and leaves the existing manager in
        /// place if one is already registered.
        /// </summary>
        public static bool RegisterWlanEvents(DCAdaptersManager manager)
        {
            bool bRes = false;
            m_mut.WaitOne();
            if (m_manager == null)
            {
                m_manager = manager;
                bRes = true;
            }
            m_mut.ReleaseMutex();
            return bRes;
        }

        // module must register to get events
        public static void RegisterAdapterEvents(DCWlanVInterface adapter)
        {
            m_mut.WaitOne();
            m_interfaces.Add(adapter); // add the interface to notify that some event occurred
            m_mut.ReleaseMutex();

            traceSrc.TraceInformation("Adapter Interface registered for events - " + adapter.dcAdapterGuid.ToString("B"));

        }

        public static void UnRegisterAdapterEvents(DCWlanVInterface adapter)
        {

            traceSrc.TraceInformation("Adapter Interface Unregistered for events - " + adapter.dcAdapterGuid.ToString("B"));
            m_mut.WaitOne();
            if (m_interfaces.Contains(adapter) == true)
            {
                m_interfaces.Remove(adapter);
            }
            m_mut.ReleaseMutex();
        }

        public static bool RegisterAdapterHostedNetworkEvents(DCWlanVInterface adapter)
        {
            NativeWifi.traceSrc.TraceInformation(
                "NativeWifi::RegisterAdapterHostedNetworkEvents:  {0} ",
                adapter);
            bool bRes = false;
            m_mut.WaitOne();
            // Later registrations overwrite this, so hosted-network events go only to the last
            // adapter registered.
            m_hostedNetworkPhyId = adapter.dcAdapterGuid; // remember the adapter that owns the hosted network
            bRes = true;
            m_mut.ReleaseMutex();


            traceSrc.TraceInformation("Adapter Interface registered for Hosted Network events - " + adapter.dcAdapterGuid.ToString("B"));
            return bRes;
        }

        /// <summary>
        /// Runs while holding the mutex, so handlers invoked from here block other threads from
        /// registering or raising events until they return. Mutex ownership is reentrant, so the
        /// same thread can re-enter. The mutex is released even when a handler throws.
        /// </summary>
        public static void RaiseDCEvent(Guid intf, DCEventType e, Object desc)
        {
            System.ValueType adapterId = null;

            m_mut.WaitOne();
            try
            {
                // An all-zero interface guid marks a hosted-network event, which is routed to the
                // adapter recorded by RegisterAdapterHostedNetworkEvents (to none while none is).
                if (intf.ToString("N") == "00000000000000000000000000000000")
                {        // event of the hosted network
                    adapterId = m_hostedNetworkPhyId;
                }
                else
                {
                    adapterId = intf;
                }

                foreach (DCWlanVInterface adapter in m_interfaces)
                {
                    // Auto-scan failures are never passed to adapter interfaces.
                    if (adapter.dcAdapterGuid.Equals(adapterId) && e != DCEventType.DC_Event_Auto_Scan_Fail)
                    {
                        adapter.RaiseDCEvent(e, desc);
                    }
                }

                // Only event types strictly between these two enum values reach the manager, and they
                // are passed with the original guid, not the hosted-network one.
                if (m_manager != null && e > DCEventType.DC_Event_WPS_Fail_PBC_Overlap &&
                    e < DCEventType.DC_Event_DirectDiscover_STA)
                {
                    m_manager.RaiseDCEvent(intf, e, desc);
                }
            }
            finally
            {
                m_mut.ReleaseMutex();
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Cleanup();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
