/*
 * Shows this computer and a paired device side by side and lets the user pick a local folder and a
 * folder on the device's network share. Setting Device fills the labels, the icons and the UNC
 * root from the device, and it must happen before either folder button is clicked or
 * UpdateSyncConfigure is called, since they all read _device. Each click handler opens a folder
 * dialog and writes a changed choice to both its label and the device's FileSyncCfg. It then
 * raises OnModified and calls SetControl to refresh the button captions and the remote button's
 * enabled state. The Load handler records starting positions that the panel's Resize handler later
 * shifts.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
namespace Pritebex.FolderSyncApp
{
    public partial class UserControlSyncHeader : UserControl
    {
        /// <summary>
        /// Raised only when a dialog choice differs from the label's current text, so cancelling or
        /// picking the same folder again raises nothing.
        /// </summary>
        public event DataModified OnModified;
        private UIDCDevice _device;
        /// <summary>
        /// Both folder labels start as _notSet, the left device label shows this computer's name,
        /// and each folder button gets its own balloon tooltip.
        /// </summary>
        public UserControlSyncHeader()
        {
            InitializeComponent();

            lblLocalFolder.Text = _notSet;
            lblRemoteFolder.Text = _notSet;
            lblMyDevice.Text = Tools.GetComputerName();

            _tip1.IsBalloon = true;
            _tip2.IsBalloon = true;
            _tip1.SetToolTip(this.myFlatButtonChangeLocalFolder, DCHelpRes.strSyncLocalFolder);
            _tip2.SetToolTip(this.myFlatButtonChangeRemoteFolder, DCHelpRes.strSyncRemoteFolder);

        }
        /// <summary>
        /// Write-only. The label prefers DeviceShortName and falls back to UIDescription when that
        /// is empty, while the UNC root always uses DeviceName: a DeviceName of PC2 gives \\PC2\.
        /// </summary>
        public UIDCDevice Device
        {
            set
            {
                _device = value;
                this.lblOtherDevice.Text = _device.DeviceShortName;
                _remoteRoot = @"\\" + _device.DeviceName + @"\";
                if (this.lblOtherDevice.Text == "")
                {
                    this.lblOtherDevice.Text = _device.UIDescription;
                }
                
                // A saved folder replaces the label only when it is non-empty, so an empty setting
                // leaves the label as it was.
                if( "" != _device.FileSyncCfg._localFolderToSyncWith )
                {
                    this.lblLocalFolder.Text = _device.FileSyncCfg._localFolderToSyncWith;
                }
                if( "" != _device.FileSyncCfg._remoteFolderForSync )
                {
                    this.lblRemoteFolder.Text = _device.FileSyncCfg._remoteFolderForSync;
                }

                ImageList imageList = this.imageListLarge;
                int index = 0;
                // A UIImageIndex of 3 selects image 2 of imageListLarge. Zero or a negative value
                // selects image 0, which is also the image shown for this computer.
                if (_device.UIImageIndex > 0)
                {
                    index = _device.UIImageIndex - 1;
                }
                this.pictureBoxOtherDevice.Image = imageList.Images[index];
                this.pictureBoxMyDevice.Image = imageList.Images[0];

                // Clear Border
                this.pictureBoxMyDevice.BorderStyle = BorderStyle.None;
                this.pictureBoxOtherDevice.BorderStyle = BorderStyle.None;

                SetControl();
            }
        }

        /// <summary>
        /// Captions offer select when a label is empty and change otherwise. The remote button is
        /// enabled only when Tools.GetStringIpAddress returns a non-empty string for the device's
        /// API address and the device label is non-empty; no connection is attempted here.
        /// </summary>
        private void SetControl()
        {
            if (lblLocalFolder.Text == "")
            {
                this.myFlatButtonChangeLocalFolder.Text = ConnMgrResource.strSelectFolder;
            }
            else
            {
                this.myFlatButtonChangeLocalFolder.Text = ConnMgrResource.strChange;
            }
            if (lblRemoteFolder.Text == "")
            {
                this.myFlatButtonChangeRemoteFolder.Text = ConnMgrResource.strSelectFolder;
            }
            else
            {
                this.myFlatButtonChangeRemoteFolder.Text = ConnMgrResource.strChange;
            }
            bool mayBeConnected = false;
            String remoteIp = Tools.GetStringIpAddress(_device.APIIpAddress);
            if (remoteIp != "" && lblOtherDevice.Text != "")
            {
                mayBeConnected = true;
            }

            if (mayBeConnected)
            {
                this.myFlatButtonChangeRemoteFolder.Enabled = true;
            }
            else
            {
                this.myFlatButtonChangeRemoteFolder.Enabled = false;
            }
        }

        /// <summary>
        /// Copies both labels back into the device's FileSyncCfg and stores the _notSet placeholder
        /// as an empty string. Device must have been set first.
        /// </summary>
        public void UpdateSyncConfigure()
        {
            if( lblLocalFolder.Text == _notSet )
            {
                _device.FileSyncCfg._localFolderToSyncWith = "";
            }
            else
            {
                _device.FileSyncCfg._localFolderToSyncWith = lblLocalFolder.Text;
            }

            if (lblRemoteFolder.Text == _notSet)
            {
                _device.FileSyncCfg._remoteFolderForSync = "";
            }
            else
            {
                _device.FileSyncCfg._remoteFolderForSync = lblRemoteFolder.Text;
            }
        }

        private void myFlatButtonChangeLocalFolder_Click(object sender, EventArgs e)
        {
            string folderPath = lblLocalFolder.Text;

            // Falls back to the home directory when the label holds nothing usable or names a
            // folder that no longer exists, so the dialog opens on a real folder.
            if (folderPath == "" || folderPath == _notSet || !Directory.Exists(folderPath))
            {
                folderPath = Tools.GetHomeDirectory();
            }

            FolderBrowserDialog folderDlg = new FolderBrowserDialog();
            folderDlg.SelectedPath = folderPath;

            DialogResult res = folderDlg.ShowDialog();
            if (res == DialogResult.OK)
            {
                if (this.lblLocalFolder.Text != folderDlg.SelectedPath)
                {
                    this.lblLocalFolder.Text = folderDlg.SelectedPath;
                    // The label and FileSyncCfg are changed together, so a later
                    // UpdateSyncConfigure writes back the same value.
                    _device.FileSyncCfg._localFolderToSyncWith = this.lblLocalFolder.Text;

                    if (OnModified != null)
                    {
                        OnModified();
                    }
                }
            }
            folderDlg.Dispose();
            // Runs even after a cancel, so the captions always match the labels.
            SetControl();
        }
        private void myFlatButtonChangeRemoteFolder_Click(object sender, EventArgs e)
        {
            // Stored remote folders are relative to the share root: root \\PC2\ with a saved
            // Docs\A gives \\PC2\Docs\A as the dialog's start path.
            String path = lblRemoteFolder.Text;

            if (path == "" || path == _notSet)
            {
                path = _remoteRoot;
            }
            else
            {
                path = _remoteRoot + path;
            }
            // The same root with the short name in place of the full name, for example \\PC2\
            // becoming \\pc2\ when the short name is pc2, so a folder chosen under either form is
            // accepted.
            String shortNameRoot = _remoteRoot.Replace(_device.DeviceName, _device.DeviceShortName);

            // Do pre-connect to allow user enter user name and password;
            if (lblRemoteFolder.Text != "" && !DCFileSyncEngine.PreConnect(_remoteRoot, path))
            {
                // When PreConnect returns false, no dialog opens and SetControl is not called.
                return;
            }
            
            FolderBrowserDialog folderDlg = new FolderBrowserDialog();
            folderDlg.SelectedPath = path;

            DialogResult res = folderDlg.ShowDialog();
            if (res == DialogResult.OK)
            {
                String relativePath = "";

                string selPath = folderDlg.SelectedPath;
                selPath.Replace('/', '\\');

                if (selPath != "")
                {
                    if (selPath.StartsWith(_remoteRoot))
                    {
                        // Removes the root to keep the relative part: \\PC2\Docs\A becomes Docs\A.
                        relativePath = selPath.Replace(_remoteRoot, "");
                    }
                    else if (selPath.StartsWith(shortNameRoot))
                    {
                        relativePath = selPath.Replace(shortNameRoot, "");
                    }
                    else
                    {
                        MessageBox.Show(DCHelpRes.strErrNoSyncFolerSel, DCHelpRes.strWarnTitle);
                    } 
                }

                // An empty result leaves the stored folder unchanged. This happens when the share
                // root itself or a folder outside the device is chosen.
                if (relativePath != "" && this.lblRemoteFolder.Text != relativePath)
                {
                    this.lblRemoteFolder.Text = relativePath;
                    _device.FileSyncCfg._remoteFolderForSync = relativePath;
                    if (OnModified != null)
                    {
                        OnModified();
                    }
                }
            }
            folderDlg.Dispose();
            SetControl(); 
        }

        // for resizing test ////////////////////////////////////////////
        int _LPanel = 0;
        int _X2Image = 0;
        int _X1Image = 0;
        int _X2TEXT = 0;
        int _X1TEXT = 0;
        int _LTEXT = 0;
        int _X1Change = 0;
        int _X2Change = 0;
        int _XPicLink = 0;
        int _LPicLink = 0;

        /// <summary>
        /// Does nothing until Load has recorded the starting layout. The width change dX is shared
        /// out across the columns. Widening by 200 moves the left icon, the left button and the
        /// link image by 50 and the right icon and button by 150. The right labels move by 100, and
        /// each label and the link image gain 100 in width. Integer division truncates, so a dX of
        /// 10 gives shifts of 2 and 7.
        /// </summary>
        private void panel1_Resize(object sender, EventArgs e)
        {
            if (_LPanel == 0) return;
            int dX = this.panel1.Width - _LPanel;
            this.pictureBoxMyDevice.Left = _X1Image + dX / 4;
            this.pictureBoxOtherDevice.Left = _X2Image + dX * 3 / 4;
            this.lblMyDevice.Left = _X1TEXT;
            this.lblMyDevice.Width = _LTEXT + dX / 2;
            this.lblOtherDevice.Left = _X2TEXT + dX / 2;
            this.lblOtherDevice.Width = _LTEXT + dX / 2;
            this.lblLocalFolder.Left = _X1TEXT;
            this.lblLocalFolder.Width = _LTEXT + dX / 2;
            this.lblRemoteFolder.Left = _X2TEXT + dX / 2;
            this.lblRemoteFolder.Width = _LTEXT + dX / 2;
            this.myFlatButtonChangeLocalFolder.Left = _X1Change + dX / 4;
            this.myFlatButtonChangeRemoteFolder.Left = _X2Change + dX * 3 / 4;
            this.picLink.Left = _XPicLink + dX / 4;
            this.picLink.Width = _LPicLink + dX / 2;
        }

        /// <summary>
        /// Snapshots the designed positions and widths. Every resize is computed from these values
        /// rather than the current layout, so repeated resizes do not add up. Only the left device
        /// label's width is recorded, and it serves as the base width for all four labels.
        /// </summary>
        private void UserControlSyncHeader_Load(object sender, EventArgs e)
        {
            _LPanel = this.panel1.Width;
            _X2Image = this.pictureBoxOtherDevice.Left;
            _X1Image = this.pictureBoxMyDevice.Left;
            _X2TEXT = this.lblOtherDevice.Left;
            _X1TEXT = this.lblMyDevice.Left;
            _LTEXT = this.lblMyDevice.Width;
            _X1Change = this.myFlatButtonChangeLocalFolder.Left;
            _X2Change = this.myFlatButtonChangeRemoteFolder.Left;
            _XPicLink = this.picLink.Left;
            _LPicLink = this.picLink.Width;
        }

        /// <summary>
        /// Placeholder text for a folder not yet chosen, compared against the label text by the
        /// click handlers and UpdateSyncConfigure.
        /// </summary>
        private String _notSet = "";

        /// <summary>
        /// UNC root of the device share, set by Device; it stays empty until then.
        /// </summary>
        private String _remoteRoot = "";
 
        private MivoVelAdapterObj gAdapterObj
        {
            get
            {
                return null;
            }
        }

        ToolTip _tip1 = new ToolTip();
        ToolTip _tip2 = new ToolTip();

        private void myFlatButtonHelp_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Gives keyboard focus to the local folder button, which SetControl never disables.
        /// </summary>
        internal void SetInitialFocus()
        {
            this.myFlatButtonChangeLocalFolder.Select();

        }
    }
}
