/*
 * Wraps a System.Configuration object for one config file and edits its appSettings section.
 * OpenConfigFile must be called first. If the file exists, it is opened as a mapped exe
 * configuration; if not, its folder is mapped as a web application root and a configuration is
 * opened from that mapping. read, Add, Modify and Remove change only that in-memory object.
 * Nothing reaches disk until Save, which writes back to the file or creates it at the original
 * path.
 */
using System.Web.Configuration;
using System.Configuration;
using System.IO;

namespace FileSharingWebSite
{
internal class WebConfigReadWrite
{
    System.Configuration.Configuration _ConfigFile;
    string _webConfigFileName;
    string _webConfigPath;

    public void OpenConfigFile(string physicalPath)
    {
        FileInfo f = new FileInfo(physicalPath);
        // Stored with a leading backslash so Save can rebuild the full path as directory plus
        // name, e.g. a folder path followed by \web.config.
        _webConfigFileName = @"\" + f.Name;
        _webConfigPath = f.DirectoryName;

        WebConfigurationFileMap fm = new WebConfigurationFileMap();

        if (!File.Exists(physicalPath))
        {
            // With no file on disk, the folder is mapped as the physical root of virtual path
            // /DCHostService, and the web configuration for that path is opened from the mapping.
            string p = "/DCHostService";
            fm.VirtualDirectories.Add(p, new VirtualDirectoryMapping(_webConfigPath, true));
            _ConfigFile = WebConfigurationManager.OpenMappedWebConfiguration(fm, p);

        }
        else
        {
            // Mapped as a plain config file, since Mono's mapped web configuration does not read
            // the file by the given name.
            ExeConfigurationFileMap efm = new ExeConfigurationFileMap();
            efm.ExeConfigFilename = physicalPath;
            _ConfigFile = ConfigurationManager.OpenMappedExeConfiguration(efm, ConfigurationUserLevel.None);
        }
    }

    /// <summary>
    /// Scans every key with string.Compare, which is case-sensitive, and returns the matching
    /// value; returns null when the section or the key is missing.
    /// </summary>
    public string read(string key)
    {
        AppSettingsSection aSection = (AppSettingsSection)_ConfigFile.GetSection("appSettings");

        if (aSection != null)
        {
            foreach (string settingKey in aSection.Settings.AllKeys)
            {
                if (string.Compare(settingKey, key) == 0)
                {
                    return aSection.Settings[key].Value;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Inserts the key when read finds nothing and otherwise overwrites its value; with no
    /// appSettings section it does nothing.
    /// </summary>
    public void Add(string key, string value)
    {
        AppSettingsSection aSection = (AppSettingsSection)_ConfigFile.GetSection("appSettings");

        if (aSection != null)
        {
            // Adding new key/value
            if (read(key) == null)
                aSection.Settings.Add(key, value);
            else
            // modifing an existing key
                aSection.Settings[key].Value = value;
        }
    }

    /// <summary>
    /// Precondition: the key must already exist; for an absent key the indexer returns null and the
    /// .Value access throws.
    /// </summary>
    public void Modify(string key, string value)
    {
        AppSettingsSection aSection = (AppSettingsSection)_ConfigFile.GetSection("appSettings");

        if (aSection != null)
        {
            aSection.Settings[key].Value = value;
        }
    }
    public void Remove(string key)
    {
        AppSettingsSection aSection = (AppSettingsSection)_ConfigFile.GetSection("appSettings");
        if (aSection != null)
        {
            aSection.Settings.Remove(key);
        }
    }

    /// <summary>
    /// Does nothing before OpenConfigFile. The file's existence is checked at save time: if no file
    /// is at the stored path, SaveAs creates it there; otherwise the configuration is saved back in
    /// place.
    /// </summary>
    public void Save()
    {
        if (_ConfigFile != null)
        {
            if (File.Exists(_webConfigPath + _webConfigFileName) == false)
            {
                _ConfigFile.SaveAs(_webConfigPath + _webConfigFileName);
            }
            else
            {
                _ConfigFile.Save();
            }
        }
    }

}
}
