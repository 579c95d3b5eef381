namespace Pritebex.P2PUIMain.DCSettings
{
    /// <summary>
    /// Holds the one settings object the advanced settings pages and rules share, created on first use.
    /// </summary>
    public class ConfigurationManager
    {
        static ConfigurationManager _instance;
        NetworkConfigurationManager _networkConfigurationManager;

        public static ConfigurationManager Instance
        {
            get { return _instance ?? (_instance = new ConfigurationManager()); }
        }

        public NetworkConfigurationManager NetworkConfigurationManager
        {
            get { return _networkConfigurationManager ?? (_networkConfigurationManager = new NetworkConfigurationManager()); }
        }
    }
}
