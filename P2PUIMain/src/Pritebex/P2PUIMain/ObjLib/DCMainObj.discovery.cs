/*
 * Runs peer discovery with an optional timeout, publishes Wi-Fi Display capabilities built from
 * application settings, and turns state-machine transitions into wizard notifications and
 * follow-up actions. A timed discovery arms a DispatcherTimer. Its tick reports DiscoveryTimeout
 * and then stops discovery, which reports DiscoveryStopped; the connect paths also call
 * StopDiscovery. The static GetDisplaySetting methods each read a fixed set of keys through
 * Tools.GetAppSettings, with a default per key. SetWFDInformation builds all of them and assigns
 * each to the display interface only when its Supported flag is true. OnMyStateChanged consumes
 * the pending flags set by the connection methods and sends results to
 * _WizardConnectionEventHandler.
 */
using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Windows;
using Pritebex.Trace;
using Pritebex.DCWlan;
using Pritebex.DCWiFiDisplay;
using DCDisplayType = Pritebex.DCWiFiDisplay.DCDisplayType;
using Pritebex.P2PUIMain.UILib;
using Pritebex.P2PUIMain.Utils;
using System.Windows.Threading;


namespace Pritebex.P2PUIMain.ObjLib
{
    public partial class DCMainObj
    {
        /// <summary>
        /// Discovery handlers receive only the event kind, with no message.
        /// </summary>
        public delegate void P2PDiscoveryEventHandler(DCMainObj.WizardDiscoveryEvents eventArgs);

        public enum WizardConnectionEvents
        {
            NetworkPending,
            /// <summary>
            /// Sent on P2PNetworkUp, and also directly by AddLegacyDevice when already group owner.
            /// </summary>
            NetworkUp,
            /// <summary>
            /// Sent for both the P2PConnectionSuccess and the ConnectedToNetwork triggers.
            /// </summary>
            ConnectionSuccess,
            /// <summary>
            /// Sent on a connection, add-device or join timeout, after which all connection
            /// handlers are dropped.
            /// </summary>
            ConnectionTimeout,
            /// <summary>
            /// Carries a failure description, which may be empty.
            /// </summary>
            ConnectionFailed,
            InvitationSent,
            InvitationAccepted,
            InvitationFailed,
            /// <summary>
            /// Unlike ConnectionTimeout, handlers stay subscribed after this one.
            /// </summary>
            InvitationTimedOut,
            P2PGroupStartedPre,
            /// <summary>
            /// Sent right after the P2PNetworkUp handling when a group starts, whether as owner or
            /// as client.
            /// </summary>
            P2PGroupStarted,
            /// <summary>
            /// Sent when a peer requests group negotiation or a group start, before the request
            /// popup is shown.
            /// </summary>
            P2PConnMethodRequested,
            /// <summary>
            /// Sent on the DeviceConnected trigger.
            /// </summary>
            DeviceConnectSuccess,
        }

        /// <summary>
        /// DiscoveryStarted is sent only when a timed discovery arms its timer, DiscoveryTimeout
        /// when the timer ticks, and DiscoveryStopped whenever the timer is cancelled with a
        /// handler attached.
        /// </summary>
        public enum WizardDiscoveryEvents
        {
            DiscoveryStarted,
            DiscoveryStopped,
            DiscoveryTimeout,
            DiscoveryError
        }

        /// <summary>
        /// Filled through AttachHandler, which keeps each handler subscribed at most once.
        /// </summary>
        private event P2PDiscoveryEventHandler _WizardDiscoveryEventHandler;
        
        public void StartDiscovery(uint secondsOrInfinite, P2PDiscoveryEventHandler hdl)
        {
            if (_p2pInf != null)
            {
                Pritebex.Trace.AthTrace.Debug("Starting Discovery");
                // Service discovery for all service types, with an "ssdp:all" query, is enabled
                // before the search starts.
                _p2pInf.EnableServiceDiscovery(DCP2PVInterface.P2PServiceType.Service_All, "ssdp:all");
                AttachHandler(hdl);
                // A positive duration searches only the social channels and arms the timer; for
                // example, 30 gives a 30-second search followed by DiscoveryTimeout. A duration of
                // 0 starts an unbounded search with no timer and no DiscoveryStarted notification.
                if (secondsOrInfinite > 0)
                {
                    _p2pInf.StartDiscovery(secondsOrInfinite, DCP2PVInterface.P2PDiscoveryType.Social);
                    //start a timer to notify the discovery timeout
                    StartDiscoveryTimer(secondsOrInfinite, hdl);                   
                }
                else
                    _p2pInf.StartDiscovery();
            } 
        }

        public void StopDiscovery()
        {
            Pritebex.Trace.AthTrace.Debug("Stopping Discovery");
            if (_p2pInf != null)
                _p2pInf.StopDiscovery();
            // The timer is cancelled even without a P2P interface, so an attached wizard always
            // hears DiscoveryStopped.
            CancelDiscoveryTimer();
        }

        public void ScanNetwork()
        {
            if (_wlanInterface != null)
            {
                // A wlan scan, separate from P2P discovery; it does nothing without a wlan
                // interface.
                _wlanInterface.ScanNetwork();
            }
        }

        public void SetWFDInformation(Pritebex.DirectClient.DDWFDInfo ddinf)
        {
            // Nothing is published without a P2P interface.
            if (_p2pInf != null)
            {
                DCWFDDeviceInfo deviceInfo;
                // The device-info block comes from the caller's ddinf, not from settings, and is
                // set only when its flag is on.
                if (Tools.GetAppSettings("DDDisplayDeviceInfoSupported", false))
                {
                    deviceInfo = DisplayDeviceInfoConverter.ConvertDisplayInformation(ddinf);
                    _wfdInf.DCWFDDeviceInfoSub = deviceInfo;
                }

                // Every capability block is read before any flag is checked, so a malformed
                // address setting throws from Parse even when its own Supported flag is false.
                DCWFDLocalIPAddress dCWFDLocalIPAddress = GetDisplaySettingLocalIPAddress();
                DCWFDExtendedCapability dCWFDExtendedCapability = GetDisplaySettingExtendedCapability();
                DCWFDContentProtection dCWFDContentProtection = GetDisplaySettingContentProtection();
                DCWFDAudioFormats dCWFDAudioFormats = GetDisplaySettingAudioFormats();
                DCWFD3DVideoFormats dCWFD3DVideoFormats = GetDisplaySettingD3DVideoFormats();
                DCWFDVideoFormats dCWFDVideoFormats = GetDisplaySettingVideoFormats();
                DCWFDCoupledSinkInfo dCWFDCoupledSinkInfo = GetDisplaySettingCoupledSinkInfo();
                DCWFDAssociatedBSSID dCWFDAssociatedBSSID = GetDisplaySettingAssociatedBSSID();

                // Each block is copied to the display interface only when its Supported setting is
                // true, which defaults to false; a block whose flag is off is not assigned.
                if (Tools.GetAppSettings("DDDisplayLocalIPAddressSupported", false))
                {
                    _wfdInf.DCWFDLocalIPAddressSub = dCWFDLocalIPAddress;
                }

                if (Tools.GetAppSettings("DDDisplayExtendedCapabilitySupported", false))
                {
                    _wfdInf.DCWFDExtendedCapabilitySub = dCWFDExtendedCapability;
                }

                if (Tools.GetAppSettings("DDDisplayContentProtectionSupported", false))
                {
                    _wfdInf.DCWFDContentProtectionSub = dCWFDContentProtection;
                }

                if (Tools.GetAppSettings("DDDisplayAudioFormatsSupported", false))
                {
                    _wfdInf.DCWFDAudioFormatsSub = dCWFDAudioFormats;
                }

                if (Tools.GetAppSettings("DDDisplayD3DVideoFormatsSupported", false))
                {
                    _wfdInf.DCWFD3DVideoFormatsSub = dCWFD3DVideoFormats;
                }

                if (Tools.GetAppSettings("DDDisplayVideoFormatsSupported", false))
                {
                    _wfdInf.DCWFDVideoFormatsSub = dCWFDVideoFormats;
                }

                if (Tools.GetAppSettings("DDDisplayCoupledSinkInfoSupported", false))
                {
                    _wfdInf.DCWFDCoupledSinkInfoSub = dCWFDCoupledSinkInfo;
                }

                if (Tools.GetAppSettings("DDDisplayAssociatedBSSIDSupported", false))
                {
                    _wfdInf.DCWFDAssociatedBSSIDSub = dCWFDAssociatedBSSID;
                }
            }
        }
        public static DCWFDDeviceInfo GetWFDSettingDeviceInfo()
        {
            // Defaults when a key is absent: type 0, coupled by sink on, coupled by source off,
            // session available, WSD and P2P preferred, no HDCP or sync, RTSP port 554 and
            // throughput 450.
            DCWFDDeviceInfo deviceInfo = new DCWFDDeviceInfo
            {
                type = (DCDisplayType)(Tools.GetAppSettings("DDType",0)),
                coupledSinkByWFDSink = Tools.GetAppSettings("DDCoupledSinkByWFDSink", true),
                coupledSinkByWFDSource = Tools.GetAppSettings("DDCoupledSinkByWFDSource", false),
                sessionAvailable = Tools.GetAppSettings("DDSessionAvailable", true),
                supportWSD = Tools.GetAppSettings("DDSupportWSD", true),
                preferP2P = Tools.GetAppSettings("DDPreferP2P", true),
                supportHDCP = Tools.GetAppSettings("DDSupportHDCP", false),
                supportSync = Tools.GetAppSettings("DDSupportSync", false),
                tcpPortNumber = Tools.GetAppSettings("DDRTSPPortNumber", 554),
                maxAverageThroughput = Tools.GetAppSettings("DDMaxAverageThroughput", 450),
            };

            return deviceInfo;
        }

        public static DCWFDAssociatedBSSID GetDisplaySettingAssociatedBSSID()
        {
            DCWFDAssociatedBSSID associatedBSSID = new DCWFDAssociatedBSSID();
            string Address = Tools.GetAppSettings("DDAssociatedBSSID", "00-00-00-00-00-00");            
            // A malformed configured value makes PhysicalAddress.Parse throw FormatException,
            // which is not caught here.
            associatedBSSID.associatedBSSID = PhysicalAddress.Parse(Address);
           
            return associatedBSSID;
        }

        public static DCWFDCoupledSinkInfo GetDisplaySettingCoupledSinkInfo()
        {
            DCWFDCoupledSinkInfo coupledSinkInfo = new DCWFDCoupledSinkInfo();
            coupledSinkInfo.coupled = Tools.GetAppSettings("DDCoupled", false);
            coupledSinkInfo.teardownCoupling = Tools.GetAppSettings("DDTeardownCoupling", false);
            string Address = Tools.GetAppSettings("DDCoupledDeviceAddress", "");
            // Unlike the other address readers, an empty or unparsable address is tolerated and
            // leaves PhysicalAddress.None.
            coupledSinkInfo.coupledDeviceAddress = PhysicalAddress.None;
            if(Address != "")
            {
                try
                {
                    coupledSinkInfo.coupledDeviceAddress = PhysicalAddress.Parse(Address);
                }
                catch (System.Exception)
                {                    
                }
            }
            
            return coupledSinkInfo;
        }

        public static DCWFDVideoFormats GetDisplaySettingVideoFormats()
        {
            // Each field is read from its own key, with false or 0 as default; the keys are looked
            // up exactly as written here.
            DCWFDVideoFormats videoFormats = new DCWFDVideoFormats();
            //Whether 640*480p60 is supported.  
            videoFormats.CEAResolutionRefreshRate640x480P60 = Tools.GetAppSettings("DDCEAResolutionRefreshRate640x480P60", false);
            //Whether 720*480p60 is supported. 
            videoFormats.CEAResolutionRefreshRate720x480P60 = Tools.GetAppSettings("DDCEAResolutionRefreshRate720x480P60", false);
            //Whether 720*480i60 is supported. 
            videoFormats.CEAResolutionRefreshRate720x480I60 = Tools.GetAppSettings("DDCEAResolutionRefreshRate720x480I60", false);
            //Whether 720*576p50 is supported.
            videoFormats.CEAResolutionRefreshRate720x576P50 = Tools.GetAppSettings("DdCEAResolutionRefreshRate720x576P50", false);
            //Whether 720*576i50 is supported.
            videoFormats.CEAResolutionRefreshRate720x576I50 = Tools.GetAppSettings("DdCEAResolutionRefreshRate720x576I50", false);
            //Whether 1280*720p30 is supported.
            videoFormats.CEAResolutionRefreshRate1280x720P30 = Tools.GetAppSettings("DdCEAResolutionRefreshRate1280x720P30", false);
            //Whether 1280*720p60 is supported.
            videoFormats.CEAResolutionRefreshRate1280x720P60 = Tools.GetAppSettings("DdCEAResolutionRefreshRate1280x720P60", false);
            //Whether 1920*1080p30 is supported. 
            videoFormats.CEAResolutionRefreshRate1920x1080P30 = Tools.GetAppSettings("DDCEAResolutionRefreshRate1920x1080P30", false);
            //Whether 1920*1080p60 is supported. 
            videoFormats.CEAResolutionRefreshRate1920x1080P60 = Tools.GetAppSettings("DDCEAResolutionRefreshRate1920x1080P60", false);
            //Whether 1920*1080i60 is supported. 
            videoFormats.CEAResolutionRefreshRate1920x1080I60 = Tools.GetAppSettings("DDCEAResolutionRefreshRate1920x1080I60", false);
            //Whether 1280*720p25 is supported. 
            videoFormats.CEAResolutionRefreshRate1280x720P25 = Tools.GetAppSettings("DDCEAResolutionRefreshRate1280x720P25", false);
            //Whether 1280*720p50 is supported.  
            videoFormats.CEAResolutionRefreshRate1280x720P50 = Tools.GetAppSettings("DDCEAResolutionRefreshRate1280x720P50", false);
            //Whether 1920*1080p25 is supported. 
            videoFormats.CEAResolutionRefreshRate1920x1080P25 = Tools.GetAppSettings("DDCEAResolutionRefreshRate1920x1080P25", false);
            //Whether 1920*1080p50 is supported. 
            videoFormats.CEAResolutionRefreshRate1920x1080P50 = Tools.GetAppSettings("DDCEAResolutionRefreshRate1920x1080P50", false);
            //Whether 1920*1080i50 is supported.  
            videoFormats.CEAResolutionRefreshRate1920x1080I50 = Tools.GetAppSettings("DDCEAResolutionRefreshRate1920x1080I50", false);
            //Whether 1280*720p24 is supported. 
            videoFormats.CEAResolutionRefreshRate1280x720P24 = Tools.GetAppSettings("DDCEAResolutionRefreshRate1280x720P24", false);
            //Whether 1920*1080p24 is supported. 
            videoFormats.CEAResolutionRefreshRate1920x1080P24 = Tools.GetAppSettings("DDCEAResolutionRefreshRate1920x1080P24", false);
            //Whether 800*600p30 is supported. 
            videoFormats.VESAResolutionRefreshRate800x600P30 = Tools.GetAppSettings("DDVESAResolutionRefreshRate800x600P30", false);
            //Whether 800*600p60 is supported. 
            videoFormats.VESAResolutionRefreshRate800x600P60 = Tools.GetAppSettings("DDVESAResolutionRefreshRate800x600P60", false);
            //Whether 1024*768p30 is supported. 
            videoFormats.VESAResolutionRefreshRate1024x768P30 = Tools.GetAppSettings("DDVESAResolutionRefreshRate1024x768P30", false);
            //Whether 1024*768p60 is supported.  
            videoFormats.VESAResolutionRefreshRate1024x768P60 = Tools.GetAppSettings("DDVESAResolutionRefreshRate1024x768P60", false);
            //Whether 1152*864p30 is supported. 
            videoFormats.VESAResolutionRefreshRate1152x864P30 = Tools.GetAppSettings("DDVESAResolutionRefreshRate1152x864P30", false);
            //Whether 1152*864p60 is supported. 
            videoFormats.VESAResolutionRefreshRate1152x864P60 = Tools.GetAppSettings("DDVESAResolutionRefreshRate1152x864P60", false);
            //Whether 1280*768p30 is supported. 
            videoFormats.VESAResolutionRefreshRate1280x768P30 = Tools.GetAppSettings("DDVESAResolutionRefreshRate1280x768P30", false);
            //Whether 1280*768p60 is supported. 
            videoFormats.VESAResolutionRefreshRate1280x768P60 = Tools.GetAppSettings("DDVESAResolutionRefreshRate1280x768P60", false);
            //Whether 1280*800p30 is supported. 
            videoFormats.VESAResolutionRefreshRate1280x800P30 = Tools.GetAppSettings("DDVESAResolutionRefreshRate1280x800P30", false);
            //Whether 1280*800p60 is supported.
            videoFormats.VESAResolutionRefreshRate1280x800P60 = Tools.GetAppSettings("DDVESAResolutionRefreshRate1280x800P60", false);
            //Whether 1360*768p30 is supported.
            videoFormats.VESAResolutionRefreshRate1360x768P30 = Tools.GetAppSettings("DDVESAResolutionRefreshRate1360x768P30", false);
            //Whether 1360*768p60 is supported.
            videoFormats.VESAResolutionRefreshRate1360x768P60 = Tools.GetAppSettings("DDVESAResolutionRefreshRate1360x768P60", false);
            //Whether 1366*768p30 is supported.
            videoFormats.VESAResolutionRefreshRate1366x768P30 = Tools.GetAppSettings("DDVESAResolutionRefreshRate1366x768P30", false);
            //Whether 1366*768p60 is supported.
            videoFormats.VESAResolutionRefreshRate1366x768P60 = Tools.GetAppSettings("DDVESAResolutionRefreshRate1366x768P60", false);
            //Whether 1280*1024p30 is supported.
            videoFormats.VESAResolutionRefreshRate1280x1024P30 = Tools.GetAppSettings("DDVESAResolutionRefreshRate1280x1024P30", false);
            //Whether 1280*1024p60 is supported.
            videoFormats.VESAResolutionRefreshRate1280x1024P60 = Tools.GetAppSettings("DDVESAResolutionRefreshRate1280x1024P60", false);
            //Whether 1400*1050p30 is supported.
            videoFormats.VESAResolutionRefreshRate1400x1050P30 = Tools.GetAppSettings("DDVESAResolutionRefreshRate1400x1050P30", false);
            //Whether 1400*1050p60 is supported. 
            videoFormats.VESAResolutionRefreshRate1400x1050P60 = Tools.GetAppSettings("DDVESAResolutionRefreshRate1400x1050P60", false);
            //Whether 1440*900p30 is supported.
            videoFormats.VESAResolutionRefreshRate1440x900P30 = Tools.GetAppSettings("DDVESAResolutionRefreshRate1440x900P30", false);
            //Whether 1440*900p60 is supported. 
            videoFormats.VESAResolutionRefreshRate1440x900P60 = Tools.GetAppSettings("DDVESAResolutionRefreshRate1440x900P60", false);
            //Whether 1600*900p30 is supported. 
            videoFormats.VESAResolutionRefreshRate1600x900P30 = Tools.GetAppSettings("DDVESAResolutionRefreshRate1600x900P30", false);
            //Whether 1600*900p60 is supported. 
            videoFormats.VESAResolutionRefreshRate1600x900P60 = Tools.GetAppSettings("DDVESAResolutionRefreshRate1600x900P60", false);
            //Whether 1600*1200p30 is supported. 
            videoFormats.VESAResolutionRefreshRate1600x1200P30 = Tools.GetAppSettings("DDVESAResolutionRefreshRate1600x1200P30", false);
            //Whether 1600*1200p60 is supported. 
            videoFormats.VESAResolutionRefreshRate1600x1200P60 = Tools.GetAppSettings("DDVESAResolutionRefreshRate1600x1200P60", false);
            //Whether 1680*1024p30 is supported. 
            videoFormats.VESAResolutionRefreshRate1680x1024P30 = Tools.GetAppSettings("DDVESAResolutionRefreshRate1680x1024P30", false);
            //Whether 1680*1024p60 is supported. 
            videoFormats.VESAResolutionRefreshRate1680x1024P60 = Tools.GetAppSettings("DDVESAResolutionRefreshRate1680x1024P60", false);
            //Whether 1680*1050p30 is supported. 
            videoFormats.VESAResolutionRefreshRate1680x1050P30 = Tools.GetAppSettings("DDVESAResolutionRefreshRate1680x1050P30", false);
            //Whether 1680*1050p60 is supported. 
            videoFormats.VESAResolutionRefreshRate1680x1050P60 = Tools.GetAppSettings("DDVESAResolutionRefreshRate1680x1050P60", false);
            //Whether 1920*1200p30 is supported.
            videoFormats.VESAResolutionRefreshRate1920x1200P30 = Tools.GetAppSettings("DDVESAResolutionRefreshRate1920x1200P30", false);
            //Whether 1920*1200p60 is supported. 
            videoFormats.VESAResolutionRefreshRate1920x1200P60 = Tools.GetAppSettings("DDVESAResolutionRefreshRate1920x1200P60", false);
            //Whether 800*480p30 is supported. 
            videoFormats.HHResolutionRefreshRate800x480P30 = Tools.GetAppSettings("DDHHResolutionRefreshRate800x480P30", false);
            //Whether 800*480p60 is supported. 
            videoFormats.HHResolutionRefreshRate800x480P60 = Tools.GetAppSettings("DDHHResolutionRefreshRate800x480P60", false);
            //Whether 854*480p30 is supported.
            videoFormats.HHResolutionRefreshRate854x480P30 = Tools.GetAppSettings("DDHHResolutionRefreshRate854x480P30", false);
            //Whether 854*480p60 is supported.
            videoFormats.HHResolutionRefreshRate854x480P60 = Tools.GetAppSettings("DDHHResolutionRefreshRate854x480P60", false);
            //Whether 864*480p30 is supported. 
            videoFormats.HHResolutionRefreshRate864x480P30 = Tools.GetAppSettings("DDHHResolutionRefreshRate864x480P30", false);
            //Whether 864*480p60 is supported. 
            videoFormats.HHResolutionRefreshRate864x480P60 = Tools.GetAppSettings("DDHHResolutionRefreshRate864x480P60", false);
            //Whether 640*360p30 is supported. 
            videoFormats.HHResolutionRefreshRate640x360P30 = Tools.GetAppSettings("DDHHResolutionRefreshRate640x360P30", false);
            //Whether 640*360p60 is supported.
            videoFormats.HHResolutionRefreshRate640x360P60 = Tools.GetAppSettings("DDHHResolutionRefreshRate640x360P60", false);
            //Whether 960*540p30 is supported. 
            videoFormats.HHResolutionRefreshRate960x540P30 = Tools.GetAppSettings("DDHHResolutionRefreshRate960x540P30", false);
            //Whether 960*540p60 is supported.  
            videoFormats.HHResolutionRefreshRate960x540P60 = Tools.GetAppSettings("DDHHResolutionRefreshRate960x540P60", false);
            //Whether 848*480p30 is supported. 
            videoFormats.HHResolutionRefreshRate848x480P30 = Tools.GetAppSettings("DDHHResolutionRefreshRate848x480P30", false);
            //Whether 848*480p60 is supported. 
            videoFormats.HHResolutionRefreshRate848x480P60 = Tools.GetAppSettings("DDHHResolutionRefreshRate848x480P60", false);
            //What refresh rate for the native resolution is supported or preferred.  
            videoFormats.nativeResolutionRefreshRateIndex = (NativeResolutionRefreshRateIndexes)Tools.GetAppSettings("DDNativeResolutionRefreshRateIndex", 0);
            //Video Constrained Base Profile is supported or not.  
            videoFormats.profileCBP = Tools.GetAppSettings("DDprofileCBP", false);
            //Indicate whether high profile is supported or not.  
            videoFormats.profileCHP = Tools.GetAppSettings("DDprofileCHP", false);
            //Whether Video Level 3.1 is supported.  
            videoFormats.LevelsH264L3_1 = Tools.GetAppSettings("DDLevelsH264L3_1", false);
            //Whether Video Level 3.2 is supported.  
            videoFormats.LevelsH264L3_2 = Tools.GetAppSettings("DDLevelsH264L3_2", false);
            //Whether Video Level 4 is supported. 
            videoFormats.LevelsH264L4 = Tools.GetAppSettings("DDLevelsH264L4", false);
            //Whether Video Level 4.1 is supported. 
            videoFormats.LevelsH264L4_1 = Tools.GetAppSettings("DDLevelsH264L4_1", false);
            //Whether Video Level 4.2 is supported.  
            videoFormats.LevelsH264L4_2 = Tools.GetAppSettings("DDLevelsH264L4_2", false);
            //Decoder Latency, in units of 1 millisecond. Valid range is 0 to 255, inclusively.  
            videoFormats.latencyField = Tools.GetAppSettings("DDLatencyField", 0);
            //Minimum Slice Size, in units of 256 bytes. Valid range is 0 to 255, inclusively.  
            videoFormats.minSliceSizeField = Tools.GetAppSettings("DDMinSliceSizeField", 0);
            //Number of allowed slices Per Picutre -1. Vaild range 0-31 inclusively. 
            videoFormats.sliceEncodingParAllowedNumberSlicesPerPictureMinus1 = Tools.GetAppSettings("DDSliceEncodingParAllowedNumberSlicesPerPictureMinus1", 0);
            //The ratio of Max and Minimum Slice Size. Valid range 0-15 inclusively.
            videoFormats.sliceEncodingParRatioOfMaxMinSliceSize = Tools.GetAppSettings("DDSliceEncodingParRatioOfMaxMinSliceSize", 0);
            //Video Frame Rate Control supported.  
            videoFormats.videoFrameRateControlSupported = Tools.GetAppSettings("DDvideoFrameRateControlSupported", false);
            //Video Frame Rate Allowed Time Interval.  
            videoFormats.videoFrameRateControlAllowedTimeInterval = Tools.GetAppSettings("DDVideoFrameRateControlAllowedTimeInterval", 0);
            //Video Frame Rate Switch.
            videoFormats.videoFrameRateControlChangeSupported = Tools.GetAppSettings("DDVideoFrameRateControlChangeSupported", false);

            return videoFormats;
        }

        public static DCWFD3DVideoFormats GetDisplaySettingD3DVideoFormats()
        {
            // Many of these keys are the same strings read by GetDisplaySettingVideoFormats,
            // including the native-resolution index, the profile flags, most H.264 level flags,
            // latency and slice values, so one setting drives both blocks.
            DCWFD3DVideoFormats d3DVideoFormats = new DCWFD3DVideoFormats();

            //1920x540p24 is supported or not.  
            d3DVideoFormats.D3Cap1920x540p540p24TopBottom = Tools.GetAppSettings("DDD3Cap1920x540p540p24TopBottom", false);
            //Indicate whether 1280x360p60 is supported or not.  
            d3DVideoFormats.D3Cap1280x360p360p60TopBottom = Tools.GetAppSettings("DDD3Cap1280x360p360p60TopBottom", false);
            //Indicate whether 1280x360p50 is supported or not.  
            d3DVideoFormats.D3Cap1280x360p360p50TopBottom = Tools.GetAppSettings("DDD3Cap1280x360p360p50TopBottom", false);

            //1920x1080p24 is supported or not.  
            d3DVideoFormats.D3Cap1920x1080p24x2FrameSeq = Tools.GetAppSettings("DDD3Cap1920x1080p24x2FrameSeq", false);
            //Indicate whether 1280x720x60 frame sequence is supported or not.  
            d3DVideoFormats.D3Cap1280x720p60x2FrameSeq = Tools.GetAppSettings("DDD3Cap1280x720p60x2FrameSeq", false);
            //Indicate whether 1280x720x30 frame sequence is supported or not.  
            d3DVideoFormats.D3Cap1280x720p30x2FrameSeq = Tools.GetAppSettings("DDD3Cap1280x720p30x2FrameSeq", false);
            //Indicate whether 1280x720x50 frame sequence is supported or not.  
            d3DVideoFormats.D3Cap1280x720p50x2FrameSeq = Tools.GetAppSettings("DDD3Cap1280x720p50x2FrameSeq", false);
            // Indicate whether 1280x720x25 frame sequence is supported or not.  
            d3DVideoFormats.D3Cap1280x720p25x2FrameSeq = Tools.GetAppSettings("DDD3Cap1280x720p25x2FrameSeq", false);

            //Indicate whether 1920x1080x45 over 1920x1080x24 and frame parking is supported or not.  
            d3DVideoFormats.D3Cap1920x1080p45p1080p24FrameParking = Tools.GetAppSettings("DDD3Cap1920x1080p45p1080p24FrameParking", false);
            //Indicate whether 1280x720x30 over 1280x720x60 and frame parking is supported or not.  
            d3DVideoFormats.D3Cap1280x720p30p720p60FrameParking = Tools.GetAppSettings("DDD3Cap1280x720p30p720p60FrameParking", false);
            //Indicate whether 1280x720x30 over 1280x720x30 and frame parking is supported or not.  
            d3DVideoFormats.D3Cap1280x720p30p720p30FrameParking = Tools.GetAppSettings("DDD3Cap1280x720p30p720p30FrameParking", false);
            //Indicate whether 1280x720x30 over 1280x720x50 and frame parking is supported or not.  
            d3DVideoFormats.D3Cap1280x720p30p720p50FrameParking = Tools.GetAppSettings("DDD3Cap1280x720p30p720p50FrameParking", false);
            //Indicate whether 1280x720x30 over 1280x720x25 and frame parking is supported or not.  
            d3DVideoFormats.D3Cap1280x720p30p720p25FrameParking = Tools.GetAppSettings("DDD3Cap1280x720p30p720p25FrameParking", false);

            //Indicate whether 960p960x1080i60 over is supported or not.  
            d3DVideoFormats.D3Cap960p960x1080i60SideBySide = Tools.GetAppSettings("DDD3Cap960p960x1080i60SideBySide", false);
            //Indicate whether 960p960x1080i50 over is supported or not.  
            d3DVideoFormats.D3Cap960p960x1080i50SideBySide = Tools.GetAppSettings("DDD3Cap960p960x1080i50SideBySide", false);

            //What refresh rate for the native resolution is supported or preferred.  
            d3DVideoFormats.nativeResolutionRefreshRateIndex = (NativeResolutionRefreshRateIndexes)Tools.GetAppSettings("DDNativeResolutionRefreshRateIndex", 0);

            //Video Constrained Base Profile is supported or not.  
            d3DVideoFormats.profileCBP = Tools.GetAppSettings("DDprofileCBP", false);
            //Indicate whether high profile is supported or not.  
            d3DVideoFormats.profileCHP = Tools.GetAppSettings("DDprofileCHP", false);
            //Indicate whether Level-3.1 is supported or not.  
            d3DVideoFormats.LevelsH264L3_1 = Tools.GetAppSettings("DDLevelsH264L3_1", false);
            //Indicate whether Level-3.2 is supported or not.  
            d3DVideoFormats.LevelsH264L3_2 = Tools.GetAppSettings("DDLevelsH264L3_2", false);
            //Indicate whether Level-4 is supported or not.  
            d3DVideoFormats.LevelsH264L4 = Tools.GetAppSettings("DDLevelsH264L4", false);
            //Indicate whether Level-4.1 is supported or not.  
            d3DVideoFormats.LevelsH264L4_1 = Tools.GetAppSettings("DDLevelsH264L4_1", false);
            //Indicate whether Level-4.2 is supported or not.  
            d3DVideoFormats.LevelsH264L4_2 = Tools.GetAppSettings("DDLevelsH264L4_2", false);

            //Last Decoder Latency value indicated for streams of supported formats.  
            d3DVideoFormats.latencyField = Tools.GetAppSettings("DDLatencyField", 0);
            //Last Minimum Slice Info of streams.  
            d3DVideoFormats.minSliceSizeField = Tools.GetAppSettings("DDMinSliceSizeField", 0);
            //Allowed Number Slice Encoding Parameters per Picture.  
            d3DVideoFormats.sliceEncodingParAllowedNumberSlicesPerPictureMinus1 = Tools.GetAppSettings("DDSliceEncodingParAllowedNumberSlicesPerPictureMinus1", 0);
            //Ratio Of Max and Minimum Slice Size.  
            d3DVideoFormats.sliceEncodingParRatioOfMaxMinSliceSize = Tools.GetAppSettings("DDSliceEncodingParRatioOfMaxMinSliceSize", 0);

            //Video Frame Rate Control supported.  
            d3DVideoFormats.videoFrameRateControlSupported = Tools.GetAppSettings("DDVideoFrameRateControlSupported", false);
            //Video Frame Rate Allowed Time Interval.  
            d3DVideoFormats.videoFrameRateControlAllowedTimeInterval = Tools.GetAppSettings("DDVideoFrameRateControlAllowedTimeInterval", 0);
            //Video Frame Rate Switch.  
            d3DVideoFormats.videoFrameRateControlChangeSupported = Tools.GetAppSettings("DDVideoFrameRateControlChangeSupported", false);

            return d3DVideoFormats;
        }

        public static DCWFDAudioFormats GetDisplaySettingAudioFormats()
        {
            // Every mode defaults to off and every decoder latency value to 0.
            DCWFDAudioFormats audioFormats = new DCWFDAudioFormats();
            // LPCM Modes Support of 2 channel LPCM 48 KHz audio at 16 bits per sample.  
            audioFormats.LPCMModesSupport2ChannelLPCMAudio = Tools.GetAppSettings("DDLPCMModesSupport2ChannelLPCMAudio", false);
            // LPCM Modes Support of other LPCM format. 
            audioFormats.LPCMModesSupportOtherAudioFormat = Tools.GetAppSettings("DDLPCMModesSupportOtherAudioFormat", false);
            // Decoder Latency for LPCM (N + 1) * 2 milliseconds.
            audioFormats.LPCMDecoderLatency = Tools.GetAppSettings("DDLPCMDecoderLatency", 0);
            // ACC Modes Support of 2 channel.
            audioFormats.ACCModesSupport2Channel = Tools.GetAppSettings("DDACCModesSupport2Channel", false);
            // ACC Modes Support of 4 channel.  
            audioFormats.ACCModesSupport4Channel = Tools.GetAppSettings("DDACCModesSupport4Channel", false);
            // ACC Modes Support of 6 channel.  
            audioFormats.ACCModesSupport6Channel = Tools.GetAppSettings("DDACCModesSupport6Channel", false);
            // ACC Modes Support of 8 channel.  
            audioFormats.ACCModesSupport8Channel = Tools.GetAppSettings("DDACCModesSupport8Channel", false);
            // Decoder Latency for ACC is (N + 1) * 2 milliseconds. 
            audioFormats.ACCDecoderLatency = Tools.GetAppSettings("DDACCDecoderLatency", 0);
            // AC3 Modes Support of 2 channel.  
            audioFormats.AC3ModesSupport2Channel = Tools.GetAppSettings("DDAC3ModesSupport2Channel", false);
            // AC3 Modes Support of 4 channel.  
            audioFormats.AC3ModesSupport4Channel = Tools.GetAppSettings("DDAC3ModesSupport4Channel", false);
            // AC3 Modes Support of 6 channel.  
            audioFormats.AC3ModesSupport6Channel = Tools.GetAppSettings("DDAC3ModesSupport6Channel", false);
            // Decoder Latency for AC3 is (N + 1) * 2 milliseconds.  
            audioFormats.AC3DecoderLatency = Tools.GetAppSettings("DDAC3DecoderLatency", 0);
            
            return audioFormats;
        }

        public static DCWFDContentProtection GetDisplaySettingContentProtection()
        {
            // Only the HDCP 2.0 flag is read, and it is off by default.
            DCWFDContentProtection contentProtection = new DCWFDContentProtection()
            {              
                contentProtectionHDCP20Supported = Tools.GetAppSettings("DDContentProtectionHDCP20Supported", false),                
            };

            return contentProtection;
        }

        public static DCWFDExtendedCapability GetDisplaySettingExtendedCapability()
        {
            // The UIBC, I2C read/write and preferred display mode flags are each off by default.
            DCWFDExtendedCapability extendedCapability = new DCWFDExtendedCapability
            {
                extendedCapabilityUIBCSupported = Tools.GetAppSettings("DDExtendedCapabilityUIBCSupported", false),
                extendedCapabilityI2CReadWriteSupported = Tools.GetAppSettings("DDExtendedCapabilityI2CReadWriteSupported", false),
                extendedCapabilityPreferredDisplayModeSupported = Tools.GetAppSettings("DDExtendedCapabilityPreferredDisplayModeSupported", false)
            };

             return extendedCapability;
        }

        public static DCWFDLocalIPAddress GetDisplaySettingLocalIPAddress()
        {
            DCWFDLocalIPAddress localIPAddress = new DCWFDLocalIPAddress();
            string IPAddress = Tools.GetAppSettings("DDLocalIPAddress", "0.0.0.0");
            // IPAddress.Parse throws FormatException on a malformed setting; nothing here catches
            // it.
            localIPAddress.ipAddress = System.Net.IPAddress.Parse(IPAddress);

            return localIPAddress;
        }

        public static DCWFDDeviceInfoDescriptor GetDisplaySettingDescriptor()
        {
            // Reads its own DDDecs and DDDec keys, separate from this device's info keys and with
            // defaults of its own. The three address keys go through PhysicalAddress.Parse, which
            // throws on a malformed value.
            DCWFDDeviceInfoDescriptor deviceInfoDescriptor = new DCWFDDeviceInfoDescriptor();
            string Address = Tools.GetAppSettings("DDDecsDeviceAddress", "00-00-00-00-00-00");
            deviceInfoDescriptor.deviceAddress = PhysicalAddress.Parse(Address);
            Address = Tools.GetAppSettings("DDDecsAssociatedBSSID", "00-00-00-00-00-00");
            deviceInfoDescriptor.associatedBSSID = PhysicalAddress.Parse(Address);

            deviceInfoDescriptor.deviceInfo = new DCWFDDeviceInfo();
            deviceInfoDescriptor.deviceInfo.type = (DCDisplayType)Tools.GetAppSettings("DDDecstype", 1);
            deviceInfoDescriptor.deviceInfo.coupledSinkByWFDSink = Tools.GetAppSettings("DDDecscoupledSinkByWFDSink", false);
            deviceInfoDescriptor.deviceInfo.coupledSinkByWFDSource = Tools.GetAppSettings("DDDecscoupledSinkByWFDSource", false);
            deviceInfoDescriptor.deviceInfo.sessionAvailable = Tools.GetAppSettings("DDDecssessionAvailable", false);
            deviceInfoDescriptor.deviceInfo.supportWSD = Tools.GetAppSettings("DDDecssupportWSD", false);
            deviceInfoDescriptor.deviceInfo.preferP2P = Tools.GetAppSettings("DDDecspreferP2P", false); ;
            deviceInfoDescriptor.deviceInfo.supportHDCP = Tools.GetAppSettings("DDDecssupportHDCP", false); ;
            deviceInfoDescriptor.deviceInfo.supportSync = Tools.GetAppSettings("DDDecssupportSync", false); ;
            deviceInfoDescriptor.deviceInfo.tcpPortNumber = Tools.GetAppSettings("DDDecstcpPortNumber", 5566); ;
            deviceInfoDescriptor.deviceInfo.maxAverageThroughput = Tools.GetAppSettings("DDDecsmaxAverageThroughput", 111); ;

            deviceInfoDescriptor.coupledSinkInfo = new DCWFDCoupledSinkInfo();
            deviceInfoDescriptor.coupledSinkInfo.coupled = Tools.GetAppSettings("DDDecCoupled", false);
            deviceInfoDescriptor.coupledSinkInfo.teardownCoupling = Tools.GetAppSettings("DDDecTeardownCoupling", false);
            Address = Tools.GetAppSettings("DDDecsCoupledSinkAddress", "00-00-00-00-00-00");
            deviceInfoDescriptor.coupledSinkAddress = PhysicalAddress.Parse(Address);
                
            return deviceInfoDescriptor;
        }

        public bool IsDiscovering()
        {
            // Reflects only the timer, so an unbounded discovery started with 0 seconds reports
            // false.
            return _DiscoveryTimer.IsEnabled;
        }

        private void InternalDiscoveryTimerHandler(object sender, EventArgs e)
        {
            Pritebex.Trace.AthTrace.Information("Discovery timer timed out, Discovery stopped");
            // The wizard gets DiscoveryTimeout first. StopDiscovery then cancels the timer, which
            // detaches this tick handler and sends DiscoveryStopped, so a wizard sees both events
            // in that order.
            if (_WizardDiscoveryEventHandler != null)
            {
                _WizardDiscoveryEventHandler(WizardDiscoveryEvents.DiscoveryTimeout);
            }
            _DiscoveryTimer.Stop();
            StopDiscovery();            
        }

        public void AttachHandler(P2PDiscoveryEventHandler hdl)
        {
            Pritebex.Trace.AthTrace.Debug("Attaching Wizard handler to discovery timer, this will fire when discovery timer times out");
            // Removing before adding keeps a handler from being subscribed twice when discovery is
            // restarted with the same wizard.
            _WizardDiscoveryEventHandler -= hdl;
            _WizardDiscoveryEventHandler += hdl;
        }

        public void DetachHandler(P2PDiscoveryEventHandler hdl)
        {
            Pritebex.Trace.AthTrace.Debug("detaching Wizard handler to discovery timer, this will fire when discovery timer times out");
            _WizardDiscoveryEventHandler -= hdl;
        }

        public void StartDiscoveryTimer(uint intervalSec, P2PDiscoveryEventHandler hdl)
        {
            Pritebex.Trace.AthTrace.Information("Discovery timer started for " + intervalSec.ToString() + " seconds");
            // Stopping first restarts the interval from now, in whole seconds; for example, 30
            // gives a tick 30 seconds after this call.
            _DiscoveryTimer.Stop();
            // The tick handler is added on every start; CancelDiscoveryTimer removes it only when
            // a wizard discovery handler is attached.
            _DiscoveryTimer.Tick += InternalDiscoveryTimerHandler;            
            _DiscoveryTimer.Interval = new TimeSpan(0,0,(int)intervalSec);
            _DiscoveryTimer.Start();
            if (_WizardDiscoveryEventHandler != null)
            {
                _WizardDiscoveryEventHandler(WizardDiscoveryEvents.DiscoveryStarted);
            }
        }

        public void CancelDiscoveryTimer()
        {
            _DiscoveryTimer.Stop();
            if (_WizardDiscoveryEventHandler != null)
            {
                // The handler is detached before the wizard is notified, so a notification that
                // restarts discovery subscribes it afresh.
                _DiscoveryTimer.Tick -= InternalDiscoveryTimerHandler;
                Pritebex.Trace.AthTrace.Information("Notifying Wizard that we stopped discovering");
                _WizardDiscoveryEventHandler(WizardDiscoveryEvents.DiscoveryStopped);
            }
        }

        /// <summary>
        /// Created in the field initialiser, so it ticks on the dispatcher of the thread that
        /// constructed this object.
        /// </summary>
        DispatcherTimer _DiscoveryTimer = new DispatcherTimer();

        /// <summary>
        /// cancel the connection attempt.
        /// </summary>
        public void CancelConnection()
        {
            Pritebex.Trace.AthTrace.Information("Connection attempt aborted by wizard");
            if (_p2pInf != null)
            {
                // The low-level cancel is sent only while connecting, inviting, joining or in
                // plain P2P-enabled state; CancelConnectionAttempt runs in every case, even
                // without a P2P interface.
                if (this.State == DCStates.P2PConnecting || this.State == DCStates.P2PInviting || this.State == DCStates.P2PJoining || this.State == DCStates.P2PEnabled)
                {
                    _p2pInf.CancelConnecting();
                }                
            }
            CancelConnectionAttempt();
        }

        private void OnMyStateChanged(DCStates state, DCStates lastState, DCStateTrigger trigger)
        {
            switch (trigger)
            {
                // Connection, add-device and join timeouts cancel any pending negotiation, report
                // ConnectionTimeout, clear the stored failure text and drop every connection
                // handler. A later event then reaches no wizard until one subscribes again.
                case DCStateTrigger.P2PConnectionTimeout:
                case DCStateTrigger.AddDeviceTimeout:                
                case DCStateTrigger.P2PJoinTimeout:
                    if (_p2pInf != null)
                    {
                        _p2pInf.CancelConnecting();
                    }
                    if (_WizardConnectionEventHandler != null)
                    {
                        Pritebex.Trace.AthTrace.Information("Notifying wizard that connection timed out");
                        _WizardConnectionEventHandler(WizardConnectionEvents.ConnectionTimeout, "");
                        this.connectionFailedDesc = "";
                        _WizardConnectionEventHandler = null;
                    }                    
                    break; 
                // An invitation timeout reports InvitationTimedOut but keeps the handlers
                // subscribed.
                case DCStateTrigger.P2PInviteTimeout:
                    if (_p2pInf != null)
                    {
                        _p2pInf.CancelConnecting();
                    }
                    if (_WizardConnectionEventHandler != null)
                    {
                        Pritebex.Trace.AthTrace.Information("Notifying wizard that connection timed out");
                        _WizardConnectionEventHandler(WizardConnectionEvents.InvitationTimedOut, "");
                    }
                    break;
                // A failure reports the description left by DC_Event_P2P_Connection_FAILURE, which may be
                // empty; unlike the timeouts, both the handlers and the description are kept.
                case DCStateTrigger.P2PConnectionFailed:
                    if (_p2pInf != null)
                    {
                        _p2pInf.CancelConnecting();
                    }
                    if (_WizardConnectionEventHandler != null)
                    {
                        Pritebex.Trace.AthTrace.Information("Notifying wizard that connection Failed Description = " + this.connectionFailedDesc  );
                        _WizardConnectionEventHandler(WizardConnectionEvents.ConnectionFailed, this.connectionFailedDesc);
                    }
                    break;
                case DCStateTrigger.DeviceConnected:
                    if (_WizardConnectionEventHandler != null)
                    {
                        Pritebex.Trace.AthTrace.Information ("Notifying wizard that Device got connected");
                        _WizardConnectionEventHandler(WizardConnectionEvents.DeviceConnectSuccess, "");
                    }
                    break;
                // Both a P2P connection success and joining a network report ConnectionSuccess.
                case DCStateTrigger.P2PConnectionSuccess:
                case DCStateTrigger.ConnectedToNetwork:
                    if (_WizardConnectionEventHandler != null)
                    {
                        _WizardConnectionEventHandler(WizardConnectionEvents.ConnectionSuccess, "");
                    }
                    break;
                case DCStateTrigger.P2PNetworkUp:
                    if (_WizardConnectionEventHandler != null)
                    {
                        // The wizard hears NetworkUp before any parked work runs.
                        _WizardConnectionEventHandler(WizardConnectionEvents.NetworkUp, "");
                    }

                    //its possible the network went up after the wizard is closed.
                    //which means we need to initiate a WPS connect here as well.
                    if (pendingWpsCall == true)
                    {
                        Pritebex.Trace.AthTrace.Information("Waiting for wps device to connect");
                        // A null handler is passed because the first WPSConnect call already
                        // subscribed the original one. A parked WPS request takes precedence, and
                        // a parked manual add then waits for the next P2PNetworkUp.
                        WPSConnect(WPSMethod, this.wpsPin, null);
                        pendingWpsCall = false;
                    }
                    else if (pendingManualNetwork == true)
                    {
                        Pritebex.Trace.AthTrace.Information("Waiting for device to connect Manually");
                        // Raises AddLegacyDevice from inside this handler, moving to waiting for
                        // the legacy device.
                        UpdateState(DCStateTrigger.AddLegacyDevice);
                        pendingManualNetwork = false;
                    }
                    break;
                case DCStateTrigger.P2PNwDisconnected:
                    // The wizard is closed only when the disconnect brought the state back to
                    // P2PEnabled from waiting for a device or from inviting.
                    if (state == DCStates.P2PEnabled)
                    {
                        if (lastState == DCStates.P2PWaitingDeviceConnect || lastState == DCStates.P2PInviting)
                        {
                            Pritebex.Trace.AthTrace.Information("User disconnected the network, so closing wizard");
                            DCTrayWindow.Instance.CloseWizard();
                        }
                    }
                    break;
                case DCStateTrigger.Reset:
                    // A reset closes every tray window, not just the wizard.
                    DCTrayWindow.Instance.CloseAllWindows();
                    break;
                case DCStateTrigger.P2PInviteResultSuccess:
                    // Only an invitation success that leaves P2PReinvoke with a parked reconnect
                    // starts the stored group; the flag is cleared so a second success does not
                    // start it again.
                    if (lastState == DCStates.P2PReinvoke && this.pendingPersistedGroup == true)
                    {
                        this.StartPendingPersistedGroup(persistedGroup.ssid);
                        pendingPersistedGroup = false;
                        Pritebex.Trace.AthTrace.Information("Invitation success with persisted group , start group now");
                    }                                        
                    break;
                default:
                    break;
            }            

            // The file-transfer link follows the P2PConnected state: it is added on entering that
            // state and removed on leaving it. Transitions that stay inside or stay outside the
            // state leave it untouched.
            if (state == DCStates.P2PConnected && lastState != DCStates.P2PConnected)
            {
                //add shortcut to send file to context menu
                SendTo.DCFTManager.AddFileTransferLink();
            }
            else if (state != DCStates.P2PConnected && lastState == DCStates.P2PConnected)
            {
                //remove shortcut
                SendTo.DCFTManager.RemoveFileTransferLink();
            }

            // Each connected device with an address is queued for its folder sync check once a
            // connection succeeds.
            if (trigger == DCStateTrigger.DeviceConnected || trigger == DCStateTrigger.P2PConnectionSuccess || trigger == DCStateTrigger.ConnectedToNetwork)
            {
                foreach (DCDevice dev in neighbors)
                    if (dev.ipAddress != null)
                        DCSettings.FileSyncGlobalManager.Instance.AddAutoSyncCheckingrequest(dev);
            }
        }
    }
}
