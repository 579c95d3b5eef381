/*
 * Describes a wireless adapter as a dual COM interface that exposes its name, GUID, description,
 * mode, whether it is virtual, whether it has supportDC, and its virtual WLAN interface.
 */
using System;
using System.Runtime.InteropServices;

namespace Pritebex.DCWlan
{
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface DCAdapter
    {
        string name { get; }
        Guid guid { get; }
        bool vInterface { get; }
        bool supportDC { get; }
        DCMode type { get; }
        string Description { get; }
        DCWlanVInterface wlanInterface { get; }
        bool IsAdapterSupported();
    }
}
