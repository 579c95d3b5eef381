/*
 * Wraps one device for the interface, backed by an infrastructure DCDevice, a Wi-Fi Direct
 * DCP2PDevice, or both once a discovered peer connects. The properties choose which backing object
 * to read, and a non-null DCDevice means the device counts as connected. Property change events
 * from the attached DCDevice are relayed through this object's PropertyChanged event, and
 * DeviceConnected switches a peer entry to connected by attaching a DCDevice.
 */
using System;
using System.Net;
using System.Net.NetworkInformation;
using System.ComponentModel;
using Pritebex.DCWlan;
using Pritebex.Trace;
using Pritebex.P2PUIMain.Utils;
using Pritebex.P2PUIMain.ObjLib;

namespace Pritebex.DirectClient
{
    public class DirectDeviceImpl : DirectDevice, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The field initializer stamps the discovery time for the DCDevice constructor; the peer
        /// constructor sets it again.
        /// </summary>
        DateTime _timeDiscovered = DateTime.Now;
        ServiceType _service;

        protected DCDevice _dcDevice = null;
        protected DCP2PDevice _p2pDev = null;

        bool _isReconnectable;

        #region DirectDevice members

        public string name
        {
            get
            {
                // The peer's name takes precedence over the connected device's name when both are
                // present.
                if (null != _p2pDev)
                    return _p2pDev.name;

                return _dcDevice.name;
            }
        }


        public string serviceDescription
        {
            get
            {
                // Uses the first UPnP service the peer advertises, or an empty string when there
                // is no peer or it advertises none.
                if (null != _p2pDev && _p2pDev.UpnpServices.Count > 0)
                    return _p2pDev.UpnpServices[0];

               return "";
            }
        }


        public PhysicalAddress address
        {
            get
            {
                // Here the connected device takes precedence, so once connected its MAC address
                // replaces the peer's address.
                if (_dcDevice == null)
                    return _p2pDev.Address;

                return _dcDevice.macAddress;
            }
        }


        public IPAddress ipAddress
        {
            get
            {
                // IPAddress.Any stands in for the address until a DCDevice is attached.
                if (_dcDevice == null)
                    return IPAddress.Any;

                return _dcDevice.ipAddress;
            }
        }


        public ServiceType service
        {
            get
            {
                return _service;
            }
        }


        public DirectDeviceStatus status
        {
            get
            {
                // Connected exactly when a DCDevice is attached, as after DeviceConnected;
                // otherwise available.
                if (null != _dcDevice)
                    return DirectDeviceStatus.Connnected;

                return DirectDeviceStatus.NotConnected;
            }
        }


        public bool IsReconnectable
        {
            get
            {
                return _isReconnectable;
            }
        }


        public DateTime timeDiscovered
        {
            get
            {
                return _timeDiscovered;
            }
        }

        public object Tag
        {
            get
            {
                if (null != _dcDevice)
                    return _dcDevice;

                return _p2pDev;
            }
        }


        /// <summary>
        /// Converted once in the peer constructor; it is null for devices built from a DCDevice and
        /// never refreshed.
        /// </summary>
        private DDWFDInfo _DDDisplaDeviceInfo;

        public DDWFDInfo WFDDeviceInfo
        {
            get
            {
                return _DDDisplaDeviceInfo;
            }
        }

        public bool HasWFDDeviceInfo
        {
            get
            {
                // Reads the peer's current data rather than the converted copy, so it can disagree
                // with WFDDeviceInfo if the peer's info changes later.
                return (null != _p2pDev)
                        && (null != _p2pDev.DCWFDInfo)
                        && (null != _p2pDev.DCWFDInfo.DCWFDDeviceInfoSub);
            }
        }
        #endregion


        public DirectDeviceImpl(DCDevice d, ServiceType s)
        {
            _dcDevice = d;

            if (d != null)
            {
                d.PropertyChanged += OnPropertyChangedEvent;
            }

            _service = s;
            _isReconnectable = true;
            _p2pDev = null;
        }


        public DirectDeviceImpl(DCP2PDevice d, ServiceType s, bool r)
        {
            _p2pDev = d;
            _service = s;
            _isReconnectable = r;
            _DDDisplaDeviceInfo = new DDWFDInfo();
            // Defaults to an empty DDWFDInfo and converts only when the peer carries the display
            // device sub-info.
            if (null != d.DCWFDInfo && null != d.DCWFDInfo.DCWFDDeviceInfoSub)
            {
                _DDDisplaDeviceInfo = DisplayDeviceInfoConverter.ConvertDisplayInformation(d.DCWFDInfo.DCWFDDeviceInfoSub);
            }
            
            _timeDiscovered = DateTime.Now;
        }


        public void DeviceConnected(DCDevice d, ServiceType s)
        {
            // Detaching the old device's handler first keeps a replaced DCDevice from still
            // raising events through this object.
            if (_dcDevice != null)
            {
                _dcDevice.PropertyChanged -= OnPropertyChangedEvent;
            }

            _dcDevice = d;

            if (d != null)
            {
                d.PropertyChanged += OnPropertyChangedEvent;
            }
            _service = s;
            _isReconnectable = true;

            // Raises "status" with this as sender, because attaching the DCDevice flips status
            // from available to connected.
            OnPropertyChangedEvent(this, new PropertyChangedEventArgs("status"));
        }


        /// <summary>
        /// Relays events unchanged, so the sender is the DCDevice for its own property changes and
        /// this object only for the status change.
        /// </summary>
        protected void OnPropertyChangedEvent(object sender, PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(sender, e);
            }

        }


        public void DetachPropertyChangedEventHandler()
        {
            if (_dcDevice != null)
            {
                _dcDevice.PropertyChanged -= OnPropertyChangedEvent;
            }
        }

    }
}
