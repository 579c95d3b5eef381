/*
 * Holds the enumerations and the event delegate shared by the Wi-Fi Display types. They cover
 * display roles, sub-element identifiers, audio and video encoders, transport and session
 * management, server state, command status, and the event kinds delivered through DDEventHandler.
 */
namespace Pritebex.DCWiFiDisplay
{
    public enum DCDisplayType
    {
        Source = 0,
        PrimarySink = 1,
        SecondarySink = 2,
        SourceAndSink = 3
    }

    /// <summary>
    /// Values 0 to 9 give one identifier for each sub-element property of DCWFDInterface, in the
    /// same order. DCWFDMaxSize is one past the last of them and equals their count of 10, and
    /// DCWFDUnknown sits at 255, outside that range.
    /// </summary>
    public enum DCWFDSubElementID
    {
        DCWFDDeviceInfo = 0,
        DCWFDAssociatedBSSID = 1,
        DCWFDAudioFormats = 2,
        DCWFDVideoFormats = 3,
        DCWFD3DVideoFormats = 4,
        DCWFDContentProtection = 5,
        DCWFDCoupledSinkInfo = 6,
        DCWFDExtendedCapability = 7,
        DCWFDLocalIPAddress = 8,
        DCWFDSessionInfo = 9,
        DCWFDMaxSize = 10,
        DCWFDUnknown = 255
    }

    public enum DDAudioEncoderType
    {
        DDAudioEncoderMPEG = 0,
        DDAudioEncoderAAC = 1,
        DDAudioEncoderLPCM = 2,
        DDAudioEncoderAUTO = 3
    }

    /// <summary>
    /// Each handler receives a single DDEventArgs; DDEventType lists the event kinds, with
    /// DD_Event_Invalid last.
    /// </summary>
    public delegate void DDEventHandler(DDEventArgs e);

    public enum DDEventType
    {
        DD_Event_Play_Complete = 0,
        DD_Event_Stop_Complete = 1,
        DD_Event_Open_Complete = 2,
        DD_Event_Close_Complete = 3,
        DD_Event_Invalid = 4
    }

    public enum DDServerState
    {
        DD_ServerState_ServerNotFound = 0,
        DD_ServerState_ServerNotInited = 1,
        DD_ServerState_ServerInited = 2
    }

    public enum DDSessionMgmtType
    {
        DDSessionMgmtSDP = 0,
        DDSessionMgmtRTSP = 1
    }

    /// <summary>
    /// DD_Success is 2, not 0, so a zero-initialised DDStatus reads as DD_ServerNotFound and not as
    /// success.
    /// </summary>
    public enum DDStatus
    {
        DD_ServerNotFound = 0,
        DD_ConnectWithOtherDevice = 1,
        DD_Success = 2,
        DD_Error = 3
    }

    public enum DDTransportType
    {
        DDTransportUDP = 0,
        DDTransportRTP = 1
    }

    public enum DDVideoEncoderType
    {
        DDVideoEncoderMPEG2 = 0,
        DDVideoNecoderAVC = 1,
        DDVideoEncoderIntelH264 = 2
    }

    public enum NativeResolutionRefreshRateIndexes
    {
        IndexToCEA = 0,
        IndexToVESA = 1,
        IndexToHH = 2
    }
}
