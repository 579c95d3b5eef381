/*
 * The result panel of the sync dialog: the title of the run, its main status and current step, a
 * progress bar, the list of applied and skipped changes and the statistics of each side. The
 * engine's events reach it on the UI thread through FrmFileSync.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Synchronization;
using Microsoft.Synchronization.Files;

namespace Pritebex.FolderSyncApp
{
    public class UserControlSynResult : UserControl
    {
        private UIDCDevice _device;
        /// <summary>
        /// Set by LoadData or by a pushed button; it picks the preview or sync wording for the
        /// title, the Start status and the summaries.
        /// </summary>
        private bool _preview;
        /// <summary>
        /// One line per side, rebuilt by LoadData or the statistics handlers and joined by
        /// ShowSummary.
        /// </summary>
        private string _localSummary = "";
        private string _remoteSummary = "";
        private Label lblTitle = new Label();
        private Label lblStatus = new Label();
        private Label lblDetail = new Label();
        private ProgressBar progressBar = new ProgressBar();
        private ListBox listChanges = new ListBox();
        private Label lblSummary = new Label();

        public UserControlSynResult()
        {
            lblTitle.Font = new Font(Font, FontStyle.Bold);
            lblTitle.ForeColor = Color.Navy;
            lblTitle.Text = ConnMgrResource.strLabelSyncStatus;
            lblSummary.Height = 56;
            listChanges.HorizontalScrollbar = true;
            // In WinForms docking the control added last is placed outermost. So the Fill list is
            // added first to take what remains, and the top controls are added in reverse so the
            // title ends up highest, then status, step and progress bar.
            listChanges.Dock = DockStyle.Fill;
            lblSummary.Dock = DockStyle.Bottom;
            Controls.Add(listChanges);
            Controls.Add(lblSummary);
            foreach (Control c in new Control[] { progressBar, lblDetail, lblStatus, lblTitle })
            {
                c.Dock = DockStyle.Top;
                Controls.Add(c);
            }
        }

        public UIDCDevice Device
        {
            set { _device = value; }
        }

        /// <summary>
        /// Shows the data of the engine's last run, as kept by SyncStatus.
        /// </summary>
        public void LoadData(SyncRunTimedata data)
        {
            _preview = data._state == FileSyncState.Previewing;
            lblTitle.Text = _preview ? ConnMgrResource.strLabelSyncPreviewStatus : ConnMgrResource.strLabelSyncStatus;
            lblDetail.Text = data._lastDetails;
            // ProgressBar.Value throws outside its range of 0 to 100, so the value is clamped
            // first, here and in DoSessionProcess.
            progressBar.Value = Math.Max(0, Math.Min(100, data._currentDone));
            // With no counted changes, the summaries shown before are left as they are.
            if (data._localTotal + data._remoteTotal > 0)
            {
                // The totals from SyncStatus include skipped changes, so skipped ones are
                // subtracted; for example, a total of 7 with 2 skipped gives 5 synced.
                _localSummary = Summary(ConnMgrResource.strLocal, data._localTotal - data._localSkipped, data._localSkipped);
                _remoteSummary = Summary(ConnMgrResource.strRemote, data._remoteTotal - data._remoteSkipped, data._remoteSkipped);
            }
            ShowSummary();
        }

        public void DoAppliedChangeLocal(object sender, AppliedChangeEventArgs args)
        {
            AddChange(ConnMgrResource.strLocal, args.ChangeType, args.OldFilePath, args.NewFilePath, "");
        }

        public void DoAppliedChangeRemote(object sender, AppliedChangeEventArgs args)
        {
            AddChange(ConnMgrResource.strRemote, args.ChangeType, args.OldFilePath, args.NewFilePath, "");
        }

        public void DoSkippedChangeLocal(object sender, SkippedChangeEventArgs args)
        {
            // For a skipped change the current path takes the place of the old path.
            AddChange(ConnMgrResource.strLocal, args.ChangeType, args.CurrentFilePath, args.NewFilePath, ConnMgrResource.strSkip + " ");
        }

        public void DoSkippedChangeRemote(object sender, SkippedChangeEventArgs args)
        {
            AddChange(ConnMgrResource.strRemote, args.ChangeType, args.CurrentFilePath, args.NewFilePath, ConnMgrResource.strSkip + " ");
        }

        private void AddChange(string side, ChangeType type, string oldPath, string newPath, string prefix)
        {
            string op = type == ChangeType.Create ? ConnMgrResource.strCreate : type == ChangeType.Delete ? ConnMgrResource.strDelete
                : type == ChangeType.Rename ? ConnMgrResource.strRename : ConnMgrResource.strUpdate;
            // A rename shows both paths; otherwise the new path, or the old path when the new one
            // is null.
            string path = type == ChangeType.Rename ? oldPath + " -> " + newPath : (newPath ?? oldPath);
            listChanges.Items.Add(side + "  " + prefix + op + "  " + path);
        }

        /// <summary>
        /// A pushed button starts a new run and clears the panel. Main statuses go to the status
        /// line, the others to the step line; a message follows the status text.
        /// </summary>
        public void DoSycStatusChange(FileSyncOperation status, bool mainStatus, string msg, bool autoSync)
        {
            if (status == FileSyncOperation.SyncButtonPushed || status == FileSyncOperation.PreviewButtonPushed)
            {
                _preview = status == FileSyncOperation.PreviewButtonPushed;
                lblTitle.Text = _preview ? ConnMgrResource.strLabelSyncPreviewStatus : ConnMgrResource.strLabelSyncStatus;
                listChanges.Items.Clear();
                progressBar.Value = 0;
                // The chained assignment clears both summaries and the step line in one statement.
                _localSummary = _remoteSummary = lblDetail.Text = "";
                ShowSummary();
            }
            string text;
            switch (status)
            {
                case FileSyncOperation.SyncButtonPushed: text = ConnMgrResource.strSyncing; break;
                case FileSyncOperation.PreviewButtonPushed: text = ConnMgrResource.strPreViewing; break;
                case FileSyncOperation.Start: text = _preview ? ConnMgrResource.strPreViewing : ConnMgrResource.strSyncing; break;
                case FileSyncOperation.DetectingLocal: text = ConnMgrResource.strDetectingLocal; break;
                case FileSyncOperation.DetectingRemote: text = ConnMgrResource.strDetectingRemote; break;
                case FileSyncOperation.UpdateLocal:
                case FileSyncOperation.StartUpdateLocal: text = ConnMgrResource.strUpdateLocal; break;
                case FileSyncOperation.UpdateRemote:
                case FileSyncOperation.StartUpdateRemote: text = ConnMgrResource.strUpdateRemote; break;
                case FileSyncOperation.Complete: text = ConnMgrResource.strComplete; break;
                case FileSyncOperation.Failed: text = ConnMgrResource.strFailed; break;
                case FileSyncOperation.Cancelled: text = ConnMgrResource.strCancelled; break;
                // Other statuses give no text of their own, so the label shows only the message,
                // or is cleared when there is none.
                default: text = ""; break;
            }
            if (!string.IsNullOrEmpty(msg))
            {
                // For example, Failed with the message "x" shows the failed text followed by ":
                // x".
                text = text == "" ? msg : text + ": " + msg;
            }
            if (mainStatus)
            {
                lblStatus.Text = text;
            }
            else
            {
                lblDetail.Text = text;
            }
        }

        public void DoSessionProcess(int percent)
        {
            progressBar.Value = Math.Max(0, Math.Min(100, percent));
        }

        public void DoSyncOperationStatisticsLocal(SyncOperationStatistics stats)
        {
            // Both sides take the upload counts of the statistics passed in, and the failed count
            // is shown as skipped.
            _localSummary = Summary(ConnMgrResource.strLocal, stats.UploadChangesApplied, stats.UploadChangesFailed);
            ShowSummary();
        }

        public void DoSyncOperationStatisticsRemote(SyncOperationStatistics stats)
        {
            _remoteSummary = Summary(ConnMgrResource.strRemote, stats.UploadChangesApplied, stats.UploadChangesFailed);
            ShowSummary();
        }

        private string Summary(string side, int synced, int skipped)
        {
            return side + ": " + synced + " " + (_preview ? ConnMgrResource.strfileTobeSyncedAnd : ConnMgrResource.strfileSyncedAnd)
                + " " + skipped + " " + (_preview ? ConnMgrResource.strfileTobeSkipped : ConnMgrResource.strfileSkipped);
        }

        private void ShowSummary()
        {
            // The remote line comes first; Trim drops the newline when only one side has a
            // summary.
            string sum = (_remoteSummary + "\n" + _localSummary).Trim();
            // The preview heading is added only when a summary exists.
            lblSummary.Text = _preview && sum != "" ? ConnMgrResource.strFolderSyncPreViewSum + "\n" + sum : sum;
        }

        public void SetError(FileSyncResult result)
        {
            // Only ConfigurationError has its own text; any other result is shown as an unknown
            // error.
            lblStatus.Text = ConnMgrResource.strFailed + ": " +
                (result == FileSyncResult.ConfigurationError ? ConnMgrResource.strErrConfigure : ConnMgrResource.strErrUnknownErr);
        }
    }
}
