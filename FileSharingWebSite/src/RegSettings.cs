/*
 * Builds the paths the site uses from the registry and the local application data folder, and
 * reads site options under the local machine hive. Public getters pass fixed key and value names
 * to GetRegistry, which opens or creates the key and returns the stored value or a given default.
 * The SetRegistry overloads write values the same way, and getters that catch exceptions turn
 * failures into 0 or null.
 */
using Microsoft.Win32;
using System;
using System.IO;

namespace FileSharingWebSite
{
    class RegSettings
    {

        /// <summary>
        /// Creates the data folder under the install path if absent before returning the file path
        /// inside it; a null install path concatenates as empty, leaving a path starting at /data.
        /// </summary>
        public static string GetDhcpInitFilePath()
        {
            string instPath = GetInstallPath();
            instPath += "/data";
            Directory.CreateDirectory(instPath);
            instPath += "/AthDhcpDnsServer.ini";
            return instPath;
        }
        public static string GetWebConfigFilePath()
        {
            string xmlFilePath, localAppFolder;
            localAppFolder = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            xmlFilePath = localAppFolder+@"\Pritebex\DirectConnect";
            xmlFilePath += @"\data\HostConfiguration.config";

            return xmlFilePath;
        }
        /// <summary>
        /// Returns null when the folder is absent, so callers must check before using it.
        /// </summary>
        public static string GetFileSharingWebSitePath() 
        {
            string rootPath = GetInstallPath();
            rootPath += @"\data\FileSharingWebSite";
            if (Directory.Exists(rootPath) == false)
            {
                rootPath = null; 
            }
            return rootPath;

        }

        #region Get Registry methods (subkeys of "DCWebsite")

        public static int GetForceFullViewKey()
        {
            try
            {
                // The default passed is false, so a missing value, or one that is not a 32-bit
                // integer, fails the cast and is caught, returning 0.
                return (Int32)GetRegistry(Registry.LocalMachine,
                    _MainKeyRoot, _DCWebsite, _ForceFullViewKey, false, false);
            }
            catch (Exception e)
            {
                return 0;
            }
        }
        public static string GetRefreshTimeOut()
        {
            try
            {
                // A missing value yields null directly; a value stored as a non-string type fails
                // the cast and also returns null.
                return (String)GetRegistry(Registry.LocalMachine,
                    _MainKeyRoot, _DCWebsite, _RefreshTimeOut, false, false);
            }
            catch (Exception e)
            {
                return null;
            }
        }
        #endregion
        #region Get Registry methods for top keys (not under "DCWebsite")

        public static string GetInstallPath()
        {      
                // The key path is the main root alone, since the subkey is empty; with create
                // false, a missing value returns null rather than the empty default.
                return (String)GetRegistry(Registry.LocalMachine,
                    _MainKeyRoot, "", _installPath, "", false);
        }
        #endregion

        #region Internal get and set methods

        private static object GetRegistry(RegistryKey mainroot, string key, string valueName,
            object defvalue, bool create)
        {
            return GetRegistry(mainroot, _KeyRoot, key, valueName, defvalue, create);
        }

        private static object GetRegistry(RegistryKey mainroot, string keyRoot, string key, string valueName, 
            object defvalue, bool create)
        {
            RegistryKey root = mainroot;
            RegistryKey reg;
            object ret = defvalue;

            try
            {
                if (root == null)
                    return defvalue;
                // A missing key is created even when create is false; create only decides whether
                // a missing value is written with the default. Any exception, such as lacking
                // write rights on the machine hive, returns the default.
                reg = root.OpenSubKey(keyRoot + key, create);
                if (reg == null)
                    reg = root.CreateSubKey(keyRoot + key);
                if (reg == null)
                    return defvalue;
                ret = reg.GetValue(valueName);
                if (ret == null)
                {
                    if (create)
                    {
                        reg.SetValue(valueName, defvalue);
                        reg.Close();
                        return defvalue;
                    }
                }
                reg.Close();
            }
            catch
            {
                ret = defvalue;
            }
            return ret;

        }

        private static bool SetSysRegistry(RegistryKey mainroot, string key, 
            string valueName, object value)
        {
            return SetRegistry(mainroot, "", key, valueName, value);
        }

        private static bool SetRegistry(RegistryKey mainroot, string key, string valueName, object value)
        {
            return SetRegistry(mainroot, _KeyRoot, key, valueName, value);
        }

        private static bool SetRegistry(RegistryKey mainroot, string root, 
            string key, string valueName, object value)
        {
            RegistryKey reg;
            RegistryKey r = mainroot;
            try
            {
                if (r == null)
                    return false;
                reg = r.OpenSubKey(root + key, true);
                if (reg == null)
                    reg = r.CreateSubKey(root + key);
                if (reg == null)
                    return false;
                reg.SetValue(valueName, value);
                reg.Close();
                // True only after the value is written; a null root, failed creation or any
                // exception gives false.
                return true;
            }
            catch
            {
            }
            return false;
        }
        #endregion
        #region Member fields

        /// <summary>
        /// Root paths end in a backslash so that appending a subkey name forms a valid key path.
        /// </summary>
        static string _MainKeyRoot = @"Software\Pritebex Direct Connect\";
        static string _installPath = "InstallationPath";

        static string _KeyRoot = @"Software\Pritebex\DCServices\";
        static string _DCWebsite = "DCWebsite";
        //registry subkeys under _DCWebsite
        static string _ForceFullViewKey = "ForceFullView";
        static string _RefreshTimeOut = "RefreshTimeOut";
       #endregion

    }
}
