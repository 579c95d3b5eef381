/*
 * Lists the numeric codes written to the log for each failure point and the categories that grade
 * how serious an error is. Codes are grouped by origin. The UI block starts at 0x0001 (decimal 1),
 * file sync at 0x0046 (70), the service at 0x012D (301) and DHCP at 0x0259 (601). Each block
 * leaves room for codes before the next one.
 */
using Pritebex.P2PUIMain.ObjLib;

namespace Pritebex.Trace
{
    /// <summary>
    /// Define the error GUIDs
    /// Used in LogConsumer.LogError
    /// </summary>
    public enum AthErr
    {
        // General error
        DCUIStart = 0x0001,         // when the program starts
        DCUIStop = 0x0002,          // when the program finished

        //---------DCUI -----
        UIExcGetUIVersion = 0x0003,     /* LogConsumer.LogSimpleMsg*/
        /// <summary>
        /// The numbering has gaps: 0x0014, 0x0016 and 0x0018 are among the skipped values. Match
        /// codes by name or exact value, never by assuming they are sequential.
        /// </summary>
        UIExcGetDCWlanVersion = 0x0004,
        UIExcGetDriverVersion = 0x0005,
        UIExcCreateAdapterManager = 0x0006,
        UIExcGetAdapters = 0x0007,
        UIExcCreateWlanInterface = 0x0008,
        UIExcSetACMControl = 0x0009,
        UIExcGetAdapterName = 0x000A,
        UIExcGetConnectionStatus = 0x000B,
        UIExcGetSSID = 0x000C,
        UIExcGetRadioState = 0x000D,
        UIExcGetHWRadioState = 0x000E,
        UIExcSetSWRadionState = 0x000F,
        UIExcGetBSSID = 0x0010,
        UIExcGetBand = 0x0011,
        UIExcGetSignal = 0x0012,
        UIExcRefreshSharedFolders = 0x0013,
        UIExcGetProfile = 0x0015,
        UIExcGetProfileArray = 0x0017,
        UIExcGetActiveProfile = 0x0019,
        UIExcCreateProfile = 0x001B,
        UIExcGetFirstHostProfile = 0x001D,
        UIExcApplyProfile = 0x001F,
        UIExcDeleteProfile = 0x0021,
        UIExcRenameProfile = 0x0022,
        UIExcEditProfile = 0x0024,
        UIExcScanNetwork = 0x0026,
        UIExcGetNetworkList = 0x0027,
        UIExcGetDeviceList = 0x0028,
        UIExcStartWPSPinMode = 0x0029,
        UIExcStartWPSPushButtonMode = 0x002A,
        UIExcDisconnect = 0x002B,
        UIExcSetprofilePos = 0x002C,
        UIExcStartSoftAP = 0x002D,
        UIExcStopSoftAP = 0x002E,
        UIExcEnableDHCP = 0x002F,
        UIExcGetDHCPState = 0x0030,
        UIExcGetNumOfDevices = 0x0031,
        UIExcResolveDeviceType = 0x0032,
        UIExcStartHttp = 0x0033,
        UIExcStopHttp = 0x0034,
        UIExcCheckHttpState = 0x0035,
        UIExcGetICSState = 0x0036,
        UIExcEnableICS = 0x0037,
        UIExcStartDiagnose = 0x0038,
        UIExcLaunchDcAdmin = 0x0039,
        UIExcShellExecCmd = 0x003a,
        UIExcCancelWPSProcess = 0x003b,

        // File Sync Button
        UIExcFileSyncDetectChanges = 0x0046,
        /// <summary>
        /// File sync codes run from 0x0046 to 0x0048 and sit apart from the contiguous UI block
        /// that ends at 0x003B.
        /// </summary>
        UIExcFileSyncSync = 0x0047,
        UIExcFileSyncCancel = 0x0048,

        //---------Service Error---------
        SrvWarning = 0x012D,
        SrvServiceStart = 0x012E,
        SrvServiceStop = 0x012F,
        SrvExcTimerhandler = 0x0130,          /* LogConsumer.LogError*/

        //DHCP Msg
        SrvExcGetDHCPObject = 0x0131,
        /// <summary>
        /// The DHCP and HTTP service codes follow straight on from the timer code, 0x0131 to
        /// 0x013C, with no gaps.
        /// </summary>
        SrvExcRegDHCPObject = 0x0132,
        SrvExcSetStaticIPAddress = 0x0133,
        SrvExcCheckDHCPState = 0x0134,
        SrvErrSubnetNotSet = 0x0135,
        SrvExcStartDHCPCOMServer = 0x0136,

        //HTTP Msg
        SrvExcGetHttpObj = 0x0137,
        SrvExcRegHttpObject = 0x0138,
        SrvExcSaveHttpSettingToXML = 0x0139,
        SrvExcCreateCassiniServer = 0x013A,
        SrvExcStartHttpWebServer = 0x013B,
        SrvExcStopHttpWebServer = 0x013C,

        //---------DHCP Error---------
	 DHCPInitializing	= 0x0259,
	 /// <summary>
	 /// The DHCP block holds the largest code, 0x025C, so any later code added here must stay below
	 /// 0x2000 to keep clear of the category bits.
	 /// </summary>
	 DHCPFailedToCreateConfigureFile = 0x025A,
	 DHCPStart	= 0x025B,
	 DHCPStop	= 0x025C,
    }

    /// <summary>
    /// Define the error categories
    /// </summary>
    public enum LogCategory
    {
        /// <summary>
        /// Each category is a single bit, 0x2000, 0x4000 or 0x8000, above the largest error code
        /// 0x025C. ORing a category onto a code therefore leaves the code's bits untouched. For
        /// example, 0x4000 | 0x0133 gives 0x4133, and masking with 0x1FFF recovers 0x0133.
        /// </summary>
        None = 0,
        AutoRecover = 0x2000,   /* The error is fixed automatically               */
        Repairable = 0x4000,   /* The error NEED repair, repair procedure will be called*/
        Fatal = 0x8000,    /* The may be a fatal error needs to report        */
    }
}
