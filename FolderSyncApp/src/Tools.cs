/*
 * Static helpers for host and network details: the local computer name, a home folder, text forms
 * of IP and MAC addresses, and a search for a remote folder over UNC paths. DevicesEqual compares
 * devices through the address-text methods, so the way those map absent or unusable addresses to
 * "" decides what counts as equal.
 */
namespace Pritebex.FolderSyncApp
{
    using System;
    using System.IO;
    using System.Net;
    using System.Net.NetworkInformation;
    using System.Net.Sockets;
    using System.Runtime.InteropServices;
    using System.Text;

    internal class Tools
    {
        public Tools() { }

        /// <summary>
        /// Gives the Windows API a 256-byte buffer with 255 as the size; on success the API writes
        /// back the count of bytes copied, which bounds the ASCII decode. On failure the empty
        /// string is returned.
        /// </summary>
        public static unsafe string GetComputerName()
        {
            string str = "";
            long nSize = 0xffL;
            byte[] lpBuffer = new byte[0x100];
            fixed (byte* pBuffer = lpBuffer)
            {
                if (GetComputerName(pBuffer, &nSize))
                {
                    str = Encoding.ASCII.GetString(lpBuffer, 0, (int)nSize);
                }
            }
            return str;
        }

        [DllImport("kernel32.dll", ExactSpelling=false, SetLastError=true)]
        private static extern unsafe bool GetComputerName(byte* lpBuffer, long* nSize);
        public static string GetHomeDirectory()
        {
            string folderPath = "";
            string documentsPath = "";
            try
            {
                documentsPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                string homeDrive = Environment.GetEnvironmentVariable("HOMEDRIVE");
                folderPath = Environment.GetEnvironmentVariable("HOMEPATH");
                folderPath = homeDrive + folderPath;
            }
            catch
            {
            }
            if ((folderPath != null) && (folderPath != "") && documentsPath.StartsWith(folderPath))
            {
                return folderPath;
            }
            return documentsPath;
        }

        public static string GetStringIpAddress(IPAddress addr)
        {
            string str = "";
            if (addr != null)
            {
                str = addr.ToString();
                if (str.Contains(":"))
                {
                    str = "";
                }
                else if (str == "0.0.0.0")
                {
                    str = "";
                }
            }
            return str;
        }

        public static string GetStringMacAddress(PhysicalAddress addr)
        {
            return GetStringMacAddress(addr.GetAddressBytes());
        }

        /// <summary>
        /// Writes each byte as two hex digits, puts ':' between them and upper-cases the result,
        /// e.g. {0x00, 0x1a, 0xff} gives "00:1A:FF"; an empty array gives "".
        /// </summary>
        public static string GetStringMacAddress(byte[] mac)
        {
            string str = "";
            for (int i = 0; i < mac.Length; i++)
            {
                string hexPair = $"{mac[i]:x2}";
                if (str != "")
                {
                    str = str + ":";
                }
                str = str + hexPair;
            }
            return str.ToUpper();
        }

        public static bool IsRemoteDirExists(string devName, IPAddress ipAddress, PhysicalAddress mac, string remotePath, out string successQuerypath)
        {
            string str = "\\\\" + devName + @"\" + remotePath;
            if (Directory.Exists(str))
            {
                successQuerypath = str;
                return true;
            }
            str = str + @"\";
            if (Directory.Exists(str))
            {
                successQuerypath = str;
                return true;
            }
            if ((ipAddress != null) && (ipAddress.ToString() != "0.0.0.0"))
            {
                str = "\\\\" + ipAddress.ToString() + @"\" + remotePath;
                if (Directory.Exists(str))
                {
                    successQuerypath = str;
                    return true;
                }
                string hostName = null;
                // Dns.GetHostEntry throws when the address has no reverse DNS entry; no form is
                // left to try then, so the search ends with false.
                IPHostEntry hostEntry;
                try
                {
                    hostEntry = Dns.GetHostEntry(ipAddress);
                }
                catch (SocketException)
                {
                    successQuerypath = "";
                    return false;
                }
                if (hostEntry != null)
                {
                    hostName = hostEntry.HostName;
                }
                str = "\\\\" + hostName + @"\" + remotePath;
                if (Directory.Exists(str))
                {
                    successQuerypath = str;
                    return true;
                }
            }
            successQuerypath = "";
            return false;
        }
    }
}
