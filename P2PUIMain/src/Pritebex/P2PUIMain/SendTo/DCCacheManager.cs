using System;
using System.IO;

namespace Pritebex.P2PUIMain.SendTo
{
    /// <summary>
    /// The arguments of the latest launch, kept in a file of the user's temp folder so a second
    /// launch can hand them to the copy that already runs.
    /// </summary>
    public static class DCCacheManager
    {
        static readonly string _file = Path.Combine(Path.GetTempPath(), "DCP2PUIMain.cache");

        public static object Cache
        {
            get { return File.Exists(_file) ? File.ReadAllText(_file) : null; }
            set { File.WriteAllText(_file, value == null ? "" : value.ToString()); }
        }
    }
}
