/*
 * Loads the site's settings once, on first use of the class. The server name, shared folder and
 * upload options come from the host configuration file that RegSettings locates, and the refresh
 * timeout comes from the registry. The static constructor fills private fields, and the public
 * properties only return them. Each loader opens the configuration file on its own and swallows
 * any exception, so a setting that cannot be read keeps its default of null, false or zero.
 */
using System;
using System.Web;
using System.IO;


namespace FileSharingWebSite
{
    public static class ConfigurationSettings
    {
        private static string _serverName;
        private static bool _uploadEnabled;
        private static int _maxUploadSize;
        private static string _uploadPath;
        private static string _virtualPath;
        private static string _sharedFolderPath;
        private static string _timeoutPeriod;


        /// <summary>
        /// Runs once per application domain, before any property is read; later changes to the
        /// configuration file or registry are not seen until the application restarts.
        /// </summary>
        static ConfigurationSettings()
        {
            SetServerNameFromXml();
            SetSharedFolderConfigFromXml();
            SetUploadConfigurations();
            SetTimeOutPeriod();
        }
        #region Main methods

        
        public static string ServerName
        {
            get { return _serverName; }

            // The setter discards the assigned value, so these properties stay as loaded.
            set { }
        }

        public static bool UploadEnabled
        {
            get { return _uploadEnabled; }

            set { }
        }

        public static int MaxUploadSize
        {
            get { return _maxUploadSize; }

            set { }
        }

        public static string UploadPath
        {
            get { return _uploadPath; }

            set { }
        }

        public static string VirtualPath
        {
            get { return _virtualPath; }

            set { }
        }
        public static string SharedFolderPath
        {
            get { return _sharedFolderPath; }

            set { }
        }

        public static string TimeOutPeriod
        {
            get { return _timeoutPeriod; }

            set { }
        }

       #endregion

        #region File Read Methods
        private static void SetServerNameFromXml()
        {

            WebConfigReadWrite readwrite = new WebConfigReadWrite();
            try
            {
                 string XmlFilePath = RegSettings.GetWebConfigFilePath();
                 readwrite.OpenConfigFile(XmlFilePath);
                _serverName = readwrite.read("ssidName");
            }
            catch( Exception e ){}
        }
        private static void SetSharedFolderConfigFromXml()
        {
            WebConfigReadWrite readwrite = new WebConfigReadWrite();
            try
            {
                string XmlFilePath = RegSettings.GetWebConfigFilePath();
                readwrite.OpenConfigFile(XmlFilePath);
                _virtualPath = readwrite.read("sharedfolderVirtualName");
                _sharedFolderPath = readwrite.read("sharedfolderPath");
            }
            catch (Exception ex) { }
        }
        private static void SetUploadConfigurations()
        {
            WebConfigReadWrite readwrite = new WebConfigReadWrite();
            try
            {
                string XmlFilePath = RegSettings.GetWebConfigFilePath();
                readwrite.OpenConfigFile(XmlFilePath);
                // Only the exact, case-sensitive text yes turns uploads on; any other value leaves
                // them off.
                if (readwrite.read("uploadfilesEnabled").Equals("yes"))
                {
                    _uploadEnabled = true;
                }
                else
                {
                    _uploadEnabled = false;
                }
                _uploadPath = readwrite.read("uploadFolderPath");
                // If this parse throws, the upload flag and path set above are kept while the
                // maximum stays 0.
                _maxUploadSize = int.Parse(readwrite.read("maximumUploadLimit"));
               
            }
            catch (Exception ex) { }
        }

        private static void SetTimeOutPeriod()
        {
            _timeoutPeriod = RegSettings.GetRefreshTimeOut();
            // RegSettings returns null when the value is missing or unreadable, so the timeout
            // then defaults to the string 10.
            if (_timeoutPeriod == null)
            {
                _timeoutPeriod = "10";
            }

        }
        #endregion
    }
}
