/*
 * Declares the contract for pushing Wi-Fi Display information sub-elements to an adapter, with one
 * write-only property for each of the ten sub-element kinds. It also declares a query for paired
 * displays and a call that connects to one of them, given as a DCRawDevice.
 */
using System.Collections.Generic;
using System.Management;
using Pritebex.DCWlan;

namespace Pritebex.DCWiFiDisplay
{
    public interface DCWFDInterface
    {
        /// <summary>
        /// Every sub-element property is set-only, so a caller cannot read back a value through
        /// this interface once it has been written.
        /// </summary>
        DCWFDDeviceInfo DCWFDDeviceInfoSub
        {
            set;
        }
        DCWFDAssociatedBSSID DCWFDAssociatedBSSIDSub
        {
            set;
        }
        DCWFDAudioFormats DCWFDAudioFormatsSub
        {
            set;
        }
        DCWFDVideoFormats DCWFDVideoFormatsSub
        {
            set;
        }
        DCWFD3DVideoFormats DCWFD3DVideoFormatsSub
        {
            set;
        }
        DCWFDContentProtection DCWFDContentProtectionSub
        {
            set;
        }
        DCWFDCoupledSinkInfo DCWFDCoupledSinkInfoSub
        {
            set;
        }
        DCWFDExtendedCapability DCWFDExtendedCapabilitySub
        {
            set;
        }
        DCWFDLocalIPAddress DCWFDLocalIPAddressSub
        {
            set;
        }
        DCWFDSessionInfo DCWFDSessionInfoSub
        {
            set;
        }
        /// <summary>
        /// Implementations may return null instead of a list, as NativeWFDAdapter does, so callers
        /// should check for null first.
        /// </summary>
        List<DCRawDevice> GetPairedDisplays();
        bool ConnectDisplay(DCRawDevice dev);
    }
}
