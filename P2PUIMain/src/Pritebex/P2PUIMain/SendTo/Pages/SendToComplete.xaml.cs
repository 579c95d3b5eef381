/*
 * Final wizard page that connects to the destination device and copies files on a background
 * worker, then lists each file's result. Loading the page takes the shared DCFTManager instance,
 * shows the source and destination paths and starts the worker. DoWork connects and calls
 * CopyFiles, and every status text and per-file result comes back through ReportProgress so
 * ProgressChanged can update the controls and StatusCollection on the UI thread. On completion an
 * exception is shown in the status line, or else the parent window closes when CloseAfterTransfer
 * is set. Becoming visible reconfigures the parent wizard's buttons and instruction text.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;

namespace Pritebex.P2PUIMain.SendTo.Pages
{
    public partial class SendToComplete : SendToWizardPage
    {
        /// <summary>
        /// Set from DCFTManager.Instance on load; DoWork and both worker handlers read it, so it
        /// must be assigned before the worker starts.
        /// </summary>
        private DCFTManager _ftMngr;
        private BackgroundWorker _worker;
        /// <summary>
        /// Rows for display; only ProgressChanged adds to it, one row per FT_EVENT_POSTTRANSFER
        /// event, so changes happen on the UI thread.
        /// </summary>
        private ObservableCollection<FileTransferStatus> _statusCollection = new ObservableCollection<FileTransferStatus>();

        /// <summary>
        /// Maps transfer error codes to user-facing text; a code absent here is shown as "Unknown
        /// Error".
        /// </summary>
        private Dictionary<DCFTManager.DE_Error, string> _errorMapping = new Dictionary<DCFTManager.DE_Error, string>();

        public ObservableCollection<FileTransferStatus> StatusCollection
        {
            get { return _statusCollection; }
        }

        public SendToComplete()
        {
            InitErrorCodes();
            InitializeComponent();
        }

        private void InitErrorCodes()
        {
            // Dictionary.Add throws on a duplicate key, so a second call returns early instead of
            // failing.
            if (_errorMapping.Count > 0)
                return;

            _errorMapping.Add(DCFTManager.DE_Error.DE_SUCCESS, "Success");
            _errorMapping.Add(DCFTManager.DE_Error.DE_ACCESSDENIEDSRC, "Security settings denied access to the source.");
            _errorMapping.Add(DCFTManager.DE_Error.DE_DEST_IS_CDRECORD, "The destination is a writable CD-ROM, possibly unformatted.");
            _errorMapping.Add(DCFTManager.DE_Error.DE_DEST_IS_CDROM, "The destination is a read-only CD-ROM, possibly unformatted.");
            _errorMapping.Add(DCFTManager.DE_Error.DE_DEST_IS_DVD, "The destination is a read-only DVD, possibly unformatted.");
            _errorMapping.Add(DCFTManager.DE_Error.DE_DESTSAMETREE, "The source and destination have the same parent folder.");
            _errorMapping.Add(DCFTManager.DE_Error.DE_DESTSUBTREE, "The destination is a subtree of the source.");
            _errorMapping.Add(DCFTManager.DE_Error.DE_ERROR_MAX, "MAX_PATH was exceeded during the operation.");
            _errorMapping.Add(DCFTManager.DE_Error.DE_ERROR_UNKNOWN, "An unknown error occurred.");
            _errorMapping.Add(DCFTManager.DE_Error.DE_FILE_TOO_LARGE, "The file is too large for the destination media or file system.");
            _errorMapping.Add(DCFTManager.DE_Error.DE_FILEDESTISFLD, "The destination path is an existing folder.");
            _errorMapping.Add(DCFTManager.DE_Error.DE_FILENAMETOOLONG, "The name of the file exceeds MAX_PATH.");
            _errorMapping.Add(DCFTManager.DE_Error.DE_FLDDESTISFILE, "The destination path is an existing file.");
            _errorMapping.Add(DCFTManager.DE_Error.DE_INVALIDFILES, "The path in the source or destination or both was invalid.");
            _errorMapping.Add(DCFTManager.DE_Error.DE_MANYSRC1DEST, "Multiple file paths as source, but only one destination file path.");
            _errorMapping.Add(DCFTManager.DE_Error.DE_OPCANCELLED, "The operation was cancelled by the user, or silently cancelled.");
            _errorMapping.Add(DCFTManager.DE_Error.DE_PATHTOODEEP, "The source or destination path exceeded MAX_PATH.");
            _errorMapping.Add(DCFTManager.DE_Error.DE_SAMEFILE, "The source and destination files are the same file.");
            _errorMapping.Add(DCFTManager.DE_Error.DE_SRC_IS_CDRECORD, "The source is a writable CD-ROM, possibly unformatted.");
            _errorMapping.Add(DCFTManager.DE_Error.DE_SRC_IS_CDROM, "The source is a read-only CD-ROM, possibly unformatted.");
            _errorMapping.Add(DCFTManager.DE_Error.DE_SRC_IS_DVD, "The source is a read-only DVD, possibly unformatted");
            _errorMapping.Add(DCFTManager.DE_Error.ERRORONDEST, "An unspecified error occurred on the destination.");
            _errorMapping.Add(DCFTManager.DE_Error.DE_ERROR_CANCEL, "User decided not to perform this operation.");
        }

        /// <summary>
        /// Chains to the parameterless constructor, so the error table and XAML exist before the
        /// parent window and visibility handler are set.
        /// </summary>
        public SendToComplete(SendToMain sendtoMain) : this()
        {
            ParentMainWindow = sendtoMain;
            this.IsVisibleChanged += new System.Windows.DependencyPropertyChangedEventHandler(SendTo_Complete_IsVisibleChanged);
        }

        private void SendTo_Complete_IsVisibleChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            // Acts only when the page turns visible: it blocks default forward navigation,
            // disables Back, hides Next and relabels Cancel as Finish.
            if (this.Visibility == System.Windows.Visibility.Visible)
            {
                SendToMain sendToMain = ParentMainWindow;

                if (sendToMain != null)
                {
                    sendToMain.Glyph = null;
                    sendToMain.BlockDefaultNextPage = true;
                    sendToMain.MainInstruction = "Connect to the device and transfer files";
                    sendToMain.BackButtonEnabledByUi = false;
                    sendToMain.NextBtnVisible = false;
                    sendToMain.CancelButtonCopy = "Finish";
                }
            }
        }

        private void InitWorker()
        {
            // A new worker per call; created on the UI thread from Loaded, so its ProgressChanged
            // and RunWorkerCompleted events are raised back on that thread.
            _worker = new BackgroundWorker();
            _worker.DoWork += new DoWorkEventHandler(ConnectAndTransfer_DoWork);
            _worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(ConnectAndTransfer_Completed);
            _worker.ProgressChanged += new ProgressChangedEventHandler(ConnectAndTransfer_ProgressChanged);
            // Without this, ReportProgress throws InvalidOperationException and DoWork would end
            // at its first status message.
            _worker.WorkerReportsProgress = true;
        }

        /// <summary>
        /// Runs on the UI thread after the transfer; a failure stays shown in the status line, else
        /// the window closes only when the transfer manager asks for it.
        /// </summary>
        private void ConnectAndTransfer_Completed(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                txtStatus.Text = "File transfer failed: " + e.Error.Message;
            }
            else if (_ftMngr.CloseAfterTransfer)
            {
                ParentMainWindow.Close();
            }
        }

        /// <summary>
        /// One row of the per-file result list: the raw file name and its mapped error text.
        /// </summary>
        public class FileTransferStatus
        {
            public string FileName { get; set; }
            public string TransferStatus { get; set; }
        }

        private void ConnectAndTransfer_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Every UserState is read as FileTransferEventArgs; the text sent by
            // UpdateProgressbarStatus arrives this way too.
            DCFTManager.FileTransferEventArgs args = e.UserState as DCFTManager.FileTransferEventArgs;

            switch (args.Type)
            {
                case DCFTManager.FileTransferEventType.FT_EVENT_POSTTRANSFER:

                    // Only per-file events move the bar, so the 0 sent with status messages never
                    // resets it; a post-transfer event with 50 sets Value to 50.
                    ftProgressBar.Value = e.ProgressPercentage;

                    // A code missing from _errorMapping gets the fallback text instead of a
                    // KeyNotFoundException from the indexer.
                    string transferStatus = _errorMapping.ContainsKey(args.Error) ? _errorMapping[args.Error] : "Unknown Error";
                    _statusCollection.Add(new FileTransferStatus() { FileName = args.RawFileName, TransferStatus = transferStatus });
                    break;

                case DCFTManager.FileTransferEventType.FT_EVENT_MESSAGE:

                    txtStatus.Text = args.Message;
                    break;
            }
        }

        private void ConnectAndTransfer_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on a thread-pool thread; the worker is handed on so CopyFiles can report
            // progress through it.
            BackgroundWorker worker = sender as BackgroundWorker;
            ConnectAndTransfer(worker, e);
        }

        private void ConnectAndTransfer(BackgroundWorker worker, DoWorkEventArgs e)
        {
            // Controls can't be touched from this thread, so status text goes through
            // ReportProgress.
            this.UpdateProgressbarStatus("Connecting to the device...");

            switch (ConnectFolder.Connect(DCFTManager.Instance.DestFolderPath))
            {
                case ErrorCodes.NO_ERROR:
                // An existing connection counts as success, so copying goes ahead for a
                // destination that is already connected.
                case ErrorCodes.ERROR_CONNECTION_EXISTS:
                
                    this.UpdateProgressbarStatus("Transfering files...");


                    _ftMngr.CopyFiles(worker);
                    // An exception from Connect or CopyFiles skips these messages and reaches the
                    // completed handler as e.Error.
                    this.UpdateProgressbarStatus("File transfer completed");
                    return;
            }

            // Any other connect result ends the work without copying, and the worker still
            // completes normally.
            this.UpdateProgressbarStatus("Unable to connect to the device");
        }

        private void UpdateProgressbarStatus(string status)
        {
            // Uses the _worker field rather than the DoWork argument, so InitWorker must have run
            // first.
            _worker.ReportProgress(0, new DCFTManager.FileTransferEventArgs(status));
        }

        private void SendTo_Complete_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // _ftMngr and _worker must both exist before RunWorkerAsync, since DoWork and its
            // handlers use them at once.
            _ftMngr = DCFTManager.Instance;

            InitWorker();

            txtFrom.Text = _ftMngr.SrcFolderPath;
            txtTo.Text = _ftMngr.DestFolderPath;

            _worker.RunWorkerAsync();
        }
    }

}
