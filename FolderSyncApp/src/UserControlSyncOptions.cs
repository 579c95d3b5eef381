/*
 * Shows the selected device's three sync flags as check boxes, and writes them back to the device
 * only when UpdateSyncConfigure is called. Setting Device fills the boxes from its FileSyncCfg,
 * and any box change raises OnModified. The expand button switches between the full designed size
 * and a quarter-height strip, and reports each new state through callback.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Pritebex.FolderSyncApp
{
    public partial class UserControlSyncOptions : UserControl
    {
        UIDCDevice _device = null;
        ToolTip _tip1 = new ToolTip();
        ToolTip _tip2 = new ToolTip();
        ToolTip _tip3 = new ToolTip();
        

        public event ExpendControl callback = null;
        public event DataModified OnModified = null;

        public UserControlSyncOptions()
        {
            InitializeComponent();
            // Taken after InitializeComponent, so it holds the full designed size that DoExpand
            // restores and divides.
            _size = this.Size;
            _tip1.IsBalloon = true;
            _tip2.IsBalloon = true;
            _tip3.IsBalloon = true;
            _tip1.SetToolTip(checkBoxAuto, DCHelpRes.strSyncAutoStart);
            _tip2.SetToolTip(checkBoxExcludeSystemFile, DCHelpRes.strSyncExcludeSystemfile);
            _tip3.SetToolTip(checkBoxExcludeSubfolder, DCHelpRes.strSyncExcludeSubfolder);
        }

        public UIDCDevice Device
        {
            // The value must not be null. Each Checked assignment that changes a box raises its
            // CheckedChanged handler, and so OnModified.
            set
            {
                _device = value;
                checkBoxAuto.Checked = _device.FileSyncCfg._autoSyncOnConnect;
                checkBoxExcludeSystemFile.Checked = _device.FileSyncCfg._excludeHiddenSystemFile;
                checkBoxExcludeSubfolder.Checked = _device.FileSyncCfg._excludeSubFolder;
            }
        }

        bool _expanded = false;
        Size _size;

        /// <summary>
        /// Device must have been set first; the check box handlers never write to the device, so
        /// changes reach it only through this call.
        /// </summary>
        public void UpdateSyncConfigure()
        {
            _device.FileSyncCfg._autoSyncOnConnect = checkBoxAuto.Checked;
            _device.FileSyncCfg._excludeHiddenSystemFile = checkBoxExcludeSystemFile.Checked;
            _device.FileSyncCfg._excludeSubFolder = checkBoxExcludeSubfolder.Checked;
        }

        private void myFlatButtonExp_Click(object sender, EventArgs e)
        {
            _expanded = !_expanded;
            DoExpand();
        }

        private void DoExpand()
        {
            if (!_expanded)
            {
                // Collapsed keeps the width and a quarter of the designed height, so a height of
                // 200 becomes 50 by integer division.
                this.Size = new System.Drawing.Size(_size.Width, _size.Height / 4);
                myFlatButtonExp.Image = Properties.Resources.Down;
            }
            else
            {
                this.Size = _size;
                myFlatButtonExp.Image = Properties.Resources.Up;
            }

            // Subscribers get the state just applied, including the collapsed state that Load
            // forces.
            if (callback != null)
                callback(_expanded);
        }

        private void UserControlSyncOptions_Load(object sender, EventArgs e)
        {
            _expanded = false;
            // Stretches the group box from its left edge to the panel's right edge; panel1_Resize
            // repeats this on every resize.
            groupBox1.Width = panel1.Width - groupBox1.Location.X;
            DoExpand();
        }

        private void panel1_Resize(object sender, EventArgs e)
        {
            groupBox1.Width = panel1.Width - groupBox1.Location.X;
        }

        private void checkBoxAuto_CheckedChanged(object sender, EventArgs e)
        {
            if (OnModified != null)
                OnModified();
        }

        private void checkBoxExcludeSystemFile_CheckedChanged(object sender, EventArgs e)
        {
            if (OnModified != null)
                OnModified();
        }

        private void checkBoxExcludeSubfolder_CheckedChanged(object sender, EventArgs e)
        {
            if (OnModified != null)
                OnModified();
        }
    }
}
