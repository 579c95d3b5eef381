/*
 * Opens one Native Wifi client session per process in the static constructor and registers a
 * single callback for every notification source. That callback keeps only selected ACM, MSM and
 * hosted network codes, turns each into a DCEventType and passes it, with the interface GUID and
 * an optional detail object, to RaiseDCEvent. Handle exposes the stored client handle to the
 * wrappers, which pass it into the wlanapi imports below; each of these imports returns a uint
 * code that is 0 on success. Cleanup unregisters the callback, then closes the handle and clears
 * it, so Handle reads IntPtr.Zero afterwards.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using Pritebex.DCWlan;

    /// <summary>
    /// The Native Wifi (wlanapi) half of NativeWifi: the trace sources, the interface list, the
    /// client handle and the notification callback that ends in RaiseDCEvent.
    /// </summary>
    partial class NativeWifi
    {
        /// <summary>
        /// Requested client version; the negotiated version returned by WlanOpenHandle is
        /// discarded.
        /// </summary>
        internal const uint WLAN_CLIENT_VERSION = 2;
        /// <summary>
        /// A mask with every source bit set, so ACM, MSM and hosted network notifications all reach
        /// OnWlanNotification.
        /// </summary>
        const uint WLAN_NOTIFICATION_SOURCE_ALL = 0xFFFF;
        /// <summary>
        /// OnWlanNotification tests NotificationSource for equality with each of these, not by
        /// bitwise masking.
        /// </summary>
        const uint SOURCE_ACM = 0x8, SOURCE_MSM = 0x10, SOURCE_HNWK = 0x80;

        /// <summary>
        /// The native side keeps only a function pointer, so this static reference stops the
        /// delegate from being collected while wlanapi can still call it.
        /// </summary>
        static WlanNotificationCallback m_callback; // kept alive while registered

        /// <summary>
        /// Runs once, before NativeWifi is first used; the trace sources and the interface list are
        /// created ahead of the try so they exist even when wlanapi cannot be opened.
        /// </summary>
        static NativeWifi()
        {
            traceSrc = new TraceSource("DCWlan");
            traceSrcDhcpServer = new TraceSource("DCWlanDhcpServer");
            traceSrcSupplicant = new MyTraceSource("DCWpaSupplicant");
            m_interfaces = new List<DCWlanVInterface>();
            try
            {
                uint version;
                IntPtr h;
                // A nonzero code is logged and the constructor returns without storing a handle or
                // registering the callback.
                uint ret = WlanOpenHandle(WLAN_CLIENT_VERSION, IntPtr.Zero, out version, out h);
                if (ret != 0)
                {
                    traceSrc.TraceEvent(TraceEventType.Error, 0, "WlanOpenHandle failed {0}", ret);
                    return;
                }
                // Kept as an unmanaged pointer; the Handle getter converts it back to an IntPtr.
                unsafe { m_hWlanClient = (void*)h; }
                // The delegate is stored in the static field before registration, so it is already
                // rooted when the first notification arrives.
                m_callback = new WlanNotificationCallback(OnWlanNotification);
                uint prev;
                // With bIgnoreDuplicate false, repeated notifications are delivered as well.
                WlanRegisterNotification(h, WLAN_NOTIFICATION_SOURCE_ALL, false, m_callback, IntPtr.Zero, IntPtr.Zero, out prev);
            }
            catch (Exception e)
            {
                // No wlanapi on this system: every adapter call then reports an error.
                traceSrc.TraceEvent(TraceEventType.Error, 0, "wlanapi not available: {0}", e.Message);
            }
        }

        /// <summary>
        /// Every wrapper reads the client handle through this property.
        /// </summary>
        internal static IntPtr Handle
        {
            get { unsafe { return (IntPtr)m_hWlanClient; } }
        }

        static void Cleanup()
        {
            // Only a handle that is set is released, so a second call, or a call after the open
            // failed, does nothing.
            IntPtr h = Handle;
            if (h != IntPtr.Zero)
            {
                uint prev;
                // Registering source 0 with a null callback stops notifications before the handle
                // is closed, so no callback arrives for a closed session.
                WlanRegisterNotification(h, 0, false, null, IntPtr.Zero, IntPtr.Zero, out prev);
                WlanCloseHandle(h, IntPtr.Zero);
                // Clearing the pointer keeps a later call from closing the same handle twice.
                unsafe { m_hWlanClient = (void*)0; }
            }
        }

        /// <summary>Maps ACM, MSM and hosted network notifications to DC events.</summary>
        static void OnWlanNotification(ref WLAN_NOTIFICATION_DATA data, IntPtr context)
        {
            // DC_Event_None means no mapping was found; codes outside the cases below leave it
            // unchanged and nothing is raised.
            DCEventType e = DCEventType.DC_Event_None;
            object desc = null;
            if (data.NotificationSource == SOURCE_ACM)
            {
                // Both switches map codes that the two sources share, such as 9 and 10, to
                // different events depending on the source.
                switch (data.NotificationCode)
                {
                    case 7: e = DCEventType.DC_Event_Auto_Scan_Complete; break;
                    case 8: e = DCEventType.DC_Event_Auto_Scan_Fail; break;
                    case 9: e = DCEventType.DC_Event_Auto_Connection_Start; break;
                    case 10: e = DCEventType.DC_Event_Auto_Connection_Complete; break;
                    case 11: e = DCEventType.DC_Event_Auto_Connection_Fail; break;
                    case 13: e = DCEventType.DC_Event_AdapterArrival; break;
                    case 14: e = DCEventType.DC_Event_AdapterRemove; break;
                    case 15: e = DCEventType.DC_Event_Profile_Change; break;
                    case 20: e = DCEventType.DC_Event_Disconnecting; break;
                    case 21: e = DCEventType.DC_Event_DisconnectedFromNetwork; break;
                }
            }
            else if (data.NotificationSource == SOURCE_MSM)
            {
                switch (data.NotificationCode)
                {
                    case 1: e = DCEventType.DC_Event_Associating; break;
                    case 2: e = DCEventType.DC_Event_AssociatedToNetwork; break;
                    case 3: e = DCEventType.DC_Event_Authenticating; break;
                    case 4: e = DCEventType.DC_Event_ConnectedToNetwork; break;
                    case 7: e = DCEventType.DC_Event_RadioStateChange; break;
                    case 8: e = DCEventType.DC_Event_SignalChange; break;
                    case 9: e = DCEventType.DC_Event_Disconnecting; break;
                    case 10: e = DCEventType.DC_Event_DisconnectedFromNetwork; break;
                    case 11: e = DCEventType.DC_Event_DeviceAssociating; break;
                    case 12: e = DCEventType.DC_Event_DeviceLeft; break;
                }
            }
            else if (data.NotificationSource == SOURCE_HNWK && data.dwDataSize >= 12)
            {
                if (data.NotificationCode == 0x1000) // state change: old, new, reason
                {
                    // Reads the second 32-bit field at offset 4, the new state; for example a
                    // value of 2 gives DC_Event_HostUp, and any other value gives
                    // DC_Event_HostDown.
                    e = Marshal.ReadInt32(data.pData, 4) == 2 ? DCEventType.DC_Event_HostUp : DCEventType.DC_Event_HostDown;
                }
                else if (data.NotificationCode == 0x1001) // peer state change: old peer, new peer, reason
                {
                    // The 6-byte peer address is copied from offset 12 and sent as the detail
                    // object; the peer state at offset 20 decides the event, with 1 giving
                    // DC_Event_DeviceAuthenticated and any other value giving DC_Event_DeviceLeft.
                    byte[] mac = new byte[6];
                    Marshal.Copy(data.pData + 12, mac, 0, 6);
                    desc = new PhysicalAddress(mac);
                    e = Marshal.ReadInt32(data.pData, 20) == 1 ? DCEventType.DC_Event_DeviceAuthenticated : DCEventType.DC_Event_DeviceLeft;
                }
            }
            if (e != DCEventType.DC_Event_None)
            {
                // desc is the PhysicalAddress from a peer change and null for every other event.
                RaiseDCEvent(data.InterfaceGuid, e, desc);
            }
        }

        #region wlanapi
        /// <summary>
        /// Sequential layout keeps the fields in native order, which puts the 16-byte Guid between
        /// the code and dwDataSize.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct WLAN_NOTIFICATION_DATA
        {
            public uint NotificationSource;
            public uint NotificationCode;
            public Guid InterfaceGuid;
            public uint dwDataSize;
            public IntPtr pData;
        }

        /// <summary>
        /// The struct arrives by reference, so pData is valid only while the callback runs.
        /// </summary>
        internal delegate void WlanNotificationCallback(ref WLAN_NOTIFICATION_DATA data, IntPtr context);

        /// <summary>
        /// CharSet.Unicode marshals strProfile as a wide-character string.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal struct WLAN_CONNECTION_PARAMETERS
        {
            public uint wlanConnectionMode;
            public string strProfile;
            public IntPtr pDot11Ssid;
            public IntPtr pDesiredBssidList;
            public uint dot11BssType;
            public uint dwFlags;
        }

        [DllImport("wlanapi.dll")]
        internal static extern uint WlanOpenHandle(uint dwClientVersion, IntPtr pReserved, out uint pdwNegotiatedVersion, out IntPtr phClientHandle);
        [DllImport("wlanapi.dll")]
        internal static extern uint WlanCloseHandle(IntPtr hClientHandle, IntPtr pReserved);
        /// <summary>
        /// Releases buffers that wlanapi returns through out IntPtr parameters, such as the
        /// interface and profile lists.
        /// </summary>
        [DllImport("wlanapi.dll")]
        internal static extern void WlanFreeMemory(IntPtr pMemory);
        [DllImport("wlanapi.dll")]
        internal static extern uint WlanRegisterNotification(IntPtr hClientHandle, uint dwNotifSource, bool bIgnoreDuplicate, WlanNotificationCallback funcCallback, IntPtr pCallbackContext, IntPtr pReserved, out uint pdwPrevNotifSource);
        [DllImport("wlanapi.dll")]
        internal static extern uint WlanEnumInterfaces(IntPtr hClientHandle, IntPtr pReserved, out IntPtr ppInterfaceList);
        [DllImport("wlanapi.dll")]
        internal static extern uint WlanQueryInterface(IntPtr hClientHandle, ref Guid pInterfaceGuid, uint OpCode, IntPtr pReserved, out uint pdwDataSize, out IntPtr ppData, IntPtr pWlanOpcodeValueType);
        [DllImport("wlanapi.dll")]
        internal static extern uint WlanSetInterface(IntPtr hClientHandle, ref Guid pInterfaceGuid, uint OpCode, uint dwDataSize, IntPtr pData, IntPtr pReserved);
        [DllImport("wlanapi.dll")]
        internal static extern uint WlanGetInterfaceCapability(IntPtr hClientHandle, ref Guid pInterfaceGuid, IntPtr pReserved, out IntPtr ppCapability);
        [DllImport("wlanapi.dll")]
        internal static extern uint WlanScan(IntPtr hClientHandle, ref Guid pInterfaceGuid, IntPtr pDot11Ssid, IntPtr pIeData, IntPtr pReserved);
        [DllImport("wlanapi.dll")]
        internal static extern uint WlanGetNetworkBssList(IntPtr hClientHandle, ref Guid pInterfaceGuid, IntPtr pDot11Ssid, uint dot11BssType, bool bSecurityEnabled, IntPtr pReserved, out IntPtr ppWlanBssList);
        [DllImport("wlanapi.dll")]
        internal static extern uint WlanConnect(IntPtr hClientHandle, ref Guid pInterfaceGuid, ref WLAN_CONNECTION_PARAMETERS pConnectionParameters, IntPtr pReserved);
        [DllImport("wlanapi.dll")]
        internal static extern uint WlanDisconnect(IntPtr hClientHandle, ref Guid pInterfaceGuid, IntPtr pReserved);
        /// <summary>
        /// Profile XML and names travel as UTF-16 through CharSet.Unicode; the reason code explains
        /// a rejected profile.
        /// </summary>
        [DllImport("wlanapi.dll", CharSet = CharSet.Unicode)]
        internal static extern uint WlanSetProfile(IntPtr hClientHandle, ref Guid pInterfaceGuid, uint dwFlags, string strProfileXml, string strAllUserProfileSecurity, bool bOverwrite, IntPtr pReserved, out uint pdwReasonCode);
        /// <summary>
        /// pdwFlags is read on entry and written on return, which is why it is passed by ref.
        /// </summary>
        [DllImport("wlanapi.dll", CharSet = CharSet.Unicode)]
        internal static extern uint WlanGetProfile(IntPtr hClientHandle, ref Guid pInterfaceGuid, string strProfileName, IntPtr pReserved, out IntPtr pstrProfileXml, ref uint pdwFlags, IntPtr pdwGrantedAccess);
        [DllImport("wlanapi.dll", CharSet = CharSet.Unicode)]
        internal static extern uint WlanDeleteProfile(IntPtr hClientHandle, ref Guid pInterfaceGuid, string strProfileName, IntPtr pReserved);
        [DllImport("wlanapi.dll", CharSet = CharSet.Unicode)]
        internal static extern uint WlanRenameProfile(IntPtr hClientHandle, ref Guid pInterfaceGuid, string strOldProfileName, string strNewProfileName, IntPtr pReserved);
        [DllImport("wlanapi.dll", CharSet = CharSet.Unicode)]
        internal static extern uint WlanSetProfilePosition(IntPtr hClientHandle, ref Guid pInterfaceGuid, string strProfileName, uint dwPosition, IntPtr pReserved);
        [DllImport("wlanapi.dll")]
        internal static extern uint WlanGetProfileList(IntPtr hClientHandle, ref Guid pInterfaceGuid, IntPtr pReserved, out IntPtr ppProfileList);
        [DllImport("wlanapi.dll", CharSet = CharSet.Unicode)]
        internal static extern uint WlanUIEditProfile(uint dwClientVersion, string wstrProfileName, ref Guid pInterfaceGuid, IntPtr hWnd, uint wlStartPage, IntPtr pReserved, out uint pWlanReasonCode);
        [DllImport("wlanapi.dll")]
        internal static extern uint WlanHostedNetworkQueryStatus(IntPtr hClientHandle, out IntPtr ppWlanHostedNetworkStatus, IntPtr pvReserved);
        [DllImport("wlanapi.dll")]
        internal static extern uint WlanHostedNetworkQueryProperty(IntPtr hClientHandle, uint OpCode, out uint pdwDataSize, out IntPtr ppvData, out uint pWlanOpcodeValueType, IntPtr pvReserved);
        [DllImport("wlanapi.dll")]
        internal static extern uint WlanHostedNetworkSetProperty(IntPtr hClientHandle, uint OpCode, uint dwDataSize, IntPtr pvData, out uint pFailReason, IntPtr pvReserved);
        [DllImport("wlanapi.dll")]
        internal static extern uint WlanHostedNetworkForceStop(IntPtr hClientHandle, out uint pFailReason, IntPtr pvReserved);
        [DllImport("wlanapi.dll")]
        internal static extern uint WlanIhvControl(IntPtr hClientHandle, ref Guid pInterfaceGuid, uint Type, uint dwInBufferSize, IntPtr pInBuffer, uint dwOutBufferSize, IntPtr pOutBuffer, out uint pdwBytesReturned);
        #endregion
    }
