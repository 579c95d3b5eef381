/*
 * Tracks when each device in DCMainObj's neighbor collection was first seen during its current
 * stay, keyed by physical address. UpdateConnHistory records newly seen addresses with the current
 * time and drops addresses no longer present, so a device that leaves and returns gets a new start
 * time. StartTime formats that time for display.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Pritebex.DCWlan;
using Pritebex.P2PUIMain.ObjLib;
using System.Net.NetworkInformation;

namespace Pritebex.P2PUIMain.DCSettings
{
    public class ConnHistoryMgr
    {
        class HistDevice
        {
            public PhysicalAddress mac;
            public string name = "";
            public DateTime startTime = DateTime.Now;
        }

        Hashtable list = new Hashtable();

        public void UpdateConnHistory()
        {
            ReadOnlyObservableCollection<DCDevice> v = DCMainObj.Instance.neighbors;

            foreach (DCDevice d in v)
            {
                // Existing entries keep their first start time and name, even if the device's name
                // has changed since.
                if (!list.ContainsKey(d.Address))
                {
                    HistDevice dev = new HistDevice();
                    dev.mac = d.Address;
                    dev.name = d.name;
                    dev.startTime = DateTime.Now;
                    list.Add(d.Address, dev);
                }
            }


            //removed out-of-range addresses
            List<PhysicalAddress> delete = new List<PhysicalAddress> ();

            // Stale keys are only collected here and removed in the next loop, because removing
            // from the Hashtable while enumerating its Keys would throw.
            foreach(PhysicalAddress ad in list.Keys)
            {
                bool foundit = false;
                foreach (DCDevice d in v)
                {
                    if (d.Address.Equals(ad))
                    {
                        foundit = true;
                    }
                }
                if (!foundit)
                {
                    delete.Add(ad);
                } 
            }

            foreach (PhysicalAddress key in delete)
            {
                list.Remove(key);
            }
        }

        public string StartTime(PhysicalAddress mac)
        {
            if (list.ContainsKey(mac))
            {
                DateTime time = ((HistDevice)list[mac]).startTime;
                // Unknown addresses give an empty string.
                return time.ToShortDateString() + " " + time.ToShortTimeString();
            }
            else return "";
        }
    }
}
