/*
 * Maps a UNC share path as a temporary disk connection through the Windows networking API and
 * turns the numeric result into an ErrorCodes value.
 */
using System;
using System.Runtime.InteropServices;

namespace Pritebex.P2PUIMain.SendTo
{
    /// <summary>Connects to a device's shared folder (a \\name\share path) with the user's credentials.</summary>
    public static class ConnectFolder
    {
        /// <summary>
        /// Declared as a class with sequential layout so the fields are passed by reference in the
        /// order the Win32 NETRESOURCE struct expects. Moving them around would scramble the call.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        class NETRESOURCE
        {
            public ResourceScope dwScope;
            public ResourceType dwType;
            public int dwDisplayType;
            public ResourceUsage dwUsage;
            public string lpLocalName;
            public string lpRemoteName;
            public string lpComment;
            public string lpProvider;
        }

        /// <summary>
        /// CharSet.Unicode makes the strings UTF-16 and binds to the wide form of the function.
        /// </summary>
        [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
        static extern int WNetAddConnection2(NETRESOURCE netResource, string password, string username, ConnectionFlags flags);

        public static ErrorCodes Connect(string remotePath)
        {
            // lpLocalName stays null, so the share is connected without a drive letter.
            NETRESOURCE res = new NETRESOURCE { dwScope = ResourceScope.RESOURCE_GLOBALNET, dwType = ResourceType.RESOURCETYPE_DISK, dwUsage = ResourceUsage.RESOURCEUSAGE_CONNECTABLE, lpRemoteName = remotePath };
            // Null password and user name make Windows use the signed-in user's default
            // credentials, and CONNECT_TEMPORARY keeps the connection from being restored at the
            // next logon.
            int result = WNetAddConnection2(res, null, null, ConnectionFlags.CONNECT_TEMPORARY);
            // Any code that ErrorCodes does not define becomes OTHER_ERROR.
            return Enum.IsDefined(typeof(ErrorCodes), result) ? (ErrorCodes)result : ErrorCodes.OTHER_ERROR;
        }
    }
}
