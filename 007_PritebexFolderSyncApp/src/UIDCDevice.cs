namespace Pritebex.FolderSyncApp
{
    using Pritebex.DCWlan;
    using System;
    using System.Collections;
    using System.IO;
    using System.Net;
    using System.Net.NetworkInformation;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// UI-side record of one direct-connect device. It combines live values (API*), cached or
    /// persisted values (UI*), and the device's folder sync settings.
    /// </summary>
    public class UIDCDevice
    {
        /// <summary>
        /// True means no pending auto-sync. ResetAuotFileSync clears it so that CheckAutoFileSync
        /// runs once.
        /// </summary>
        private bool _autoFileSyncChecked = true;
        private DCDeviceType _cacheDeviceType;
        private string _cacheName = "";
        private bool _changed;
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
                // This is set before syncing so that later calls do nothing, even if the sync
                // fails.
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
        /// The name up to the first '.', e.g. "laptop.lan" gives "laptop". A leading dot (index 0)
        /// keeps the full name.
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
        /// The live API name takes priority. The cached name is used only while the live name is
        /// empty. The setter writes only the cache, so it never overrides a live name.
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
        /// Arms auto-sync only when it is enabled and both folders are set. Otherwise the check
        /// stays disarmed.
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

        /// <summary>
        /// Field-by-field comparison. MAC and IP are compared in their string forms, and properties
        /// are compared position by position, so the same entries in a different order count as
        /// unequal.
        /// </summary>
        public static bool DevicesEqual(DCDevice dev1, DCDevice dev2)
        {
            if ((((dev1.name != dev2.name) || (Tools.GetStringMacAddress(dev1.macAddress) != Tools.GetStringMacAddress(dev2.macAddress))) || ((Tools.GetStringIpAddress(dev1.ipAddress) != Tools.GetStringIpAddress(dev2.ipAddress)) || (dev1.type != dev2.type))) || ((dev1.friendlyName != dev2.friendlyName) || (dev1.AID != dev2.AID)))
            {
                return false;
            }
            // One list null and the other not counts as different. Both null counts as equal once
            // the scalar fields match.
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
        /// Loads this device's line from the sync settings file, matched by MAC. Only the first
        /// matching line is applied.
        /// </summary>
        public void LoadDevSyncSettings()
        {
            string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            // Every history and settings file lives under this fixed folder in the local
            // application data directory. It is created on demand.
            folderPath = folderPath + @"\Pritebex\DirectConnect\DeviceHist\";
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
                        string str2 = reader.ReadLine();
                        char[] separator = new char[] { ';' };
                        string[] strArray = str2.Split(separator);
                        // The length check allows 6 fields, but indexes 6 and 7 are read below, so
                        // lines with 6 or 7 fields throw and are silently dropped.
                        if ((strArray != null) && (strArray.Length >= 6))
                        {
                            try
                            {
                                PhysicalAddress address = PhysicalAddress.Parse(strArray[0]);
                                // Lines for other devices are skipped. Unparseable MACs throw and
                                // are swallowed by the catch.
                                if (!address.Equals(this.APIMac))
                                {
                                    continue;
                                }
                                int num = int.Parse(strArray[1]);
                                string str3 = strArray[2];
                                int num2 = int.Parse(strArray[3]);
                                string str4 = strArray[4];
                                long num3 = long.Parse(strArray[5]);
                                string str5 = strArray[6];
                                string str6 = strArray[7];
                                this.UIImageIndex = num2;
                                this.UIDescription = str4;
                                this.UILastSee = new DateTime(num3);
                                this.UIDeviceType = (DCDeviceType)num;
                                this.DeviceName = str3;
                                // The file uses 14 fields. Shorter lines (8 to 13 fields) load
                                // only the display data and leave the sync config at its defaults.
                                if (strArray.Length >= 14)
                                {
                                    string str7 = strArray[8];
                                    string str8 = strArray[9];
                                    string str9 = strArray[10];
                                    string str10 = strArray[11];
                                    string str11 = strArray[12];
                                    string str12 = strArray[13];
                                    this.FileSyncCfg._localFolderToSyncWith = str7;
                                    this.FileSyncCfg._remoteFolderForSync = str8;
                                    // Any text other than UpdateLocal or UpdateRemote, including
                                    // an empty field, maps to Fully.
                                    if (str9.Equals(DCFileSycDirection.UpdateLocal.ToString()))
                                    {
                                        this.FileSyncCfg._folderSyncAction = DCFileSycDirection.UpdateLocal;
                                    }
                                    else if (str9.Equals(DCFileSycDirection.UpdateRemote.ToString()))
                                    {
                                        this.FileSyncCfg._folderSyncAction = DCFileSycDirection.UpdateRemote;
                                    }
                                    else
                                    {
                                        this.FileSyncCfg._folderSyncAction = DCFileSycDirection.Fully;
                                    }
                                    // Flags are true only for the exact text "True", as written by
                                    // bool.ToString.
                                    this.FileSyncCfg._autoSyncOnConnect = str10.Equals(bool.TrueString);
                                    this.FileSyncCfg._excludeHiddenSystemFile = str11.Equals(bool.TrueString);
                                    this.FileSyncCfg._excludeSubFolder = str12.Equals(bool.TrueString);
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
        /// Finds a single device in the history file by MAC. It returns a new instance, or null if
        /// there is no usable match. Malformed lines are skipped and the search continues.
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
                        string str2 = reader.ReadLine();
                        char[] separator = new char[] { ';' };
                        string[] strArray = str2.Split(separator);
                        if ((strArray != null) && (strArray.Length >= 6))
                        {
                            try
                            {
                                PhysicalAddress address = PhysicalAddress.Parse(strArray[0]);
                                if (!address.Equals(pMac))
                                {
                                    continue;
                                }
                                int num = int.Parse(strArray[1]);
                                string str3 = strArray[2];
                                int num2 = int.Parse(strArray[3]);
                                string str4 = strArray[4];
                                long num3 = long.Parse(strArray[5]);
                                string str5 = strArray[6];
                                string str6 = strArray[7];
                                UIDCDevice device = new UIDCDevice();
                                device.APIMac = address;
                                device.UIImageIndex = num2;
                                device.UIDescription = str4;
                                device.UILastSee = new DateTime(num3);
                                device.UIDeviceType = (DCDeviceType)num;
                                device.DeviceName = str3;
                                if (strArray.Length >= 14)
                                {
                                    string str7 = strArray[8];
                                    string str8 = strArray[9];
                                    string str9 = strArray[10];
                                    string str10 = strArray[11];
                                    string str11 = strArray[12];
                                    string str12 = strArray[13];
                                    device.FileSyncCfg._localFolderToSyncWith = str7;
                                    device.FileSyncCfg._remoteFolderForSync = str8;
                                    if (str9.Equals(DCFileSycDirection.UpdateLocal.ToString()))
                                    {
                                        device.FileSyncCfg._folderSyncAction = DCFileSycDirection.UpdateLocal;
                                    }
                                    else if (str9.Equals(DCFileSycDirection.UpdateRemote.ToString()))
                                    {
                                        device.FileSyncCfg._folderSyncAction = DCFileSycDirection.UpdateRemote;
                                    }
                                    else
                                    {
                                        device.FileSyncCfg._folderSyncAction = DCFileSycDirection.Fully;
                                    }
                                    device.FileSyncCfg._autoSyncOnConnect = str10.Equals(bool.TrueString);
                                    device.FileSyncCfg._excludeHiddenSystemFile = str11.Equals(bool.TrueString);
                                    device.FileSyncCfg._excludeSubFolder = str12.Equals(bool.TrueString);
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
        /// Loads every device line from the history file, keyed by the MAC's ToString form.
        /// Malformed lines are skipped.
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
                        string str2 = reader.ReadLine();
                        char[] separator = new char[] { ';' };
                        string[] strArray = str2.Split(separator);
                        if ((strArray != null) && (strArray.Length >= 6))
                        {
                            try
                            {
                                PhysicalAddress address = PhysicalAddress.Parse(strArray[0]);
                                int num = int.Parse(strArray[1]);
                                string str3 = strArray[2];
                                int num2 = int.Parse(strArray[3]);
                                string str4 = strArray[4];
                                long num3 = long.Parse(strArray[5]);
                                string str5 = strArray[6];
                                string str6 = strArray[7];
                                UIDCDevice device = new UIDCDevice();
                                device.APIMac = address;
                                device.UIImageIndex = num2;
                                device.UIDescription = str4;
                                device.UILastSee = new DateTime(num3);
                                device.UIDeviceType = (DCDeviceType)num;
                                device.DeviceName = str3;
                                // The device is added before the sync fields are parsed. A failure
                                // there leaves an entry with display data only.
                                hashtable.Add(address.ToString(), device);
                                if (strArray.Length >= 14)
                                {
                                    string str7 = strArray[8];
                                    string str8 = strArray[9];
                                    string str9 = strArray[10];
                                    string str10 = strArray[11];
                                    string str11 = strArray[12];
                                    string str12 = strArray[13];
                                    device.FileSyncCfg._localFolderToSyncWith = str7;
                                    device.FileSyncCfg._remoteFolderForSync = str8;
                                    if (str9.Equals(DCFileSycDirection.UpdateLocal.ToString()))
                                    {
                                        device.FileSyncCfg._folderSyncAction = DCFileSycDirection.UpdateLocal;
                                    }
                                    else if (str9.Equals(DCFileSycDirection.UpdateRemote.ToString()))
                                    {
                                        device.FileSyncCfg._folderSyncAction = DCFileSycDirection.UpdateRemote;
                                    }
                                    else
                                    {
                                        device.FileSyncCfg._folderSyncAction = DCFileSycDirection.Fully;
                                    }
                                    device.FileSyncCfg._autoSyncOnConnect = str10.Equals(bool.TrueString);
                                    device.FileSyncCfg._excludeHiddenSystemFile = str11.Equals(bool.TrueString);
                                    device.FileSyncCfg._excludeSubFolder = str12.Equals(bool.TrueString);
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
        /// Rewrites the settings file through a temp file. The matching MAC line is replaced, other
        /// lines are copied, and a new line is appended if there was no match.
        /// </summary>
        public void SaveDevSyncSettings()
        {
            string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            folderPath = folderPath + @"\Pritebex\DirectConnect\DeviceHist\";
            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }
            string path = folderPath + @"dcDeviceSyncSettings.temp.txt";
            folderPath = folderPath + @"dcDeviceSyncSettings.txt";
            // Any leftover temp file from an earlier attempt is removed first, because
            // StreamWriter would otherwise overwrite it.
            File.Delete(path);
            try
            {
                StreamReader reader = null;
                bool flag = false;
                StreamWriter writer = new StreamWriter(path);
                if (File.Exists(folderPath))
                {
                    reader = new StreamReader(folderPath);
                    while (!reader.EndOfStream)
                    {
                        string str = reader.ReadLine();
                        char[] separator = new char[] { ';' };
                        string[] strArray = str.Split(separator);
                        // Lines with fewer than 6 fields, and lines whose MAC fails to parse, are
                        // not copied. Saving drops them from the file.
                        if ((strArray != null) && (strArray.Length >= 6))
                        {
                            try
                            {
                                PhysicalAddress address = PhysicalAddress.Parse(strArray[0]);
                                if (address.Equals(this.APIMac))
                                {
                                    str = BuildDevString(this);
                                    flag = true;
                                }
                                writer.WriteLine(str);
                            }
                            catch
                            {
                            }
                        }
                    }
                    reader.Close();
                }
                if (!flag)
                {
                    string str2 = BuildDevString(this);
                    writer.WriteLine(str2);
                }
                writer.Close();
                // The original file is deleted only once the temp file is complete, and before the
                // move because File.Move fails if the destination exists. A failure between the two
                // steps leaves only the temp file.
                File.Delete(folderPath);
                File.Move(path, folderPath);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Overwrites the history file with every device in the list. An empty list leaves the
        /// existing file unchanged.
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
                    StreamWriter writer = new StreamWriter(folderPath);
                    if (writer != null)
                    {
                        foreach (string str2 in lines)
                        {
                            writer.WriteLine(str2);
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
        /// Writes 14 fields separated by ';', in the order the loaders read them. Fields 6 and 7
        /// are placeholders. None of the text is escaped, so a ';' inside a name, description or
        /// path shifts the later fields on reload.
        /// </summary>
        private static string BuildDevString(UIDCDevice uiDev)
        {
            string str = uiDev.APIMac.ToString();
            // Written as an int so the loaders can cast it back with (DCDeviceType)int.Parse.
            str = str + ";" + ((int)uiDev.UIDeviceType);
            str = str + ";" + uiDev.DeviceName;
            str = str + ";" + uiDev.UIImageIndex;
            str = str + ";" + uiDev.UIDescription;
            // Ticks round-trip exactly through long.Parse and new DateTime(ticks).
            str = str + ";" + uiDev.UILastSee.Ticks;
            str = str + ";" + "reserved1";
            str = str + ";" + "reserved2";
            str = str + ";" + uiDev.FileSyncCfg._localFolderToSyncWith;
            str = str + ";" + uiDev.FileSyncCfg._remoteFolderForSync;
            // Written by enum name, matching the ToString comparisons in the loaders.
            str = str + ";" + uiDev.FileSyncCfg._folderSyncAction;
            str = str + ";" + uiDev.FileSyncCfg._autoSyncOnConnect;
            str = str + ";" + uiDev.FileSyncCfg._excludeHiddenSystemFile;
            return (str + ";" + uiDev.FileSyncCfg._excludeSubFolder);
        }
    }
}
