/*
 * Static helpers for the connection UI: reading the local computer name through Win32, putting
 * hyphens into a bare MAC address, testing whether one type can stand for another, and reading
 * typed values from the application's appSettings. Every typed settings reader funnels into the
 * GetAppSettings overloads. In those overloads a missing or empty key, an exception from the
 * configuration read, or an unparsable value gives back the caller's default, and the last two are
 * traced at debug level. The named properties and getters only fix a key and its default.
 */
namespace Pritebex.P2PUIMain.Utils
{
    using Pritebex.Trace;
    using Microsoft.Win32;
    using System;
    using System.Diagnostics;
    using System.Net.NetworkInformation;
    using System.Runtime.InteropServices;
    using System.Security.Cryptography;
    using System.Text;
    using System.Windows;
    using System.Configuration;

    /// <summary>
    /// Holds only static members and keeps no state, so each settings read is a fresh lookup
    /// through ConfigurationManager.AppSettings.
    /// </summary>
    class Tools
    {
        /// <summary>
        /// The pointer parameters let the wrapper below pass a pinned buffer and the address of its
        /// size variable. The wrapper checks only the returned bool.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        static unsafe extern bool GetComputerName(byte* lpBuffer, long* nSize);

        /// <summary>
        /// get computer name
        /// </summary>
        public static unsafe string GetComputerName()
        {
            string hostName = "";
            // Passed to the call as the buffer capacity. On success the call overwrites it with
            // the length written, and that length limits how many bytes are decoded.
            long lpnSize = 255;
            byte[] lpBuffer = new byte[256];//max size 256   

            long* pointer = &lpnSize;
            // fixed pins the array so the garbage collector cannot move it while the native call
            // writes into it.
            fixed (byte* pBuffer = lpBuffer)
            {
                // On failure hostName stays empty, and the caller gets an empty string.
                if (GetComputerName(pBuffer, pointer))
                {
                    Encoding ascii = System.Text.Encoding.ASCII;
                    hostName = ascii.GetString(lpBuffer, 0, (int)lpnSize);
                }
            }
            return hostName;
        }

        /// <summary>
        /// Turns a bare 12-character MAC into hyphenated form. Any other length is returned
        /// unchanged, and a null argument throws at the Length check.
        /// </summary>
        public static string FormatMacAddress(string strMac)
        {
            if (strMac.Length == 12)
            {
                // Inserting from the right end keeps each earlier index valid. For 001122334455,
                // the insert at 10 gives 0011223344-55, the insert at 8 gives 00112233-44-55, and
                // so on down to 00-11-22-33-44-55.
                strMac = strMac.Insert(10, "-");
                strMac = strMac.Insert(8, "-");
                strMac = strMac.Insert(6, "-");
                strMac = strMac.Insert(4, "-");
                strMac = strMac.Insert(2, "-");
            }
            return strMac;
        }

        /// <summary>
        /// Returns true when a implements an interface with b's simple name, equals b, or derives
        /// from b. A null on either side gives false.
        /// </summary>
        public static bool IsTypeCostable(Type a, Type b)
        {
            if (a == null || b == null)
            {
                return false;
            }

            if (a.GetInterface(b.Name) != null)  // check if "b" is a custom interface
            {
                return true;
            }

            // IsSubclassOf sees base classes only, never interfaces, so interfaces are covered
            // solely by the GetInterface test above.
            if (a == b || a.IsSubclassOf(b))          // check if "a" is "b" or a subclass of "b" that user defined
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// TrayIcon Menu And DcmFrmMain Window Control
        /// </summary>
        public static bool DCMTrayIconMenuEnableDisconnect
        {
            get
            {
                bool enable = true;
                // All four tray properties default to true, so a feature stays enabled unless the
                // configuration holds a value that parses as false.
                GetAppSettings("DCMTrayIconMenuEnableDisconnect", true, out enable);
                return enable;
            }
        }
        public static bool DCMTrayIconMenuEnableAdvancedSettings
        {
            get
            {
                bool enable = true;
                GetAppSettings("DCMTrayIconMenuEnableAdvancedSettings", true, out enable);
                return enable;
            }
        }
        public static bool DCMTrayIconMenuEnablePreferences
        {
            get
            {
                bool enable = true;
                GetAppSettings("DCMTrayIconMenuEnablePreferences", true, out enable);
                return enable;
            }
        }
        public static bool DCMTrayIconEnableMainWin
        {
            get
            {
                bool enable = true;
                GetAppSettings("DCMTrayIconEnableMainWin", true, out enable);
                return enable;
            }
        }
        public static int GetConfiguredOperationFreq()
        {
            int op_channel = -1;
            // Returns -1 when OperationChannel is absent, empty or not an integer.
            GetAppSettings("OperationChannel", -1, out op_channel);
            return op_channel;

        }

        /// <summary>
        /// Same rule as above, for the ListenChannel key.
        /// </summary>
        public static int GetConfiguredListenChannel()
        {
            int listen_channel = -1;
            GetAppSettings("ListenChannel", -1, out listen_channel);
            return listen_channel;
        }

        public static bool GetForceHT40Flag()
        { 
            bool forceHT40 = false;
            // Only a value that bool.TryParse reads as true, such as True in any letter case,
            // turns the flag on.
            GetAppSettings("ForceHT40", false, out forceHT40);
            return forceHT40;
        }

        /// <summary>
        /// get app key value settings
        /// <param name="name">key</param>
        /// <param name="def">default value if key not exist or null</param>
        /// </summary>
        public static bool GetAppSettings(string name, bool def)
        {
            bool value = def;
            GetAppSettings(name, def, out value);
            return value;
        }

        /// <summary>
        /// Unlike the bool and int readers, this one does no parsing. The lookup returns null for a
        /// missing key.
        /// </summary>
        public static string GetAppSettings(string name, string def)
        {
            string value = def;
            try
            {
                value = System.Configuration.ConfigurationManager.AppSettings.Get(name);
            }
            catch (Exception e)
            {
                AthTrace.Debug("exception when GetAppSettings on " + name + " exception:" + e.Message);
            }
            // Covers a missing key, an empty value and the exception path, where value still holds
            // def from its first assignment.
            if (value == null || value == "")
            {
                value = def;
            }
            return value;
        }

        public static void GetAppSettings(string name, bool def, out bool value)
        {
            // value starts at def, so every path that does not parse, whether a missing key, an
            // empty value or a read exception, returns the default.
            value = def;
            string str = "";
            try
            {
                str = System.Configuration.ConfigurationManager.AppSettings.Get(name);
            }
            catch (Exception e)
            {
                AthTrace.Debug("exception when GetAppSettings on " + name + " exception:" + e.Message);
            }
            if (str != null && str != "")
            {
                // TryParse leaves false behind when it fails, so def is put back explicitly. A
                // value such as yes or 1 ends up here.
                if (!bool.TryParse(str, out value))
                {
                    value = def;
                    AthTrace.Debug("type error when GetAppSettings on " + name);
                }
            }
            else
            {
                // key not exist or null
            }
        }

        public static int GetAppSettings(string name, int def)
        {
            int value = def;
            GetAppSettings(name, def, out value);
            return value;
        }

        public static void GetAppSettings(string name, int def, out int value)
        {
            value = def;
            string str = "";
            try
            {
                str = System.Configuration.ConfigurationManager.AppSettings.Get(name);
            }
            catch (Exception e)
            {
                AthTrace.Debug("exception when GetAppSettings on " + name + " exception:" + e.Message);
            }
            if (str != null && str != "")
            {
                // TryParse leaves 0 behind when it fails, so def is restored. Text such as 1.5, or
                // a number beyond int range such as 3000000000, lands here.
                if (!int.TryParse(str, out value))
                {
                    value = def;
                    AthTrace.Debug("type error when GetAppSettings on " + name);
                }
            }
            else
            {
                // key not exist or null
            }
        }
    }
}
