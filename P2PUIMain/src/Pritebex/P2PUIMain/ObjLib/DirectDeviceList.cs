/*
 * Keeps an observable list of direct-connection devices. Discovery results (DCP2PDevice) are
 * appended, while connection results (DCDevice) either mark a matching not-connected entry as
 * connected in place or replace a matching connected entry with a new object. Entries are matched
 * by MAC address. A display-settings change makes connected display devices with an invalid or
 * indeterminate resolution state recompute their capture rectangle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pritebex.DCWlan;
using System.Collections.ObjectModel;
using Pritebex.DirectClient;
using Microsoft.Win32;
using Pritebex.DCWiFiDisplay;
using System.Net.NetworkInformation;

namespace Pritebex.P2PUIMain.ObjLib
{
    public class DirectDeviceList : ObservableCollection<DirectDevice>
    {
        public DirectDeviceList()
        {
            SystemEvents.DisplaySettingsChanged += DisplaySettingEventHandler;
        }

        /// <summary>
        /// Only connected entries that are DirectDisplayDeviceImpl and in one of the two unresolved
        /// resolution states get GetCaptureRect; all others are left as they are.
        /// </summary>
        private void DisplaySettingEventHandler(object sender, EventArgs e)
        {
            foreach (DirectDevice p in this)
            {
                if (p.status == DirectDeviceStatus.Connnected)
                {
                    DirectDisplayDeviceImpl displayDevice = p as DirectDisplayDeviceImpl;

                    if (displayDevice != null)
                    {
                        if (displayDevice.CurrentState == DisplayDeviceState.P2PDisplayResInvalid ||
                            displayDevice.CurrentState == DisplayDeviceState.P2PDisplayResIndeterminate)
                        {
                            displayDevice.GetCaptureRect();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only the first MAC match counts. If it is not connected, DeviceConnected updates it in
        /// place and nothing is added. If it is already connected, a new entry is appended first
        /// and the old one removed afterwards, so the replacement ends up at the end of the list.
        /// With no match, the new entry is simply appended.
        /// </summary>
        public void AddDevice(DCDevice dev, Pritebex.DirectClient.ServiceType type)
        {
            DirectDevice device=null;
            DirectDeviceImpl impl;
            foreach (DirectDevice p in this)
            {
                if (IfMacAddressMatch(p.address,dev.Address) == true)
                {
                    impl = p as DirectDeviceImpl;
                    if (p.status == DirectDeviceStatus.NotConnected)
                    {
                        if (p != null)
                        {
                            impl.DeviceConnected(dev, type);
                        }
                        
                        return;
                    }
                    else
                    {
                        device = p;
                    }
                    break;
                }
            }
            // A DCDisplayDevice gets the display implementation, so the display-settings handler
            // can reach it.
            DCDisplayDevice ddd = dev as DCDisplayDevice;

            if (ddd != null)
            {
                this.Add(new DirectDisplayDeviceImpl(dev,type));
            }
            else
            {
                this.Add(new DirectDeviceImpl(dev, type));
                
            }


            if (device != null)
            {
                this.Remove(device);
            }
        }

        /// <summary>
        /// Skips the add when a matching entry is connected or in any other state but NotConnected.
        /// A matching NotConnected entry does not block the add.
        /// </summary>
        public void AddDevice(DCP2PDevice dev,Pritebex.DirectClient.ServiceType type,bool reconnectable)
        {
            foreach(DirectDevice p in this)
            {
                if (IfMacAddressMatch(p.address,dev.Address)==true&&
                    p.status!=DirectDeviceStatus.NotConnected)
                {
                    return;
                }
            }

            // The presence of display info decides whether the display implementation is used.
            if (dev.DCWFDInfo != null)
            {
                this.Add(new DirectDisplayDeviceImpl(dev, type, reconnectable));
            }
            else
            {
                this.Add(new DirectDeviceImpl(dev, type, reconnectable));
            }
        }

        /// <summary>
        /// Matches with Equals on the whole address, not the partial match used when adding. The
        /// loop breaks right after Remove because changing the collection ends the foreach
        /// enumeration.
        /// </summary>
        public void RemDevice(DCDevice dev)
        {
            foreach (DirectDevice p in this)
            {
                if (p.address.Equals(dev.Address))
                {
                    this.Remove(p);
                    break;
                }
            }
        }

        public void RemDevice(DCP2PDevice dev)
        {
            foreach (DirectDevice p in this)
            {
                if (p.address.Equals(dev.Address))
                {
                    this.Remove(p);
                    break;
                }
            }
        }

        /// <summary>
        /// Removes every NotConnected entry. The index only advances past kept items, because
        /// RemoveAt shifts later items down. For example, [N, N, C] removes at index 0 twice, then
        /// keeps C.
        /// </summary>
        public void RemAllDCP2PDevices()
        {
            int index = 0;

            while (index < this.Count)
            {
                if (this[index].status == DirectDeviceStatus.NotConnected)
                {
                    this.RemoveAt(index);
                }
                else
                {
                    index ++;
                }
            }
        }

        /// <summary>
        /// Counterpart of the method above: it removes entries whose status is Connnected and keeps
        /// all other states.
        /// </summary>
        public void RemAllDCDevice()
        {
            int index = 0;

            while (index < this.Count)
            {
                if (this[index].status == DirectDeviceStatus.Connnected)
                {
                    this.RemoveAt(index);
                }
                else
                {
                    index++;
                }
            }
        }

        /// <summary>
        /// Compares bytes 1 through 5 and ignores byte 0, so 02-11-22-33-44-55 matches
        /// 00-11-22-33-44-55. Both addresses need at least six bytes.
        /// </summary>
        public static bool IfMacAddressMatch(PhysicalAddress mac1, PhysicalAddress mac2)
        {
            byte[] mac1Bytes = mac1.GetAddressBytes();
            byte[] mac2Bytes = mac2.GetAddressBytes();

			for(int index=1;index<6;++index)
			{
				if(mac1Bytes[index]!=mac2Bytes[index])
				{
					return false;
				}
			}
			return true;
        }
    }
}
