/*
 * Describes a discovered device as a DCRawDevice with property-change notification, exposing its
 * addresses, names, type, StartTime and LastTime, AID, properties, shared folders and its P2P
 * device. All members are read-only, and INotifyPropertyChanged lets listeners follow changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Pritebex.DCWlan;

namespace Pritebex.DCWlan
{
    public interface DCDevice : DCRawDevice, INotifyPropertyChanged
    {
        System.Net.NetworkInformation.PhysicalAddress macAddress { get; }
        String name { get; }
        String friendlyName { get; }
        System.Net.IPAddress ipAddress { get; }
        System.Net.IPAddress ip6Address { get; }
        DCDeviceType type { get; }
        Int64 StartTime { get; }
        Int64 LastTime { get; }
        UInt32 AID { get; }
        /// <summary>
        /// A read-only observable collection lets callers watch for changes but not add or remove
        /// items.
        /// </summary>
        ReadOnlyObservableCollection<DCDeviceProperties> properties { get;}
        List<String> sharedFolders { get; }
        bool browsable { get; }
        DCP2PDevice p2pDevice { get; }
    }
}
