/*
 * Declares the callbacks run before and after a file transfer. It also declares enums whose names
 * and values follow the Windows networking (WNet) constants for enumerating and connecting to
 * shared resources. A few Win32 error numbers are included for reporting results.
 */
using System.Windows;
using System.Windows.Controls;

using Pritebex.Trace;

using Pritebex.P2PUIMain.Utils;
using Pritebex.P2PUIMain.ObjLib;
using Pritebex.P2PUIMain.DevProperties;

using Pritebex.P2PUIMain.UILib;


using Pritebex.DirectClient;
using Pritebex.DCWlan;
namespace Pritebex.P2PUIMain.SendTo
{
    public delegate void PreTransfer(string fileName);
    /// <summary>
    /// Carries the DCFTManager error code with the file name, so a handler can tell each file's
    /// success from its failure.
    /// </summary>
    public delegate void PostTransfer(string fileName, DCFTManager.DE_Error errorCode);

    /// <summary>
    /// These values are consecutive numbers, not bits, so they cannot be combined.
    /// </summary>
    public enum ResourceScope
    {
        RESOURCE_CONNECTED = 0x00000001,
        RESOURCE_GLOBALNET = 0x00000002,
        RESOURCE_REMEMBERED = 0x00000003,
        RESOURCE_RECENT = 0x00000004,
        RESOURCE_CONTEXT = 0x00000005
    }

    public enum ResourceType
    {
        RESOURCETYPE_ANY = 0x00000000,
        RESOURCETYPE_DISK = 0x00000001,
        RESOURCETYPE_PRINT = 0x00000002,
        RESOURCETYPE_RESERVED = 0x00000008
    }
    public enum ResourceUsage
    {
        RESOURCEUSAGE_CONNECTABLE = 0x00000001,
        RESOURCEUSAGE_CONTAINER = 0x00000002,
        RESOURCEUSAGE_NOLOCALDEVICE = 0x00000004,
        RESOURCEUSAGE_SIBLING = 0x00000008,
        RESOURCEUSAGE_ATTACHED = 0x00000010,
        /// <summary>
        /// ORs 0x1, 0x2 and 0x10 into 0x13; NOLOCALDEVICE and SIBLING are not part of it.
        /// </summary>
        RESOURCEUSAGE_ALL = (RESOURCEUSAGE_CONNECTABLE | RESOURCEUSAGE_CONTAINER | RESOURCEUSAGE_ATTACHED),
    }
    public enum ConnectionFlags
    {
        /// <summary>
        /// Each member is a separate bit, so several can be ORed into one value.
        /// </summary>
        CONNECT_UPDATE_PROFILE = 0x00000001,
        CONNECT_UPDATE_RECENT = 0x00000002,
        CONNECT_TEMPORARY = 0x00000004,
        CONNECT_INTERACTIVE = 0x00000008,
        CONNECT_PROMPT = 0x00000010,
        CONNECT_CMD_SAVECRED = 0x00001000,
    }

    public enum ErrorCodes
    {
        NO_ERROR = 0,
        ERROR_INVALID_PASSWORD = 86,
        ERROR_BAD_USERNAME = 2202,
        ERROR_CANCELLED = 1223,
        ERROR_CONNECTION_EXISTS = 1219,
        /// <summary>
        /// -1 lies outside the Win32 numbers above and covers any result they do not name.
        /// </summary>
        OTHER_ERROR = -1
    }
}//Pritebex.P2PUIMain.SendTo
