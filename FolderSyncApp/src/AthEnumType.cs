/*
 * Declares the enumerations shared across the folder-sync program: sync direction, sync state,
 * result and progress-step codes, UI and service error codes, log categories, and network-resource
 * and connection constants. They hold no logic and are passed around as plain values, such as
 * FileSyncOperation through the SyncStateChange delegate and FileSyncState inside SyncRunTimedata.
 * Several enums start at zero, so a field left at its default reads as the first member: Fully,
 * Idle, OK or NO_ERROR.
 */
using System;

namespace Pritebex.FolderSyncApp
{
    /// <summary>
    /// Fully is 0, so a field of this type that is never assigned means Fully rather than either
    /// one-way update.
    /// </summary>
    public enum DCFileSycDirection
    {
        Fully = 0,
        UpdateLocal = 1,
        UpdateRemote = 2
    }
   

    // UI Errors
    //
    // Consult the f:\dcw\source\common\dcwifierr.h for SrvError
    public enum AthErr
    {
        // Control
        DCUIStart = 1,
        /// <summary>
        /// UI codes run from 1 up to 0x48 (72), the Srv block from 301 to 316 and the DHCP block
        /// from 601 to 604, so the three groups never overlap.
        /// </summary>
        DCUIStop = 2,

        // Core & Exception
        UIExcGetUIVersion = 0x0003,
        UIExcGetDCWlanVersion = 0x0004,
        UIExcGetDriverVersion = 0x0005,

        UIExcCreateAdapterManager = 0x0006,
        UIExcGetAdapters = 0x0007,
        UIExcCreateWlanInterface = 0x0008,
        UIExcSetACMControl = 0x0009,

        UIExcGetAdapterName = 0x000A,
        UIExcGetConnectionStatus = 0x000B,

        UIExcGetSSID = 0x000C,

        // Radio
        UIExcGetRadioState = 0x000D,
        UIExcGetHWRadioState = 0x000E,
        UIExcSetSWRadionState = 0x000F,

        // Transmition
        UIExcGetBSSID = 0x0010,
        UIExcGetBand = 0x0011,
        UIExcGetSignal = 0x0012,

		// Shared Folder
		UIExcRefreshSharedFolders = 0x0013,

        // Profiles
        // Profile - Get
        UIExcGetProfile = 0x0015,
        // Profile - Get by list
        UIExcGetProfileArray = 0x0017,
        // Profile - GetActive
        UIExcGetActiveProfile = 0x0019,
        // Profile - Create
        UIExcCreateProfile = 0x001B,
        // Profile - GetFirstHostProfile
        UIExcGetFirstHostProfile = 0x001D,

        // Profile - Apply
        UIExcApplyProfile = 0x001F,
        // Profile - Delete
        UIExcDeleteProfile = 0x0021,
        // Profile - Rename
        UIExcRenameProfile = 0x0022,
        // Profile - Edit
        UIExcEditProfile = 0x0024,

        /// <summary>
        /// 0x0025 is left unused between the profile codes and this block, and the profile codes
        /// skip values too, so members must be referred to by name rather than reached by adding to
        /// a neighbouring value.
        /// </summary>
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

		// ConnectionManager
        UIExcStartDiagnose = 0x0038,
        UIExcLaunchDcAdmin = 0x0039,
        UIExcShellExecCmd = 0x003A,
        UIExcCancelWPSProcess = 0x003B,

        // File Sync
        UIExcFileSyncDetectChanges = 0x0046,
        /// <summary>
        /// The file sync codes jump from the last connection-manager code, 0x3B (59), to 0x46 to
        /// 0x48 (70 to 72).
        /// </summary>
        UIExcFileSyncSync = 0x0047,
        UIExcFileSyncCancel = 0x0048,


        // Srv Control
        SrvWarning = 12 + 289,
        /// <summary>
        /// Each Srv value is an index plus 289: SrvWarning above is 12 + 289 = 301, and the last
        /// one, SrvExcStopHttpWebServer, is 27 + 289 = 316.
        /// </summary>
        SrvServiceStart = 13 + 289,
		SrvServiceStop = 14 + 289,
        SrvExcTimerhandler = 15 + 289,
        SrvExcGetDHCPObject = 16 + 289,
        SrvExcRegDHCPObject = 17 + 289,
        SrvExcSetStaticIPAddress = 18 + 289,
        SrvExcCheckDHCPState = 19 + 289,
        SrvErrSubnetNotSet = 20 + 289,
        SrvExcStartDHCPCOMServer = 21 + 289,
        SrvExcGetHttpObj = 22 + 289,
        SrvExcRegHttpObject = 23 + 289,
        SrvExcSaveHttpSettingToXML = 24 + 289,
        SrvExcCreateCassiniServer = 25 + 289,
        SrvExcStartHttpWebServer = 26 + 289,
		SrvExcStopHttpWebServer = 27 + 289,

        // Extentions for DHCP
        DHCPInitializing = 601,
        /// <summary>
        /// DHCP codes are plain literals from 601 to 604, well above the 316 at which the Srv block
        /// ends.
        /// </summary>
        DHCPFailedToCreateConfigureFile = 602,
        DHCPStart = 603,
	    DHCPStop = 604,
    }

    /*
     *  Connection-setting flags for ConnectNetwork().
     */
    [Flags]
    public enum ConnectionFlags
    {
        /// <summary>
        /// Each flag is a single bit, so flags combine with |; CONNECT_CMD_SAVECRED sits at bit 12
        /// (0x1000), and bits 5 to 11 are not used here.
        /// </summary>
        CONNECT_UPDATE_PROFILE = (1 << 0),
        CONNECT_UPDATE_RECENT = (1 << 1),
        CONNECT_TEMPORARY = (1 << 2),
        CONNECT_INTERACTIVE = (1 << 3),
        CONNECT_PROMPT = (1 << 4),
        CONNECT_CMD_SAVECRED = (1 << 12)
    }

    public enum ErrorCodes
    {
        NO_ERROR = 0,
        /// <summary>
        /// In decimal, 0x56 is 86, 0x089A is 2202, 0x04C7 is 1223 and 0x04C3 is 1219; OTHER_ERROR
        /// is -1, which differs from every other member.
        /// </summary>
        ERROR_INVALID_PASSWORD = 0x56,
        ERROR_BAD_USERNAME = 0x089A,
        ERROR_CANCELLED = 0x04C7,
        ERROR_CONNECTION_EXISTS = 0x04C3,
        OTHER_ERROR = -1,
    }

    public enum LogCategory
    {
        None = 0x0000,                  // No log category flag set. Just show the log message without category tag in log box.
        /// <summary>
        /// Each nonzero category is one separate high bit (0x2000, 0x4000 and 0x8000).
        /// </summary>
        AutoRecover = 0x2000,           // Auto-recover information
        Repairable = 0x4000,            // Fixible/repairalbe error information
        Fatal = 0x8000,                 // Fatal error in DCWIFI.DLL, DCWLANIF.DLL and DCWSRV.EXE

    }

    [Flags]
    public enum ResourceScope
    {
        RESOURCE_CONNECTED = 0x00000001,
        RESOURCE_GLOBALNET = 0x00000002,
        RESOURCE_REMEMBERED = 0x00000003,
        RESOURCE_RECENT = 0x00000004,
        RESOURCE_CONTEXT = 0x00000005,
    }

    [Flags]
    public enum ResourceType
    {
        //only 1,3 might work
        RESOURCETYPE_ANY = 0x00000000,
        RESOURCETYPE_DISK = 0x00000001,
        RESOURCETYPE_PRINT = 0x00000002,
        RESOURCETYPE_RESERVED = 0x00000003,
    }

    public enum ResourceUsage
    {
        RESOURCEUSAGE_CONNECTABLE = 0x00000001,
        RESOURCEUSAGE_CONTAINER = 0x00000002,
        RESOURCEUSAGE_NOLOCALDEVICE = 0x00000004,
        RESOURCEUSAGE_SIBLING = 0x00000008,
        RESOURCEUSAGE_ATTACHED = 0x00000010,
        /// <summary>
        /// RESOURCEUSAGE_ALL works out to 0x13 (19): it combines ATTACHED, CONTAINER and
        /// CONNECTABLE, and leaves out NOLOCALDEVICE and SIBLING.
        /// </summary>
        RESOURCEUSAGE_ALL = (0x00000010 | 0x00000002 | 0x00000001)
    }

    public enum ResourceDisplayType
    {
        RESOURCEDISPLAYTYPE_GENERIC = 0x00000000,
        RESOURCEDISPLAYTYPE_DOMAIN = 0x00000001,
        RESOURCEDISPLAYTYPE_SERVER = 0x00000002,
        RESOURCEDISPLAYTYPE_SHARE = 0x00000003,
        RESOURCEDISPLAYTYPE_FILE = 0x00000004,
        RESOURCEDISPLAYTYPE_GROUP = 0x00000005,
        RESOURCEDISPLAYTYPE_NETWORK = 0x00000006,
        RESOURCEDISPLAYTYPE_ROOT = 0x00000007,
        RESOURCEDISPLAYTYPE_SHAREADMIN = 0x00000008,
        RESOURCEDISPLAYTYPE_DIRECTORY = 0x00000009,
        RESOURCEDISPLAYTYPE_TREE = 0x0000000a,
        RESOURCEDISPLAYTYPE_NDSCONTAINER = 0x0000000b
    }

    internal enum DCFileType
    {
        /// <summary>
        /// DCFileType is internal, so unlike the other enums here it cannot be seen outside this
        /// assembly.
        /// </summary>
        Picture = 0,
        Video = 1,
        Music = 2,
        Document = 3
    }

    public enum FileSyncState
    {
        /// <summary>
        /// Idle is 0, so a default SyncRunTimedata starts in the Idle state.
        /// </summary>
        Idle = 0,
        Syncing = 1,
        Previewing = 2,
        Cancelling = 3,
    }

    public enum FileSyncResult
    {
        /// <summary>
        /// OK is the only success value; every other member names a configuration, existence,
        /// access or direction failure.
        /// </summary>
        OK = 0,
        ConfigurationError = 1,
        SourceNotExists = 2,
        DestNotExists = 3,
        SourceNotAccessable = 4,
        DestNotAccessable = 5,
        DirectionUnknown = 6,
    }

    public enum FileSyncOperation
    {
        /// <summary>
        /// The members mix user actions (the two button values), progress phases (Init through
        /// Start) and outcomes (Complete, Failed, Cancelled), followed by Message.
        /// </summary>
        SyncButtonPushed = 0,
        PreviewButtonPushed = 1,
        Init = 2,
        DetectingLocal = 3,
        DetectingRemote = 4,
        UpdateLocal = 5,
        UpdateRemote = 6,
        StartUpdateRemote = 7,
        StartUpdateLocal = 8,
        Start = 9,
        Complete = 10,
        Failed = 11,
        Cancelled = 12,
        Message = 13,
    }
}
