/*
 * Exposes the host profile from DCMainObj as bindable properties for the settings UI, and each
 * setter raises PropertyChanged by name so bound controls refresh. LoadProfile refreshes the
 * cached profile and records whether Windows file sharing is active, meaning the firewall allows
 * file and printer sharing and a disk share matches the profile's folder path and name. Setters
 * edit the cached profile in place. SaveProfile hands the profile back to DCMainObj, reloads it
 * and reconfigures P2P on success. It then compares the UI's sharing flag with the live system
 * state and, if they differ, calls the nested WinShare helper, which creates or removes the share
 * through WMI directly or through an elevated helper process.
 */
namespace Pritebex.P2PUIMain.DCSettings
{
    using Pritebex.P2PUIMain.ObjLib;
    using Pritebex.P2PUIMain.Utils;
    using Pritebex.Trace;
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Management;
    using System.Net;
    using System.Net.NetworkInformation;

    // the class holds all the global variables that used for connection
    public class NetworkConfigurationManager : INotifyPropertyChanged
    {
        /// <summary>
        /// The field initializer fetches the profile at construction, so getters work before
        /// LoadProfile runs; LoadProfile and a successful SaveProfile replace it.
        /// </summary>
        private DCWlan.DCHostProfile _profile = DCMainObj.Instance.GetHostProfile();

        #region local attributes

        /// <summary>
        /// Holds the UI's wish for Windows SMB sharing. LoadProfile sets it from live system state,
        /// WinFilesharingEnabled and HttpEnabled change it, and SaveProfile compares it with the
        /// live state to decide whether to apply a change.
        /// </summary>
        private bool _ifWinShareEnabled = false;                  
        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // Nothing is subscribed until a binding attaches, and raising a null event would throw
            // a NullReferenceException.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, e);
            }
        }

        #region Commands
        // Commands for XMAL UI bindng

        public bool LoadProfile()
        {
            // only load profile from file is ncessary
            AthTrace.Debug("GTM Loading profile in locally object");
            _profile = DCMainObj.Instance.GetHostProfile();
            // Both checks query live system state on every call: the firewall setting and the WMI
            // list of shares. Sharing counts as on only when both hold, so a share that exists
            // without the firewall setting reads as off.
            bool ifWinShareEnabled = new DCFWHelper.FWConfig().IsFileAndPrinterSharingEnabled();
            bool ifSharedFolder = WinShare.IsSharedFolder(_profile.fileSharingSettings.folderPath, _profile.fileSharingSettings.folderName);
            _ifWinShareEnabled = ifWinShareEnabled && ifSharedFolder;

            // The method returns true unconditionally; WinShare.IsSharedFolder does not catch WMI
            // errors, so those propagate out of LoadProfile instead of producing false.
            return true;
        }


        /// <summary>
        /// migrate the profile in MainObj and save it.
        /// This function should be called when the user submit the whole set of program.
        /// </summary>
        /// <returns>if success to commit changes</returns>
        public bool SaveProfile()
        {
            AthTrace.Debug("GTM Saving local object into profile");
            // The save result decides whether to reload and reconfigure; on failure the edited
            // profile stays cached and false is returned.
            bool result = DCMainObj.Instance.SaveHostProfile(_profile);
            if (result)
            {
                // update profile locally
                _profile = DCMainObj.Instance.GetHostProfile();
                // Re-config hostap upon notification of sucessful config update
                DCMainObj.Instance.UpdateP2PConfigure();
            }

            // This is recomputed from the system after saving, by the same rule as LoadProfile, so
            // it reflects what is actually shared rather than what the UI requested.
            bool newWinShare = new DCFWHelper.FWConfig().IsFileAndPrinterSharingEnabled() && WinShare.IsSharedFolder(_profile.fileSharingSettings.folderPath, _profile.fileSharingSettings.folderName);

            // Example: LoadProfile found sharing off and the user then checked the box, so
            // _ifWinShareEnabled is true and newWinShare is false, and EnableFileSharing is called
            // with enable true and an empty description. When the two match, nothing on the system
            // is touched. The outcome of EnableFileSharing does not change the returned result.
            if (this._ifWinShareEnabled != newWinShare) // check if this has been edited
            {
                WinShare.EnableFileSharing(this._profile.fileSharingSettings.folderPath, this._profile.fileSharingSettings.folderName, "", this._ifWinShareEnabled, this._profile.fileSharingSettings.@readonly);
            }

            return result;
        }


        #region NetworkProfile

        #region P2PNetworkConfig
        public bool IsP2PNetwork
        {
            get
            {
                // Only this getter tolerates a null profile, and it reports P2P as enabled in that
                // case.
                return _profile == null || _profile.p2pSettings.enabled;
            }
            set
            {
                _profile.p2pSettings.enabled = value;
                OnPropertyChanged(new PropertyChangedEventArgs("IsP2PNetwork"));
            }
        }

        #endregion

        #region DHCPConfig
        public bool EnableDHCPServer
        {
            get { return _profile.enableDHCP; }
            set
            {
                _profile.enableDHCP = value;
                OnPropertyChanged(new PropertyChangedEventArgs("EnableDHCPServer"));
            }
        }

        public bool CheckAutoIPAddress
        {
            get { return _profile.dhcpSettings.autoIPAddress; }
            set
            {
                // While ICS is enabled, the automatic-address flag is left unchanged, yet both
                // notifications still fire, so a bound checkbox snaps back to the stored value.
                // SubnetPAddress is notified because its getter depends on this flag.
                if (!_profile.enableICS)
                {
                    _profile.dhcpSettings.autoIPAddress = value;
                }
                OnPropertyChanged(new PropertyChangedEventArgs("SubnetPAddress"));
                OnPropertyChanged(new PropertyChangedEventArgs("CheckAutoIPAddress"));
            }
        }

        public IPAddress SubnetPAddress
        {
            get
            {
                // This getter has a side effect. With automatic addressing on and ICS off, each
                // read overwrites the stored subnet with the value from GenSubNetFromProcessorID,
                // so any manually entered subnet is replaced once the flag is set.
                if (CheckAutoIPAddress && !_profile.enableICS)
                    _profile.dhcpSettings.subnet = WiFiDirectApplication.CCommonUtility.GenSubNetFromProcessorID();

                return _profile.dhcpSettings.subnet;
            }
            set
            {
                _profile.dhcpSettings.subnet = value;
                OnPropertyChanged(new PropertyChangedEventArgs("SubnetPAddress"));
            }
        }

        public IPAddress SubnetMask
        {
            get
            {
                return _profile.dhcpSettings.mask;
            }
            set
            {
                _profile.dhcpSettings.mask = value;
                OnPropertyChanged(new PropertyChangedEventArgs("SubnetMask"));
            }
        }
        #endregion

        #region AdvanceConfig
        // Advanced Tab
        public int GOIntentionLevel
        {
            get { return _profile.p2pSettings.go_intent; }
            set
            {
                _profile.p2pSettings.go_intent = value;
                OnPropertyChanged(new PropertyChangedEventArgs("GOIntentionLevel"));
            }
        }

        public int ListenChannel
        {
            get
            {
                return _profile.p2pSettings.listen_channel;
            }
            set
            {
                _profile.p2pSettings.listen_channel = value;
                OnPropertyChanged(new PropertyChangedEventArgs("ListenChannel"));
            }
        }

        public int OperationChannel
        {
            get
            {
                return _profile.p2pSettings.op_channel;
            }
            set
            {
                _profile.p2pSettings.op_channel = value;
                OnPropertyChanged(new PropertyChangedEventArgs("OperationChannel"));
            }
        }

        public string NetworkName
        {
            get { return _profile.ssid; }
            set
            {
                _profile.ssid = value;
                OnPropertyChanged(new PropertyChangedEventArgs("NetworkName"));
            }
        }

        public string Passphrase
        {
            get { return _profile.wpapsk; }
            set
            {
                _profile.wpapsk = value;
                OnPropertyChanged(new PropertyChangedEventArgs("Passphrase"));
            }
        }
        #endregion

        #region FileSharing (HTTP Part)
        /// Http Server is ONLY enabled for Host
        public bool HttpEnabled
        {
            get { return this._profile.fileSharingSettings.enabled;}
            set
            {
                // Turning HTTP sharing on forces the Windows share flag on as well. Turning it off
                // leaves that flag as it was, so disabling HTTP never disables the SMB share.
                WinFilesharingEnabled = value ? value : WinFilesharingEnabled; // http file sharing requires windows shared folder
                this._profile.fileSharingSettings.enabled = value;

                OnPropertyChanged(new PropertyChangedEventArgs("HttpEnabled"));
            }
        }

        public int HttpPort
        {
            get { return (int)_profile.fileSharingSettings.port; }
            set
            {
                // The setter notifies only on an actual change, and it stores the value as the
                // profile's unsigned port.
                if ((int)this._profile.fileSharingSettings.port != value)
                {
                    this._profile.fileSharingSettings.port = (uint)value;
                    OnPropertyChanged(new PropertyChangedEventArgs("HttpPort"));
                }
            }
        }

        public string HttpDownloadFullPath
        {
            get { return this._profile.fileSharingSettings.folderPath; }            
            set
            {
                _profile.fileSharingSettings.folderPath = value;
                // When uploads are allowed, the upload path mirrors the download folder, so
                // changing the folder keeps the two in step; with uploads off, the upload path
                // stays as it was.
                if (this.HttpUploadEnabled)
                {
                    this.HttpUploadPath = value;
                }
                OnPropertyChanged(new PropertyChangedEventArgs("HttpDownloadFullPath"));
            }
        }

        public string HttpDownloadName
        {
            get
            {
                return this._profile.fileSharingSettings.folderName;
            }
            set
            {
                this._profile.fileSharingSettings.folderName = value;
                OnPropertyChanged(new PropertyChangedEventArgs("HttpDownloadName"));
            }
        }

        public bool HttpUploadEnabled
        {
            get 
            { 
                return !this._profile.fileSharingSettings.@readonly; 
            }
            set
            {
                // Upload permission is stored inverted as the read-only flag, which SaveProfile
                // also passes to EnableFileSharing to choose the share's access mask. Enabling
                // uploads copies the current download folder into the upload path, and disabling
                // them clears it.
                this._profile.fileSharingSettings.@readonly = !value;
                    if (value)
                    {
                        this.HttpUploadPath = this.HttpDownloadFullPath;
                    }
                    else
                    {
                        this.HttpUploadPath = "";
                    }
                OnPropertyChanged(new PropertyChangedEventArgs("HttpUploadEnabled"));
            }
        }

        public string HttpUploadPath
        {
            get
            {
                return this._profile.fileSharingSettings.subFolderPathForUpload;
            } 
            set
            {
                this._profile.fileSharingSettings.subFolderPathForUpload = value;
                OnPropertyChanged(new PropertyChangedEventArgs("HttpUploadPath"));
            }
        }

        public int HttpUploadSizeMax
        {
            get
            {
                return this._profile.fileSharingSettings.maxUploadFileSize;
            }
            set
            {
                this._profile.fileSharingSettings.maxUploadFileSize = value;
                OnPropertyChanged(new PropertyChangedEventArgs("HttpUploadSizeMax"));
            }
        }
        #endregion

        #region FileSharing (SMB Part)
        /// <summary>
        /// This changes only the in-memory flag; nothing on the system changes until SaveProfile
        /// compares it with the live state.
        /// </summary>
        public bool WinFilesharingEnabled
        {
            get
            {
                return this._ifWinShareEnabled;
            }
            set
            {
                this._ifWinShareEnabled = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs("WinFilesharingEnabled"));
            }
        }
        #endregion

        #region ICS Share
        public bool IsIcsEnabled
        {
            get
            {
                return _profile.enableICS;
            }
            set
            {
                _profile.enableICS = value;
                if (value)
                {
                    // Turning ICS on pins the subnet to a fixed address through the SubnetPAddress
                    // setter, while turning it off leaves the subnet alone. CheckAutoIPAddress is
                    // notified because its setter and the SubnetPAddress getter ignore the auto
                    // flag while ICS is on.
                    SubnetPAddress = IPAddress.Parse("192.168.137.1");
                }
                OnPropertyChanged(new PropertyChangedEventArgs("CheckAutoIPAddress"));
                OnPropertyChanged(new PropertyChangedEventArgs("SubnetPAddress"));
                OnPropertyChanged(new PropertyChangedEventArgs("IsIcsEnabled"));
            }
        }

        public string IcsSharedNetId
        {
            get
            {
                return _profile.icsSettings.wanInterfaceId;
            }
            set
            {
                _profile.icsSettings.wanInterfaceId = value;
                OnPropertyChanged(new PropertyChangedEventArgs("IcsSharedNetId"));
            }
        }

        public bool EnableICSControl
        {
            get { 
                // ICS options are editable in every state except P2PConnected. There is no setter
                // and no notification for this property, so the UI sees a state change only when
                // it reads the property again.
                return !(DCMainObj.Instance.State == DCStates.P2PConnected);
            }
        }
        #endregion

        #region private function
        /// <summary>
        /// Windows SMB share helpers used by LoadProfile and SaveProfile; they query or change the
        /// machine's Win32_Share instances through WMI.
        /// </summary>
        private static class WinShare
        {
            public static bool EnableFileSharing(string folderPath, string shareName, string description, bool enable, bool readOnly)
            {
                try
                {
                    // With admin rights the share is changed directly in this process; otherwise
                    // the work is handed to a DCAdmin process launched with the same arguments.
                    if (AdminUtility.IsAdmin())
                    {
                        // Let's enable file and printer sharing
                        bool filePrintSharingOk = false;
                        AthTrace.Debug((enable ? "Enable" : "Disable") + "File and Printer Sharing as Admin");
                        bool shareOk = EnableShare(folderPath, shareName, description, enable, readOnly);
                        if (enable)
                        {
                            // If the firewall already allows file and printer sharing, only the
                            // share outcome matters. When enable is false, filePrintSharingOk
                            // stays false, so this branch returns false whatever the share
                            // outcome.
                            if (new DCFWHelper.FWConfig().IsFileAndPrinterSharingEnabled() == enable)
                            {
                                return shareOk;
                            }

                            filePrintSharingOk = new DCFWHelper.FWConfig().EnableFilePrinterSharing(enable);
                        }
                        return filePrintSharingOk && shareOk;
                    }
                    else
                    {
                        // UI will check if the sharing needs to be updated. 
                        bool ifSharedFolder = false;
                        bool ifSharingEnabled = false;
                        // The non-admin path checks live state first, so DCAdmin is launched only
                        // when the share must change or the firewall setting must be turned on.
                        ifSharedFolder = IsSharedFolder(folderPath, shareName);
                        ifSharingEnabled = new DCFWHelper.FWConfig().IsFileAndPrinterSharingEnabled();


                        // Validate setting when user UI Config want to do change
                        if (    (enable != ifSharedFolder) ||               // need to do change
                                (enable && !ifSharingEnabled)  // User want enable, but CTRL panel not
                                )
                        {
                            AthTrace.Debug((enable ? "Enable" : "Disable") + "File and Printer Sharing is not invoked with admin. Launching DCAdmin...");
                            // Each argument is wrapped in double quotes; for example, enabling a
                            // read-only share named Docs at C:\Docs with an empty description
                            // builds "-fps" "C:\Docs" "Docs" "" "enable" "readonly". The launched
                            // process is not awaited, so a non-null process counts as success.
                            Process p = AdminUtility.LaunchDcAdmin("\"-fps\" \"" + folderPath + "\" \"" + shareName + "\" \"" + description + "\" \"" + (enable ? "enable\"" : "disable\"") + (readOnly ? " \"readonly\"" : ""));
                            if (p != null)
                            {
                                return true;
                            }
                        }
                    }
                    // This is reached when no change was needed or when launching DCAdmin returned
                    // null, and both count as success; any exception yields false instead.
                    return true;
                }
                catch
                {
                    return false;
                }
            }

            public static bool EnableShare(string folderPath, string shareName, string description, bool enable, bool readOnly)
            {
                try
                {
                    System.Management.ManagementBaseObject result = null;
                    if (enable)
                    {
                        // Note: SecurityDescriptor
                        // ControlFlags 0x004 SE_DACL_PRESENT
                        // DACL : ACE AccessMask 2032127 (full control), or 1179817 (read) when uploads
                        // are read-only, granted to Everyone (S-1-1-0)
                        ManagementClass mc = new ManagementClass("Win32_Share");
                        // Inside this branch enable is always true, so this always fetches the
                        // Create parameters.
                        ManagementBaseObject inParams = mc.GetMethodParameters(enable ? "Create": "Delete");
                        inParams["Description"] = description;
                        inParams["Name"] = shareName;
                        inParams["Path"] = folderPath;
                        inParams["Type"] = 0x0; // disk drive (DiskDrive)

                        // The SID is translated to its local account name and also written out in
                        // binary form, because the Win32_Trustee below needs both.
                        System.Security.Principal.SecurityIdentifier sec = new System.Security.Principal.SecurityIdentifier("S-1-1-0");
                        System.Security.Principal.NTAccount acct = (System.Security.Principal.NTAccount)sec.Translate(typeof(System.Security.Principal.NTAccount));
                        string user = acct.ToString();

                        Byte[] SIDArray = new byte[sec.BinaryLength];
                        sec.GetBinaryForm(SIDArray, 0);

                        ManagementObject Trustee = new ManagementClass(new ManagementPath("Win32_Trustee"), null);
                        Trustee["Name"] = user;
                        Trustee["SID"] = SIDArray;

                        ManagementObject ACE = new ManagementClass(new ManagementPath("Win32_Ace"), null);
                        ACE["AccessMask"] = readOnly ? 1179817 : 2032127 ;
                        ACE["AceFlags"] = 3;
                        ACE["AceType"] = 0;
                        ACE["Trustee"] = Trustee;

                        // The descriptor holds a DACL with a single entry, so that trustee is the
                        // only one granted access to the new share.
                        ManagementClass SecurityDescriptor = new ManagementClass("Win32_SecurityDescriptor");
                        SecurityDescriptor.Properties["ControlFlags"].Value = 4;
                        SecurityDescriptor.Properties["DACL"].Value = new object[] { ACE };
                        inParams["Access"] = SecurityDescriptor;

                        result = mc.InvokeMethod("Create", inParams, null);
                    }
                    else if (IsSharedFolder(folderPath, shareName))
                    {
                        // Deletion happens only when a matching disk share exists; otherwise
                        // result stays null and the method returns true. The share is addressed by
                        // name alone inside a quoted WMI object path key, so the name is escaped
                        // first.
                        ManagementObject theShare = new ManagementObject(@"\\.\root\cimv2", @"Win32_Share.Name='" + EscapeWmiValue(shareName) + @"'", null);
                        result = theShare.InvokeMethod("delete", null, null);
                    }

                    if (result != null)
                    {
                        // WMI Create and Delete report their status in ReturnValue; zero means
                        // success, and any other value makes the method return false.
                        uint exeResult = (uint)result.Properties["ReturnValue"].Value;
                        if (exeResult != 0)
                        {
                            AthTrace.Debug("Unable to " + (enable ? "" : "remove") + "share " + shareName);
                            // A failed Create made no share, so a share of that name is not ours to
                            // delete.
                            if (!enable)
                            {
                                ManagementObject theShare = new ManagementObject(@"\\.\root\cimv2", @"Win32_Share.Name='" + EscapeWmiValue(shareName) + @"'", null);
                                result = theShare.InvokeMethod("delete", null, null);
                            }
                            return false;
                        }
                    }
                    return true;
                }
                catch (Exception e)
                {
                    // Any WMI or SID failure is shown in a modal message box and reported as
                    // false. The box runs on the calling thread, so a UI caller blocks until it is
                    // dismissed.
                    System.Windows.MessageBox.Show(e.Message); return false;
                }
            }

            // escape a value placed inside a quoted WMI object path key
            private static string EscapeWmiValue(string value)
            {
                if (value == null)
                {
                    return value;
                }
                // Backslashes are doubled before quotes are escaped; in the reverse order, the
                // backslash added for each quote would be doubled too. Example: a'b\c becomes
                // a\'b\\c. A null value is returned as null.
                return value.Replace("\\", "\\\\").Replace("'", "\\'");
            }

            // check if shared object in the folder already setup
            public static bool IsSharedFolder(string folderPath, string shareName)
            {
                // Every share on the machine is enumerated on each call. A match needs exact,
                // case-sensitive equality of both path and name, so a path that differs only by
                // case or by a trailing backslash is not found.
                ManagementClass mc = new ManagementClass("Win32_Share");
                ManagementObjectCollection moc = mc.GetInstances();
                foreach (ManagementObject mo in moc)
                {
                    if (mo["Type"].ToString() == @"0")// only check drive not printer
                    {
                        if (folderPath == mo["Path"].ToString() && shareName == mo["Name"].ToString())
                        {
                            return true;
                        } 
                    }
                }
                return false;
            }
        }
#endregion

        #endregion

        #endregion
    }
}
