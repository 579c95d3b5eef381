/*
 * Wraps one discovered device for the UI. It pairs what the device layer reports (the API
 * properties) with values kept for the user (the UI properties), the device's folder-sync settings
 * and a sync engine created when first needed. Two text files under
 * LocalApplicationData\Pritebex\DirectConnect\DeviceHist hold one semicolon-separated line per
 * device, keyed by MAC: dcDeviceHistory.txt for the device list and dcDeviceSyncSettings.txt for
 * per-device settings. BuildDevString writes the 14-field line that every loader parses back.
 * ResetAuotFileSync arms auto-sync, and CheckAutoFileSync fires it once when the device becomes
 * browsable.
 */
namespace Pritebex.FolderSyncApp
{
    using Pritebex.DCWlan;
    using System;
    using System.Collections;
    using System.IO;
    using System.Net;
    using System.Net.NetworkInformation;
    using System.Runtime.CompilerServices;

    public class UIDCDevice
    {
        /// <summary>
        /// Starts true, so no auto-sync runs until ResetAuotFileSync clears it; CheckAutoFileSync
        /// sets it back to true when it acts.
        /// </summary>
        private bool _autoFileSyncChecked = true;
        private DCDeviceType _cacheDeviceType;
        /// <summary>
        /// Name loaded from history or set by the UI; DeviceName falls back to it while the
        /// device-reported _name is empty.
        /// </summary>
        private string _cacheName = "";
        private bool _changed;
        /// <summary>
        /// Created once and never replaced, so callers change settings by editing the instance that
        /// FileSyncCfg returns.
        /// </summary>
        private DCDeviceFileSyncCfg _fileSyncCfg = new DCDeviceFileSyncCfg();
        private DCDeviceType _type;
        private string _userDescription = "";
        private int _imageIndex;
        private IPAddress _ipAddress;
        private PhysicalAddress _mac;
        private string _name = "";
        private bool _online;
        private DateTime _startTime;
        private bool _updated;
        private DateTime _lastSee;
        /// <summary>
        /// Created by CheckAutoFileSync on first need and reused afterwards.
        /// </summary>
        public DCFileSyncEngine _syncEngine;
        public FrmFileSync _thisFileSync;

        public UIDCDevice() { }

        public UIDCDevice(DCDevice dev)
        {
            this._startTime = new DateTime(0L);
            this._lastSee = new DateTime(0L);
        }

        /// <summary>
        /// Runs auto-sync at most once per reset, and only after the device becomes browsable. It
        /// syncs only when the engine is idle.
        /// </summary>
        public void CheckAutoFileSync(DCDevice dev)
        {
            if (dev.browsable && !this._autoFileSyncChecked)
            {
                // Set before the sync is tried, so the chance is used up even when the engine is
                // busy: a busy engine means no auto-sync until the next ResetAuotFileSync.
                this._autoFileSyncChecked = true;
                if (this._syncEngine == null)
                {
                    this._syncEngine = new DCFileSyncEngine(this);
                }
                if (this._syncEngine.Status.State == FileSyncState.Idle)
                {
                    this._syncEngine.DoSync(true);
                }
            }
        }

        /// <summary>
        /// Cuts DeviceName at its first dot, e.g. "pc1.local" gives "pc1". A name with no dot, or
        /// one whose only dot is at index 0, is returned whole; a null or empty name gives "".
        /// </summary>
        public string DeviceShortName
        {
            get
            {
                string deviceName = this.DeviceName;
                if ((deviceName != null) && !string.Empty.Equals(deviceName))
                {
                    int index = deviceName.IndexOf('.');
                    if (index > 0)
                    {
                        return deviceName.Remove(index);
                    }
                    return deviceName;
                }
                return "";
            }
        }

        /// <summary>
        /// Reads the device-reported _name unless it is empty, and the cached name otherwise. The
        /// setter writes only the cache, so an assignment here changes nothing that is read while
        /// _name is non-empty. E.g. _name "" with cache "pc1" reads as "pc1".
        /// </summary>
        public string DeviceName
        {
            get
            {
                if (this._name == "")
                {
                    return this._cacheName;
                }
                return this._name;
            }
            set
            {
                this._cacheName = value;
            }
        }

        public DCDeviceFileSyncCfg FileSyncCfg
        {
            get
            {
                return this._fileSyncCfg;
            }
        }

        /// <summary>
        /// RTChanged, RTOnline and RTUpdated are plain flags; nothing in this class sets or reads
        /// them.
        /// </summary>
        public bool RTChanged
        {
            get
            {
                return this._changed;
            }
            set
            {
                this._changed = value;
            }
        }

        public bool RTOnline
        {
            get
            {
                return this._online;
            }
            set
            {
                this._online = value;
            }
        }

        public bool RTUpdated
        {
            get
            {
                return this._updated;
            }
            set
            {
                this._updated = value;
            }
        }

        /// <summary>
        /// APIIpAddress, APIMac, APIName and APIType hold what the device layer reports; APIMac is
        /// the key that every history and settings line is matched on.
        /// </summary>
        public IPAddress APIIpAddress
        {
            get
            {
                return this._ipAddress;
            }
            set
            {
                this._ipAddress = value;
            }
        }

        public PhysicalAddress APIMac
        {
            get
            {
                return this._mac;
            }
            set
            {
                this._mac = value;
            }
        }

        public string APIName
        {
            get
            {
                return this._name;
            }
            set
            {
                this._name = value;
            }
        }

        public DCDeviceType APIType
        {
            get
            {
                return this._type;
            }
            set
            {
                this._type = value;
            }
        }

        public string UIDescription
        {
            get
            {
                return this._userDescription;
            }
            set
            {
                this._userDescription = value;
            }
        }

        public int UIImageIndex
        {
            get
            {
                return this._imageIndex;
            }
            set
            {
                this._imageIndex = value;
            }
        }

        public DateTime UILastSee
        {
            get
            {
                return this._lastSee;
            }
            set
            {
                this._lastSee = value;
            }
        }

        /// <summary>
        /// Uses the same cached field that the DeviceName setter writes, but reads it without the
        /// fallback to _name.
        /// </summary>
        public string UIName
        {
            get
            {
                return this._cacheName;
            }
            set
            {
                this._cacheName = value;
            }
        }

        public DCDeviceType UIDeviceType
        {
            get
            {
                return this._cacheDeviceType;
            }
            set
            {
                this._cacheDeviceType = value;
            }
        }

        public DateTime UIStartTime
        {
            get
            {
                return this._startTime;
            }
            set
            {
                this._startTime = value;
            }
        }

        /// <summary>
        /// Arms auto-sync only when sync-on-connect is on and both folders are non-empty. Otherwise
        /// it disarms, and CheckAutoFileSync then does nothing.
        /// </summary>
        public void ResetAuotFileSync()
        {
            if (this.FileSyncCfg._autoSyncOnConnect && ((this.FileSyncCfg._localFolderToSyncWith != "") && (this.FileSyncCfg._remoteFolderForSync != "")))
            {
                this._autoFileSyncChecked = false;
            }
            else
            {
                this._autoFileSyncChecked = true;
            }
        }

        public static bool DevicesEqual(DCDevice dev1, DCDevice dev2)
        {
            if ((((dev1.name != dev2.name) || (Tools.GetStringMacAddress(dev1.macAddress) != Tools.GetStringMacAddress(dev2.macAddress))) || ((Tools.GetStringIpAddress(dev1.ipAddress) != Tools.GetStringIpAddress(dev2.ipAddress)) || (dev1.type != dev2.type))) || ((dev1.friendlyName != dev2.friendlyName) || (dev1.AID != dev2.AID)))
            {
                return false;
            }
            // A property list that is null on one side only means the devices are unequal.
            if (((dev1.properties == null) && (dev2.properties != null)) || ((dev1.properties != null) && (dev2.properties == null)))
            {
                return false;
            }
            if ((dev1.properties == null) && (dev2.properties == null))
            {
                return true;
            }
            if (dev1.properties.Count != dev2.properties.Count)
            {
                return false;
            }
            // Items are matched by position, so the same properties in a different order make the
            // devices unequal.
            for (int i = 0; i < dev1.properties.Count; i++)
            {
                if ((((((dev1.properties[i].category != dev2.properties[i].category) || (dev1.properties[i].deviceModel != dev2.properties[i].deviceModel)) || ((dev1.properties[i].deviceUri != dev2.properties[i].deviceUri) || (dev1.properties[i].friendlyName != dev2.properties[i].friendlyName))) || (dev1.properties[i].manufacturer != dev2.properties[i].manufacturer)) || (dev1.properties[i].name != dev2.properties[i].name)) || (dev1.properties[i].uuid != dev2.properties[i].uuid))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Fills this device's UI values and sync settings from the first line of
        /// dcDeviceSyncSettings.txt whose MAC equals APIMac. A missing file, or no matching line,
        /// leaves every value as it was.
        /// </summary>
        public void LoadDevSyncSettings()
        {
            string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            folderPath = folderPath + @"\Pritebex\DirectConnect\DeviceHist\";
            // The folder is created even when only reading; File.Exists then reports the file
            // missing and nothing is loaded.
            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }
            folderPath = folderPath + @"dcDeviceSyncSettings.txt";
            if (File.Exists(folderPath))
            {
                using (StreamReader reader = new StreamReader(folderPath))
                {
                    while (!reader.EndOfStream)
                    {
                        string line = reader.ReadLine();
                        char[] separator = new char[] { ';' };
                        string[] fields = line.Split(separator);
                        if ((fields != null) && (fields.Length >= 6))
                        {
                            try
                            {
                                // The MAC is stored in the form that PhysicalAddress.ToString
                                // writes in BuildDevString; text that fails to parse throws, and
                                // the catch skips that line.
                                PhysicalAddress address = PhysicalAddress.Parse(fields[0]);
                                if (!address.Equals(this.APIMac))
                                {
                                    continue;
                                }
                                int deviceType = int.Parse(fields[1]);
                                string deviceName = fields[2];
                                int imageIndex = int.Parse(fields[3]);
                                string description = fields[4];
                                long lastSeeTicks = long.Parse(fields[5]);
                                string reserved1 = fields[6];
                                string reserved2 = fields[7];
                                this.UIImageIndex = imageIndex;
                                this.UIDescription = description;
                                // The ticks are the raw DateTime.Ticks value BuildDevString wrote,
                                // so the time comes back exactly; a negative or too-large value
                                // throws and the line is skipped.
                                this.UILastSee = new DateTime(lastSeeTicks);
                                // The integer is cast without a range check, so an unknown number
                                // becomes an unnamed DCDeviceType value.
                                this.UIDeviceType = (DCDeviceType)deviceType;
                                // Goes through the DeviceName setter, so only the cached name
                                // changes.
                                this.DeviceName = deviceName;
                                // A line with fewer than 14 fields loads the UI values only and
                                // leaves the sync settings untouched.
                                if (fields.Length >= 14)
                                {
                                    string localFolder = fields[8];
                                    string remoteFolder = fields[9];
                                    string syncDirection = fields[10];
                                    string autoSync = fields[11];
                                    string excludeHiddenSystem = fields[12];
                                    string excludeSubFolder = fields[13];
                                    this.FileSyncCfg._localFolderToSyncWith = localFolder;
                                    this.FileSyncCfg._remoteFolderForSync = remoteFolder;
                                    // The direction is stored by enum name; any text other than
                                    // the UpdateLocal or UpdateRemote names, an empty field
                                    // included, selects Fully.
                                    if (syncDirection.Equals(DCFileSycDirection.UpdateLocal.ToString()))
                                    {
                                        this.FileSyncCfg._folderSyncAction = DCFileSycDirection.UpdateLocal;
                                    }
                                    else if (syncDirection.Equals(DCFileSycDirection.UpdateRemote.ToString()))
                                    {
                                        this.FileSyncCfg._folderSyncAction = DCFileSycDirection.UpdateRemote;
                                    }
                                    else
                                    {
                                        this.FileSyncCfg._folderSyncAction = DCFileSycDirection.Fully;
                                    }
                                    // Only the exact text "True", as bool.ToString writes it,
                                    // gives true; "true" or any other text gives false.
                                    this.FileSyncCfg._autoSyncOnConnect = autoSync.Equals(bool.TrueString);
                                    this.FileSyncCfg._excludeHiddenSystemFile = excludeHiddenSystem.Equals(bool.TrueString);
                                    this.FileSyncCfg._excludeSubFolder = excludeSubFolder.Equals(bool.TrueString);
                                }
                            }
                            catch
                            {
                                continue;
                            }
                            // Stops after the first matching line that loads; malformed lines are
                            // skipped and the search continues.
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns a new device built from the first line of dcDeviceHistory.txt that matches pMac
        /// and parses, or null when there is no file or no such line. The device gets APIMac, the
        /// UI values and, for 14-field lines, the sync settings.
        /// </summary>
        public static UIDCDevice LoadHistory(PhysicalAddress pMac)
        {
            string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            folderPath = folderPath + @"\Pritebex\DirectConnect\DeviceHist\";
            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }
            folderPath = folderPath + @"dcDeviceHistory.txt";
            if (File.Exists(folderPath))
            {
                using (StreamReader reader = new StreamReader(folderPath))
                {
                    while (!reader.EndOfStream)
                    {
                        string line = reader.ReadLine();
                        char[] separator = new char[] { ';' };
                        string[] fields = line.Split(separator);
                        if ((fields != null) && (fields.Length >= 6))
                        {
                            try
                            {
                                PhysicalAddress address = PhysicalAddress.Parse(fields[0]);
                                if (!address.Equals(pMac))
                                {
                                    continue;
                                }
                                int deviceType = int.Parse(fields[1]);
                                string deviceName = fields[2];
                                int imageIndex = int.Parse(fields[3]);
                                string description = fields[4];
                                long lastSeeTicks = long.Parse(fields[5]);
                                string reserved1 = fields[6];
                                string reserved2 = fields[7];
                                // Built with the parameterless constructor, so auto-sync stays
                                // disarmed and the start time keeps its default.
                                UIDCDevice device = new UIDCDevice();
                                device.APIMac = address;
                                device.UIImageIndex = imageIndex;
                                device.UIDescription = description;
                                device.UILastSee = new DateTime(lastSeeTicks);
                                device.UIDeviceType = (DCDeviceType)deviceType;
                                device.DeviceName = deviceName;
                                if (fields.Length >= 14)
                                {
                                    string localFolder = fields[8];
                                    string remoteFolder = fields[9];
                                    string syncDirection = fields[10];
                                    string autoSync = fields[11];
                                    string excludeHiddenSystem = fields[12];
                                    string excludeSubFolder = fields[13];
                                    device.FileSyncCfg._localFolderToSyncWith = localFolder;
                                    device.FileSyncCfg._remoteFolderForSync = remoteFolder;
                                    if (syncDirection.Equals(DCFileSycDirection.UpdateLocal.ToString()))
                                    {
                                        device.FileSyncCfg._folderSyncAction = DCFileSycDirection.UpdateLocal;
                                    }
                                    else if (syncDirection.Equals(DCFileSycDirection.UpdateRemote.ToString()))
                                    {
                                        device.FileSyncCfg._folderSyncAction = DCFileSycDirection.UpdateRemote;
                                    }
                                    else
                                    {
                                        device.FileSyncCfg._folderSyncAction = DCFileSycDirection.Fully;
                                    }
                                    device.FileSyncCfg._autoSyncOnConnect = autoSync.Equals(bool.TrueString);
                                    device.FileSyncCfg._excludeHiddenSystemFile = excludeHiddenSystem.Equals(bool.TrueString);
                                    device.FileSyncCfg._excludeSubFolder = excludeSubFolder.Equals(bool.TrueString);
                                }
                                return device;
                            }
                            catch
                            {
                                continue;
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Reads every line of dcDeviceHistory.txt that parses into a table keyed by the MAC's
        /// ToString text, each value a new UIDCDevice. Lines that fail are skipped; a missing file
        /// gives an empty table.
        /// </summary>
        public static Hashtable LoadHistory()
        {
            Hashtable hashtable = new Hashtable();
            string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            folderPath = folderPath + @"\Pritebex\DirectConnect\DeviceHist\";
            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }
            folderPath = folderPath + @"dcDeviceHistory.txt";
            if (File.Exists(folderPath))
            {
                using (StreamReader reader = new StreamReader(folderPath))
                {
                    while (!reader.EndOfStream)
                    {
                        string line = reader.ReadLine();
                        char[] separator = new char[] { ';' };
                        string[] fields = line.Split(separator);
                        if ((fields != null) && (fields.Length >= 6))
                        {
                            try
                            {
                                PhysicalAddress address = PhysicalAddress.Parse(fields[0]);
                                int deviceType = int.Parse(fields[1]);
                                string deviceName = fields[2];
                                int imageIndex = int.Parse(fields[3]);
                                string description = fields[4];
                                long lastSeeTicks = long.Parse(fields[5]);
                                string reserved1 = fields[6];
                                string reserved2 = fields[7];
                                UIDCDevice device = new UIDCDevice();
                                device.APIMac = address;
                                device.UIImageIndex = imageIndex;
                                device.UIDescription = description;
                                device.UILastSee = new DateTime(lastSeeTicks);
                                device.UIDeviceType = (DCDeviceType)deviceType;
                                device.DeviceName = deviceName;
                                // A second line with the same MAC makes Hashtable.Add throw and
                                // the catch drops it, so the first line for each MAC wins.
                                hashtable.Add(address.ToString(), device);
                                if (fields.Length >= 14)
                                {
                                    string localFolder = fields[8];
                                    string remoteFolder = fields[9];
                                    string syncDirection = fields[10];
                                    string autoSync = fields[11];
                                    string excludeHiddenSystem = fields[12];
                                    string excludeSubFolder = fields[13];
                                    device.FileSyncCfg._localFolderToSyncWith = localFolder;
                                    device.FileSyncCfg._remoteFolderForSync = remoteFolder;
                                    if (syncDirection.Equals(DCFileSycDirection.UpdateLocal.ToString()))
                                    {
                                        device.FileSyncCfg._folderSyncAction = DCFileSycDirection.UpdateLocal;
                                    }
                                    else if (syncDirection.Equals(DCFileSycDirection.UpdateRemote.ToString()))
                                    {
                                        device.FileSyncCfg._folderSyncAction = DCFileSycDirection.UpdateRemote;
                                    }
                                    else
                                    {
                                        device.FileSyncCfg._folderSyncAction = DCFileSycDirection.Fully;
                                    }
                                    device.FileSyncCfg._autoSyncOnConnect = autoSync.Equals(bool.TrueString);
                                    device.FileSyncCfg._excludeHiddenSystemFile = excludeHiddenSystem.Equals(bool.TrueString);
                                    device.FileSyncCfg._excludeSubFolder = excludeSubFolder.Equals(bool.TrueString);
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }
            return hashtable;
        }

        /// <summary>
        /// Rewrites dcDeviceSyncSettings.txt through a temp file. Each readable line is copied, any
        /// line whose MAC equals APIMac is replaced with this device's current line, and the line
        /// is appended if none matched. Lines with fewer than six fields or a MAC that does not
        /// parse are not copied, and every exception is swallowed.
        /// </summary>
        public void SaveDevSyncSettings()
        {
            string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            folderPath = folderPath + @"\Pritebex\DirectConnect\DeviceHist\";
            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }
            string tempPath = folderPath + @"dcDeviceSyncSettings.temp.txt";
            folderPath = folderPath + @"dcDeviceSyncSettings.txt";
            // Runs outside the try; File.Delete does nothing when the file is absent, so a missing
            // temp file is not an error.
            File.Delete(tempPath);
            try
            {
                StreamReader reader = null;
                bool found = false;
                // Opened before the read, so the temp file is written even when no settings file
                // exists yet; in that case it holds only this device's line.
                StreamWriter writer = new StreamWriter(tempPath);
                if (File.Exists(folderPath))
                {
                    reader = new StreamReader(folderPath);
                    while (!reader.EndOfStream)
                    {
                        string line = reader.ReadLine();
                        char[] separator = new char[] { ';' };
                        string[] fields = line.Split(separator);
                        if ((fields != null) && (fields.Length >= 6))
                        {
                            try
                            {
                                PhysicalAddress address = PhysicalAddress.Parse(fields[0]);
                                if (address.Equals(this.APIMac))
                                {
                                    // Every matching line is replaced, so duplicates for one MAC
                                    // all become the same current line.
                                    line = BuildDevString(this);
                                    found = true;
                                }
                                writer.WriteLine(line);
                            }
                            catch
                            {
                            }
                        }
                    }
                    reader.Close();
                }
                if (!found)
                {
                    writer.WriteLine(BuildDevString(this));
                }
                // Closing flushes the temp file before it replaces the original.
                writer.Close();
                // The original file is deleted only once the temp file is complete, and before the
                // move because File.Move fails if the destination exists. A failure between the two
                // steps leaves only the temp file.
                File.Delete(folderPath);
                File.Move(tempPath, folderPath);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Overwrites dcDeviceHistory.txt with one line per device in the table, in the table's
        /// enumeration order. An empty table returns at once and leaves the existing file
        /// unchanged; errors are swallowed.
        /// </summary>
        public static void SaveHistory(Hashtable list)
        {
            if (list.Count != 0)
            {
                string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                folderPath = folderPath + @"\Pritebex\DirectConnect\DeviceHist\";
                if (!Directory.Exists(folderPath))
                {
                    Directory.CreateDirectory(folderPath);
                }
                folderPath = folderPath + @"dcDeviceHistory.txt";
                try
                {
                    // Every line is built before the file is opened, so a device whose line fails
                    // leaves the existing file as it was.
                    ArrayList lines = new ArrayList();
                    foreach (UIDCDevice device in list.Values)
                    {
                        lines.Add(BuildDevString(device));
                    }
                    // StreamWriter(path) creates or truncates the file, so devices missing from
                    // the table drop out of the history.
                    StreamWriter writer = new StreamWriter(folderPath);
                    if (writer != null)
                    {
                        foreach (string line in lines)
                        {
                            writer.WriteLine(line);
                        }
                        writer.Close();
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Builds the 14-field line that every loader parses: MAC, type as an integer, DeviceName,
        /// image index, description, last-seen ticks, two literal placeholders, local and remote
        /// folders, direction by enum name, then the three flags as "True" or "False". E.g.
        /// "001A2B3C4D5E;2;pc1;0;desk;0;reserved1;reserved2;C:\Sync;share;UpdateLocal;True;True;False".
        /// </summary>
        private static string BuildDevString(UIDCDevice uiDev)
        {
            string str = uiDev.APIMac.ToString();
            str = str + ";" + ((int)uiDev.UIDeviceType);
            str = str + ";" + uiDev.DeviceName;
            str = str + ";" + uiDev.UIImageIndex;
            str = str + ";" + uiDev.UIDescription;
            str = str + ";" + uiDev.UILastSee.Ticks;
            str = str + ";" + "reserved1";
            str = str + ";" + "reserved2";
            str = str + ";" + uiDev.FileSyncCfg._localFolderToSyncWith;
            str = str + ";" + uiDev.FileSyncCfg._remoteFolderForSync;
            str = str + ";" + uiDev.FileSyncCfg._folderSyncAction;
            str = str + ";" + uiDev.FileSyncCfg._autoSyncOnConnect;
            str = str + ";" + uiDev.FileSyncCfg._excludeHiddenSystemFile;
            return (str + ";" + uiDev.FileSyncCfg._excludeSubFolder);
        }
    }
}
