/*
 * Shows three mutually exclusive sync-direction choices for one device and copies the selected one
 * into that device's FileSyncCfg._folderSyncAction. The Device setter loads the stored direction
 * into the radio buttons, and UpdateSyncConfigure writes the selection back, so Device must be
 * assigned before UpdateSyncConfigure is called. Every radio change raises OnModified. A toggle
 * button collapses the control to a quarter of its designed height or restores it, and reports the
 * new state through callback.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Pritebex.FolderSyncApp.Properties;

namespace Pritebex.FolderSyncApp {
    /// <summary>
    /// User Control displaying sync direction configuration.
    /// </summary>
    public partial class UserControlSyncDirection : UserControl {
        ToolTip _tip1 = new ToolTip();
        ToolTip _tip2 = new ToolTip();
        ToolTip _tip3 = new ToolTip();
        /// <summary>
        /// Constructor
        /// </summary>
        public UserControlSyncDirection() {
            InitializeComponent();

            // Captured right after InitializeComponent, so this is the designed full size that
            // DoExpand restores.
            this._size = this.Size;

            this._tip1.IsBalloon = true;
            this._tip2.IsBalloon = true;
            this._tip3.IsBalloon = true;

            this._tip1.SetToolTip(this.radioButtonFullSync, DCHelpRes.strSyncDirFull);
            this._tip2.SetToolTip(this.radioButtonUpdateRemote, DCHelpRes.strSyncDirUpdateRemote);
            this._tip3.SetToolTip(this.radioButtonUpdateLocal, DCHelpRes.strSyncDireUpdateLocal);
        }

        /// <summary>
        /// Set device
        /// </summary>
        public UIDCDevice Device {
            set {
                this._device = value;


                // Checking a button here raises CheckedChanged, so assigning Device can itself
                // raise OnModified.
                switch (this._device.FileSyncCfg._folderSyncAction)
                {
                    case DCFileSycDirection.UpdateLocal:
                        this.radioButtonUpdateLocal.Checked = true;
                        break;
                    case DCFileSycDirection.UpdateRemote:
                        this.radioButtonUpdateRemote.Checked = true;
                        break;
                    case DCFileSycDirection.Fully:
                    // Any value other than UpdateLocal or UpdateRemote shows as full sync.
                    default:
                        this.radioButtonFullSync.Checked = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Update the sync rule.
        /// </summary>
        public void UpdateSyncConfigure() {
            // If no button is checked, the stored direction is left unchanged.
            if (this.radioButtonFullSync.Checked)
            {
                this._device.FileSyncCfg._folderSyncAction = DCFileSycDirection.Fully;
            }
            else if (this.radioButtonUpdateRemote.Checked)
            {
                this._device.FileSyncCfg._folderSyncAction = DCFileSycDirection.UpdateRemote;
            }
            else if (this.radioButtonUpdateLocal.Checked)
            {
                this._device.FileSyncCfg._folderSyncAction = DCFileSycDirection.UpdateLocal;
            }
        }

        #region UI Event

        private void myFlatButtonExp_Click(object sender, EventArgs e) {
            // Each click flips the state, so clicks alternate between collapsing and expanding.
            this._expanded = !this._expanded;
            this.DoExpand();
        }

        private void DoExpand() {
            if (!this._expanded)
            {
                // Collapsed height is a quarter of the designed height, so 200 becomes 50 (integer
                // division).
                this.Size = new Size(this._size.Width, this._size.Height / 4);
                this.myFlatButtonExp.Image = Resources.Down;
            }
            else
            {
                this.Size = this._size;
                this.myFlatButtonExp.Image = Resources.Up;
            }

            // Listeners receive the new state: true after expanding, false after collapsing.
            if (this.callback != null)
            {
                this.callback(this._expanded);
            }
        }

        private void UserControlSyncDirection_Load(object sender, EventArgs e) {
            
            // The control always starts collapsed when loaded, whatever the state was before.
            this._expanded = false;
            // Stretches the group box from its left edge to the panel's right edge.
            this.groupBox1.Width = this.panel1.Width - this.groupBox1.Location.X;
            this.DoExpand();
        }

        private void panel1_Resize(object sender, EventArgs e) {
            this.groupBox1.Width = this.panel1.Width - this.groupBox1.Location.X;
        }

        /// <summary>
        /// All three buttons share panel1, so one switch unchecks the old button and checks the new
        /// one, raising OnModified twice.
        /// </summary>
        private void radioButtonFullSync_CheckedChanged(object sender, EventArgs e) {
            if (this.OnModified != null)
            {
                this.OnModified();
            }
        }

        private void radioButtonUpdateRemote_CheckedChanged(object sender, EventArgs e) {
            if (this.OnModified != null)
            {
                this.OnModified();
            }
        }

        private void radioButtonUpdateLocal_CheckedChanged(object sender, EventArgs e) {
            if (this.OnModified != null)
            {
                this.OnModified();
            }
        }
        #endregion

        #region Members
        /// <summary>
        /// Extendable event.
        /// </summary>
        public event ExpendControl callback;

        /// <summary>
        /// Notify data modified event.
        /// </summary>
        public event DataModified OnModified;
        
        /// <summary>
        /// Defaults to false, matching the collapsed start set in the Load handler.
        /// </summary>
        private bool _expanded;
        private Size _size;
        private UIDCDevice _device;
        #endregion // Members
    }
}
