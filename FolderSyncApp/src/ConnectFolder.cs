using System.Runtime.InteropServices;

namespace Pritebex.FolderSyncApp
{
    /// <summary>
    /// Connects a network folder such as \\PC2\Docs through the Windows network-connection call,
    /// letting the system ask for a user name and password when the share needs them.
    /// </summary>
    internal static class ConnectFolder
    {
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private class NETRESOURCE
        {
            public ResourceScope dwScope = ResourceScope.RESOURCE_GLOBALNET;
            public ResourceType dwType = ResourceType.RESOURCETYPE_DISK;
            public ResourceDisplayType dwDisplayType = ResourceDisplayType.RESOURCEDISPLAYTYPE_SHARE;
            public ResourceUsage dwUsage = ResourceUsage.RESOURCEUSAGE_CONNECTABLE;
            public string lpLocalName;
            public string lpRemoteName;
            public string lpComment;
            public string lpProvider;
        }

        [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
        private static extern int WNetAddConnection2(NETRESOURCE netResource, string password, string username, ConnectionFlags flags);

        public static ErrorCodes Connect(string uncPath)
        {
            NETRESOURCE res = new NETRESOURCE();
            res.lpRemoteName = uncPath.TrimEnd('\\');
            return (ErrorCodes)WNetAddConnection2(res, null, null, ConnectionFlags.CONNECT_INTERACTIVE | ConnectionFlags.CONNECT_PROMPT);
        }
    }
}
