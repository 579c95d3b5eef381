/*
 * Finds the product's install folder in the local machine registry and falls back to the current
 * directory; FWConfig prefixes the result to the executables its firewall rules name.
 */
using System;

using Microsoft.Win32;

namespace DCAdmin
{
    public class DCRegHelper
    {
        private static string _MainKeyRoot = @"Software\Talvavan Pritebex Direct Connect\";    //registry location indicating MiniPort was already installed.
        private static string _MainKeyRoot64 = @"Software\Wow6432Node\Talvavan Pritebex Direct Connect\";    //registry location indicating MiniPort was already installed.
        private static string _installPath = "InstallationPath";

		/// <summary>
		/// On a 64-bit OS the Wow6432Node key is read. A missing, null or empty value yields the
		/// process's current working directory instead.
		/// </summary>
		public static string GetInstallPath()
        {
            string str = (string)GetRegistry(Registry.LocalMachine, (OSInfo.OSPlatform == OSInfo.Platform.X64) ? _MainKeyRoot64 : _MainKeyRoot, "", _installPath, "", false);
            if (str == null || str == "")
                str = Environment.CurrentDirectory; // input error, then file should be in CD path
            return str;
        }

        #region System Registry
        /// <summary>
        /// Opens keyRoot+key for writing and creates it when absent, so the call needs write access
        /// to the hive; any failure returns defvalue. When the value is missing, defvalue is
        /// written and returned only if create is true; otherwise null comes back, which
        /// GetInstallPath treats like an empty string.
        /// </summary>
        private static object GetRegistry(RegistryKey mainroot, string keyRoot, string key, string valueName, object defvalue, bool create)
        {
            RegistryKey rootRoot = mainroot;
            RegistryKey rkey;
            object returnvalue = defvalue;
            try
            {
                if (rootRoot == null)
                    return defvalue;

                rkey = rootRoot.OpenSubKey(keyRoot + key, true);
                if (rkey == null)
                    rkey = rootRoot.CreateSubKey(keyRoot + key);
                if (rkey == null)
                    return defvalue;

                returnvalue = rkey.GetValue(valueName);
                if (returnvalue == null)
                {	//don't exist
                    if (create)
                    {	//create new name
                        rkey.SetValue(valueName, defvalue);
                        rkey.Close();
                        return defvalue;
                    }
                }
                rkey.Close();
            }
            catch
            {
                returnvalue = defvalue;
            }
            return returnvalue;
        }
        #endregion

    }
}
