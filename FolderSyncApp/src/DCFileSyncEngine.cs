/*
 * Synchronizes a local folder with a folder shared by a device, one way or both ways, using the
 * Microsoft Sync Framework file provider. DoSync or DoSyncPreview validates the configuration on
 * the caller's thread, then starts a new thread that picks a direction from the device
 * configuration. For that direction the thread detects changes on each replica and runs one or two
 * Upload-direction sessions from source to destination, reporting status and progress bands
 * through public delegates. Every pass shares one filter, one options set and one SyncStatus
 * object. _agentLocker guards the running orchestrator and the Cancelling state, so CancelSync on
 * another thread can stop the current session or the next step.
 */
using System;
using Microsoft.Synchronization.Files;
using Microsoft.Synchronization;
using System.Windows.Forms;
using System.IO;
using System.Threading;


namespace Pritebex.FolderSyncApp
{
    public class DCFileSyncEngine
    {
        /// <summary>
        /// Set only through SyncDirection and read by ExcludeSubFolders and the working thread's
        /// switch. Each run reloads it from the device configuration before either of them uses it.
        /// </summary>
        private DCFileSycDirection _syncDirection;
        /// <summary>
        /// Provider options shared by every FileSyncProvider created here. File contents are
        /// compared during change detection, and deleted, overwritten and conflict-losing files go
        /// to the recycle bin instead of being removed for good.
        /// </summary>
        private FileSyncOptions _options = FileSyncOptions.CompareFileStreams |
                                          FileSyncOptions.RecycleDeletedFiles |
                                          FileSyncOptions.RecyclePreviousFileOnUpdates |
                                          FileSyncOptions.RecycleConflictLoserFiles;
        /// <summary>
        /// One filter instance is passed to every provider in every run. The property setters and
        /// Add* methods change it in place and nothing resets it, so name includes and excludes
        /// build up across calls.
        /// </summary>
        private FileSyncScopeFilter _filter = new FileSyncScopeFilter();
        /// <summary>
        /// Grows with each applied or skipped change formatted by the handlers below. Nothing in
        /// this class clears it.
        /// </summary>
        private string _operationLog = "";
        /// <summary>
        /// Gets one summary block appended after each one-way pass that completes. Nothing in this
        /// class clears it.
        /// </summary>
        private string _statisticsLog = "";

        /// <summary>
        /// Non-null from the moment a session is set up until Synchronize returns normally.
        /// CancelSync reads it under _agentLocker to cancel a running session.
        /// </summary>
        private SyncOrchestrator _agent;
        
        //UI references
        private UIDCDevice _device;
        
        //Event for back UI
        public EventHandler<AppliedChangeEventArgs> AppliedChangeEventLocalHandler;
        /// <summary>
        /// These are public delegate fields, not events. Each one is null-checked before it is
        /// called, and it is called on the working thread, not the UI thread.
        /// </summary>
        public EventHandler<SkippedChangeEventArgs> SkippedChangeEventLocalHandler;
        public EventHandler<AppliedChangeEventArgs> AppliedChangeEventRemoteHandler;
        public EventHandler<SkippedChangeEventArgs> SkippedChangeEventRemoteHandler;
        /// <summary>
        /// Receives every UpdateStatus call: the operation, whether it is a main status, and a
        /// message that may be empty.
        /// </summary>
        public SyncStateChange SyncStateChangeEventHandler;
        /// <summary>
        /// Receives a progress value, either the band base from CallSessionProcessUpdate or the
        /// mapped session progress from OnSessionProcess.
        /// </summary>
        public SessionProcessChange SessionProcessChangeHandler;
        /// <summary>
        /// Called with the statistics of the remote-to-local pass, once that pass returns a
        /// non-null result.
        /// </summary>
        public SyncReport SyncOperationStatisticsLocalHandler;
        public SyncReport SyncOperationStatisticsRemoteHandler;

        /// <summary>
        /// Serializes the working thread's check of Cancelling and its creation or clearing of
        /// _agent against CancelSync, so a cancel cannot fall between the check and the session
        /// start.
        /// </summary>
        private object _agentLocker = "AgentLocker";

        /// <summary>
        /// Shared by the caller's thread, the working thread and CancelSync. It holds the state,
        /// the current progress band, the last detail status and the change logs.
        /// </summary>
        private SyncStatus _syncStatus;
        public SyncStatus Status
        {
            get
            {
                return _syncStatus;
            }
        }
        /// <summary>
        /// The same device is handed to SyncStatus, so both start with one shared reference.
        /// </summary>
        public DCFileSyncEngine(UIDCDevice device)
        {
            _syncStatus = new SyncStatus(device);
            _device = device;
        }
        /// <summary>
        /// Write-only. It also retargets the existing SyncStatus, so status and engine keep
        /// pointing at the same device.
        /// </summary>
        public UIDCDevice Device
        {
            set
            {
                _device = value;
                if (_syncStatus != null)
                {
                    _syncStatus.Device = value;
                }
            }
        }
        /// <summary>
        /// Returns true when selPath already exists, when Connect succeeds, or when a connection
        /// already exists. It returns false silently when the user cancels, and shows an error box
        /// and returns false for any other error code.
        /// </summary>
        public static bool PreConnect(string root, string selPath)
        {
            if (!Directory.Exists(selPath))
            {
                ErrorCodes result = ConnectFolder.Connect(selPath);
                if (result == ErrorCodes.ERROR_CANCELLED)
                {
                    return false;
                }
                if ((result != ErrorCodes.NO_ERROR) &&
                    (result != ErrorCodes.ERROR_CONNECTION_EXISTS))
                {
                    MessageBox.Show(ConnMgrResource.strErrFailedToConnect, DCHelpRes.strErrTitle, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Checks only that the device and its configuration are present and that both folder names
        /// differ from the empty string. Whether the folders exist is checked later, on the working
        /// thread.
        /// </summary>
        private FileSyncResult Validate()
        {
            if ((_device == null) ||
                (_device.FileSyncCfg == null) ||
                (_device.FileSyncCfg._localFolderToSyncWith == "") ||
                (_device.FileSyncCfg._remoteFolderForSync == ""))
            {
                return FileSyncResult.ConfigurationError;
            }
            return FileSyncResult.OK;
        }
        /// <summary>
        /// Marks the status Syncing and raises SyncButtonPushed before validating, so the UI sees
        /// the attempt even when the configuration is bad. On ConfigurationError it returns the
        /// state to Idle and returns that result. Otherwise it returns OK at once, and the outcome
        /// arrives only through the handlers.
        /// </summary>
        public FileSyncResult DoSync(bool auto)
        {
            _syncStatus.Init(auto);
            _syncStatus.State = FileSyncState.Syncing;
            UpdateStatus(FileSyncOperation.SyncButtonPushed, true);

            FileSyncResult result = Validate();
            if (result != FileSyncResult.OK)
            {
                UpdateStatus(FileSyncOperation.Failed, true, ConnMgrResource.strErrConfigure);
                _syncStatus.State = FileSyncState.Idle;
                return result;
            }

            // A new Thread is a foreground thread by default, so the process stays alive until the
            // pass ends.
            Thread thread = new Thread(new ThreadStart(DoSyncInWorkingThread));
            thread.Start();
            return FileSyncResult.OK;
        }
        /// <summary>
        /// Same flow as DoSync with the Previewing state. The status is always initialized as not
        /// automatic.
        /// </summary>
        public FileSyncResult DoSyncPreview()
        {
            _syncStatus.Init(false);
            _syncStatus.State = FileSyncState.Previewing;

            UpdateStatus(FileSyncOperation.PreviewButtonPushed, true);

            FileSyncResult result = Validate();
            if (result != FileSyncResult.OK)
            {
                UpdateStatus(FileSyncOperation.Failed, true, ConnMgrResource.strErrConfigure);
                _syncStatus.State = FileSyncState.Idle;
                return result;
            }

            Thread thread = new Thread(new ThreadStart(DoSyncPreviewInWorkingThread));
            thread.Start();
            return FileSyncResult.OK;
        }
        #region properties
        public string OperationLog
        {
            get
            {
                return _operationLog;
            }
        }
        /// <summary>
        /// Exposes the statistics text built by LogStatisticsInfo.
        /// </summary>
        public string StaticsLog
        {
            get
            {
                return _statisticsLog;
            }
        }
        #endregion
        /// <summary>
        /// Setting true adds Hidden to the exclude mask. Setting false clears only that bit, so
        /// other excluded attributes stay.
        /// </summary>
        private bool ExcludeHideFile
        {
            set
            {
                if (value == true)
                {
                    _filter.AttributeExcludeMask |= FileAttributes.Hidden;
                }
                else
                {
                    _filter.AttributeExcludeMask &= ~FileAttributes.Hidden;
                }
            }
        }
        /// <summary>
        /// Works on the System bit in the same way ExcludeHideFile works on the Hidden bit.
        /// </summary>
        private bool ExcludeSystemFile
        {
            set
            {
                if (value == true)
                {
                    _filter.AttributeExcludeMask |= FileAttributes.System;
                }
                else
                {
                    _filter.AttributeExcludeMask &= ~FileAttributes.System;
                }
            }
        }
        /// <summary>
        /// Always clears the subdirectory excludes first. When true, it excludes by name every
        /// immediate subfolder of each replica that the current direction reads, so only root-level
        /// files take part. For example, Fully with remote subfolders A and B and local subfolders
        /// B and C adds A, B, B and C. _syncDirection must already be set, and a missing folder
        /// makes GetDirectories throw into the caller.
        /// </summary>
        private bool ExcludeSubFolders
        {
            set
            {
                _filter.SubdirectoryExcludes.Clear();

                if (value == true)
                {
                    if ((_syncDirection == DCFileSycDirection.Fully) ||
                         (_syncDirection == DCFileSycDirection.UpdateLocal))
                    {
                        // Built without a trailing separator. GetDirectories returns full paths,
                        // and only the last segment is kept as the exclude name.
                        string remoteFolder = "\\\\" + _device.DeviceName + "\\" + _device.FileSyncCfg._remoteFolderForSync;
                        string[] remoteSubDirs = Directory.GetDirectories(remoteFolder);
                        foreach (string rsf in remoteSubDirs)
                        {
                            _filter.SubdirectoryExcludes.Add(Path.GetFileName(rsf));
                        }
                    }
                    if ((_syncDirection == DCFileSycDirection.Fully) ||
                         (_syncDirection == DCFileSycDirection.UpdateRemote))
                    {
                        string[] locSubDirs = Directory.GetDirectories(_device.FileSyncCfg._localFolderToSyncWith);
                        foreach (string lsf in locSubDirs)
                        {
                            _filter.SubdirectoryExcludes.Add(Path.GetFileName(lsf));
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Write-only. The working thread also assigns it from the configuration at the start of
        /// each run.
        /// </summary>
        public DCFileSycDirection SyncDirection
        {
            set
            {
                _syncDirection = value;
            }
        }
        /// <summary>
        /// ORs the attribute into the exclude mask, so repeated calls build up.
        /// </summary>
        public void AddExcludeFileType(FileAttributes attr)
        {
            _filter.AttributeExcludeMask |= attr;
        }
        /// <summary>
        /// Adds a file-name include pattern and resets the attribute exclude mask to zero, which
        /// drops any attribute excludes set earlier. In a run, the Hidden and System setters on the
        /// working thread set their bits again afterwards when configured.
        /// </summary>
        public void AddIncludeFilter(string filter)
        {
            _filter.FileNameIncludes.Add(filter);
            _filter.AttributeExcludeMask = (FileAttributes)0;
        }
        /// <summary>
        /// Adds a file-name exclude pattern to the shared filter. Patterns build up because the
        /// filter is never reset.
        /// </summary>
        public void AddExcludeFilter(string filter)
        {
            _filter.FileNameExcludes.Add(filter);
        }
        /// <summary>
        /// Thread entry for a real sync. Init() resets the status after the pass, whatever the
        /// outcome.
        /// </summary>
        public void DoSyncInWorkingThread()
        {
            DoSyncOrPreviewInWorkingThread(false);
            _syncStatus.Init();
        }
        /// <summary>
        /// Thread entry for a preview. The providers run in PreviewMode, and the status is reset in
        /// the same way afterwards.
        /// </summary>
        public void DoSyncPreviewInWorkingThread()
        {
            DoSyncOrPreviewInWorkingThread(true);
            _syncStatus.Init();
        }
        /// <summary>
        /// Runs one whole pass on the working thread. It checks both folders, loads the settings,
        /// then works through the steps of the configured direction. Each step is skipped once a
        /// cancel is seen, and any exception that escapes is reported as Failed.
        /// </summary>
        public void DoSyncOrPreviewInWorkingThread(bool preview)
        {
            try
            {
                UpdateStatus(FileSyncOperation.Start, true);

                string localHost = _device.FileSyncCfg._localFolderToSyncWith;
                // UNC path with a trailing backslash. For example, device DEV1 and folder Share
                // give \\DEV1\Share\.
                string remoteHost = @"\\" + _device.DeviceName + @"\" + _device.FileSyncCfg._remoteFolderForSync + @"\";
                string foundRemotePath;
                // Failures found here are both reported and saved through SaveAll, with the reason
                // after the failed text.
                if (!Directory.Exists(localHost))
                {
                    UpdateStatus(FileSyncOperation.Failed, true, ConnMgrResource.strErrLocalFolderNotAccess);
                    _syncStatus.SaveAll(ConnMgrResource.strFailed + ":" + ConnMgrResource.strErrLocalFolderNotAccess);
                    return;
                }
                foundRemotePath = "";
                // The remote folder is checked by the device's name, IP address and MAC. An
                // unreachable folder ends the pass, reported and saved like the local check.
                if (!Tools.IsRemoteDirExists(_device.APIName, _device.APIIpAddress, _device.APIMac, _device.FileSyncCfg._remoteFolderForSync, out foundRemotePath))
                {
                    UpdateStatus(FileSyncOperation.Failed, true, ConnMgrResource.strErrRemoteFolderNotAccessable);
                    _syncStatus.SaveAll(ConnMgrResource.strFailed + ":" + ConnMgrResource.strErrRemoteFolderNotAccessable);
                    return;
                }

                // The direction must be assigned before ExcludeSubFolders runs, because that
                // setter reads it to pick which replicas to list.
                SyncDirection = _device.FileSyncCfg._folderSyncAction;

                // The one configuration flag drives both the Hidden and the System exclusion.
                ExcludeHideFile = _device.FileSyncCfg._excludeHiddenSystemFile;
                ExcludeSubFolders = _device.FileSyncCfg._excludeSubFolder;
                ExcludeSystemFile = _device.FileSyncCfg._excludeHiddenSystemFile;

                SyncOperationStatistics stats = null;
                // Progress is split into bands by base and span. Fully uses 0–10 for local
                // detection, 10–20 for remote detection, 20–60 for local-to-remote and 60–100 for
                // remote-to-local. The one-way cases use 0–20 for detection and 20–100 for the
                // session.
                switch (_syncDirection)
                {
                    case DCFileSycDirection.Fully:
                        {
                            CallSessionProcessUpdate(0, 10);
                            UpdateStatus(FileSyncOperation.DetectingLocal, false);
                            // A false result means either a cancel or a logged exception. Failed
                            // is reported only when no cancel is in progress, because CancelSync
                            // has already saved the Cancelled status.
                            if (!DetectChangesOnFileSystemReplica(localHost, preview))
                            {
                                if (_syncStatus.State != FileSyncState.Cancelling)
                                {
                                    UpdateStatus(FileSyncOperation.Failed, true, ConnMgrResource.strErrUnknownErr);
                                }
                                return;
                            }
                            CallSessionProcessUpdate(10, 10);
                            UpdateStatus(FileSyncOperation.DetectingRemote, false);
                            if (!DetectChangesOnFileSystemReplica(remoteHost, preview))
                            {
                                if (_syncStatus.State != FileSyncState.Cancelling)
                                {
                                    UpdateStatus(FileSyncOperation.Failed, true, ConnMgrResource.strErrDetectRemote);
                                }
                                return;
                            }
                            CallSessionProcessUpdate(20, 40);
                            UpdateStatus(FileSyncOperation.UpdateRemote, true);
                            UpdateStatus(FileSyncOperation.StartUpdateRemote, false);
                            // The local-to-remote pass runs first. Its applied and skipped changes
                            // go to the Remote handlers because updateLocal is false.
                            stats = SyncFileSystemReplicasOneWay(localHost, remoteHost, preview, false);
                            if (stats == null)
                            {
                                if (_syncStatus.State != FileSyncState.Cancelling)
                                {
                                    UpdateStatus(FileSyncOperation.Failed, true, ConnMgrResource.strErrUnknownErr);
                                }
                                return;
                            }
                            if (SyncOperationStatisticsRemoteHandler != null)
                            {
                                SyncOperationStatisticsRemoteHandler(stats);
                            }
                            CallSessionProcessUpdate(60, 40);
                            UpdateStatus(FileSyncOperation.UpdateLocal, true);
                            UpdateStatus(FileSyncOperation.StartUpdateLocal, false);
                            // The second pass runs remote-to-local with updateLocal true, so
                            // destination events go to the Local handlers. A cancel issued between
                            // the passes stops it before it starts.
                            stats = SyncFileSystemReplicasOneWay(remoteHost, localHost, preview, true);
                            if (stats == null)
                            {
                                if (_syncStatus.State != FileSyncState.Cancelling)
                                {
                                    UpdateStatus(FileSyncOperation.Failed, true, ConnMgrResource.strErrDetectRemote);
                                }
                                return;
                            }
                            if (SyncOperationStatisticsLocalHandler != null)
                            {
                                SyncOperationStatisticsLocalHandler(stats);
                            }
                            // Reports the full 100 with a zero-width band once both passes are
                            // done.
                            CallSessionProcessUpdate(100, 0);
                        }
                        break;
                    // One-way push: only the local replica is scanned, then one session copies
                    // local changes to the remote share.
                    case DCFileSycDirection.UpdateRemote:
                        {
                            CallSessionProcessUpdate(0, 20);
                            UpdateStatus(FileSyncOperation.DetectingLocal, false);
                            if (!DetectChangesOnFileSystemReplica(localHost, preview))
                            {
                                if (_syncStatus.State != FileSyncState.Cancelling)
                                {
                                    UpdateStatus(FileSyncOperation.Failed, true, ConnMgrResource.strErrUnknownErr);
                                }
                                return;
                            }
                            CallSessionProcessUpdate(20, 80);
                            UpdateStatus(FileSyncOperation.UpdateRemote, false);
                            stats = SyncFileSystemReplicasOneWay(localHost, remoteHost, preview, false);
                            if (stats == null)
                            {
                                if (_syncStatus.State != FileSyncState.Cancelling)
                                {
                                    UpdateStatus(FileSyncOperation.Failed, true, ConnMgrResource.strErrUnknownErr);
                                }
                                return;
                            }
                            if (SyncOperationStatisticsRemoteHandler != null)
                            {
                                SyncOperationStatisticsRemoteHandler(stats);
                            }
                            CallSessionProcessUpdate(100, 0);
                        }
                        break;
                    // One-way pull: only the remote replica is scanned, then one session copies
                    // remote changes into the local folder.
                    case DCFileSycDirection.UpdateLocal:
                        {
                            CallSessionProcessUpdate(0, 20);
                            UpdateStatus(FileSyncOperation.DetectingRemote, false);
                            if (!DetectChangesOnFileSystemReplica(remoteHost, preview))
                            {
                                if (_syncStatus.State != FileSyncState.Cancelling)
                                {
                                    UpdateStatus(FileSyncOperation.Failed, true, ConnMgrResource.strErrUnknownErr);
                                }
                                return;
                            }
                            CallSessionProcessUpdate(20, 80);
                            UpdateStatus(FileSyncOperation.UpdateLocal, false);
                            stats = SyncFileSystemReplicasOneWay(remoteHost, localHost, preview, true);
                            if (stats == null)
                            {
                                if (_syncStatus.State != FileSyncState.Cancelling)
                                {
                                    UpdateStatus(FileSyncOperation.Failed, true, ConnMgrResource.strErrUnknownErr);
                                }
                                return;
                            }
                            if (SyncOperationStatisticsLocalHandler != null)
                            {
                                SyncOperationStatisticsLocalHandler(stats);
                            }
                            CallSessionProcessUpdate(100, 0);
                        }
                        break;
                    // An unknown direction ends the pass without reporting Complete or saving any
                    // status.
                    default:
                        return;
                }
                // The detail status is set back to Init before Complete is raised and the final
                // result is saved.
                UpdateStatus(FileSyncOperation.Init, false);
                UpdateStatus(FileSyncOperation.Complete, true);
                _syncStatus.SaveAll(ConnMgrResource.strComplete);
            }
            catch
            {
                // Catches exceptions from the steps above that are not handled deeper, such as
                // GetDirectories inside ExcludeSubFolders. They are reported as Failed with no
                // message.
                AthTrace.Debug("Exception on DoSyncOrPreviewInWorkingThread");
                UpdateStatus(FileSyncOperation.Failed, true);
                _syncStatus.SaveAll("Failed");
            }
        }
        /// <summary>
        /// Returns false without work once a cancel is pending. Otherwise it scans one replica with
        /// a provider built from the shared filter and options, in the requested preview mode. Any
        /// exception is logged and turned into false, and the provider is disposed on every path
        /// through the finally block.
        /// </summary>
        private bool DetectChangesOnFileSystemReplica(string replicaRootPath, bool preview)
        {
            FileSyncProvider fileProvider = null;

            try
            {
                lock (_agentLocker)
                {
                    if (_syncStatus.State == FileSyncState.Cancelling)
                    {
                        return false;
                    }
                }
                fileProvider = new FileSyncProvider(replicaRootPath, _filter, _options);
                fileProvider.PreviewMode = preview;
                fileProvider.DetectChanges();
            }
            catch (Exception e)
            {
                AthTrace.Error(LogCategory.Fatal, AthErr.UIExcFileSyncDetectChanges, "Exception on DetectChangesOnFileSystemReplica", e);
                return false;
            }
            finally
            {
                if (fileProvider != null)
                {
                    fileProvider.Dispose();
                }
            }
            return true;
        }
        #region Event handlers
        /// <summary>
        /// Attached to the destination provider when the destination is the local folder. It
        /// records the change in SyncStatus as local and then forwards it. Errors from either step
        /// are logged and swallowed here rather than left to escape from the provider's event.
        /// </summary>
        private void OnAppliedChangeLocal(object sender, AppliedChangeEventArgs args)
        {
            try
            {
                _syncStatus.LogApplied(args, true);

                if (AppliedChangeEventLocalHandler != null)
                {
                    AppliedChangeEventLocalHandler(sender, args);
                }
            }
            catch (System.Exception e)
            {
                AthTrace.Error("Exception in OnAppliedChangeLocal", e);
            }
        }
        /// <summary>
        /// Counterpart for a remote destination. The change is logged with the local flag false
        /// before it is forwarded.
        /// </summary>
        private void OnAppliedChangeRemote(object sender, AppliedChangeEventArgs args)
        {
            try
            {
                _syncStatus.LogApplied(args, false);
                if (AppliedChangeEventRemoteHandler != null)
                {
                    AppliedChangeEventRemoteHandler(sender, args);
                }
            }
            catch (System.Exception e)
            {
                AthTrace.Error("Exception in OnAppliedChangeRemote", e);
            }
        }
        /// <summary>
        /// Records a skipped change as local, then forwards it. Exceptions are logged and swallowed
        /// in the same way.
        /// </summary>
        private void OnSkippedChangeLocal(object sender, SkippedChangeEventArgs args)
        {
            try
            {
                _syncStatus.LogSkippied(args, true);
                if (SkippedChangeEventLocalHandler != null)
                {
                    SkippedChangeEventLocalHandler(sender, args);
                }
            }
            catch (System.Exception e)
            {
                AthTrace.Error("Exception in OnSkippedChangeLocal", e);
            }
        }
        /// <summary>
        /// Records a skipped change as remote, then forwards it. Exceptions are logged and
        /// swallowed in the same way.
        /// </summary>
        private void OnSkippedChangeRemote(object sender, SkippedChangeEventArgs args)
        {
            try
            {
                _syncStatus.LogSkippied(args, false);
                if (SkippedChangeEventRemoteHandler != null)
                {
                    SkippedChangeEventRemoteHandler(sender, args);
                }
            }
            catch (System.Exception e)
            {
                AthTrace.Error("Exception in OnSkippedChangeRemote", e);
            }
        }

        /// <summary>
        /// The orchestrator's work counters are cast to int, and GetCurrent maps them into the band
        /// set by the last CallSessionProcessUpdate. The mapping runs only when a progress handler
        /// is attached.
        /// </summary>
        private void OnSessionProcess(object sender, SyncStagedProgressEventArgs args)
        {
            if (SessionProcessChangeHandler != null)
            {
                int progress = (int)args.CompletedWork;
                int totalWork = (int)args.TotalWork;

                progress = _syncStatus.GetCurrent(progress, totalWork);

                SessionProcessChangeHandler(progress);
            }
        }
        /// <summary>
        /// Stores the band for later session callbacks and reports its base at once. For example,
        /// (60, 40) reports 60 when the remote-to-local pass of a Fully run begins.
        /// </summary>
        private void CallSessionProcessUpdate(int cBase, int secPercent)
        {
            _syncStatus.SetCurrentBase(cBase, secPercent);
            if (SessionProcessChangeHandler != null)
            {
                SessionProcessChangeHandler(cBase);
            }
        }
        #endregion
        /// <summary>
        /// Each entry has the form ChangeType:old path, five spaces, new path, then a newline.
        /// </summary>
        private void AddOneOperationLog(AppliedChangeEventArgs args)
        {
            _operationLog += args.ChangeType.ToString() +
                ":" + args.OldFilePath + "     " + args.NewFilePath;
            _operationLog += "\n";
        }
        private void OnAppliedChange(object sender, AppliedChangeEventArgs args)
        {
            AddOneOperationLog(args);
        }
        /// <summary>
        /// Uses the upper-case change type and the current path, falling back to the new path when
        /// the current path is null or empty. An exception message, if any, is appended in
        /// brackets.
        /// </summary>
        private void OnSkippedChange(object sender, SkippedChangeEventArgs args)
        {
            _operationLog += args.ChangeType.ToString().ToUpper() + ": " +
                (string.IsNullOrEmpty(args.CurrentFilePath)?args.NewFilePath:args.CurrentFilePath) +
                ConnMgrResource.strDuetoerror;
            if (args.Exception != null)
            {
                _operationLog += "[" + args.Exception.Message + "]";
            }
        }
        /// <summary>
        /// Builds source and destination providers from the shared filter and options. It routes
        /// destination events to the Local or Remote handlers depending on updateLocal, then runs
        /// one session with source as LocalProvider and destination as RemoteProvider in Upload
        /// direction, so changes flow from source to destination only. It returns the session
        /// statistics, or null on cancel or on a logged exception, and always disposes both
        /// providers.
        /// </summary>
        private SyncOperationStatistics SyncFileSystemReplicasOneWay(string sourceReplicaRootPath, string destinationReplicaRootPath, bool preview, bool updateLocal)
        {
            FileSyncProvider sourceProvider = null;
            FileSyncProvider destinationProvider = null;
            SyncOperationStatistics perSyncStats;

            try
            {
                lock(_agentLocker)
                {
                    if (_syncStatus.State == FileSyncState.Cancelling)
                    {
                        return null;
                    }
                }
                
                sourceProvider = new FileSyncProvider(sourceReplicaRootPath, _filter, _options);
                destinationProvider = new FileSyncProvider(destinationReplicaRootPath, _filter, _options);
                sourceProvider.PreviewMode = preview;
                destinationProvider.PreviewMode = preview;

                if (updateLocal)
                {
                    destinationProvider.AppliedChange += new EventHandler<AppliedChangeEventArgs>(OnAppliedChangeLocal);
                    destinationProvider.SkippedChange += new EventHandler<SkippedChangeEventArgs>(OnSkippedChangeLocal);
                }
                else
                {
                    destinationProvider.AppliedChange += new EventHandler<AppliedChangeEventArgs>(OnAppliedChangeRemote);
                    destinationProvider.SkippedChange += new EventHandler<SkippedChangeEventArgs>(OnSkippedChangeRemote);
                }
                // Cancel is checked again under the lock that also publishes _agent. Otherwise a
                // cancel made while the providers were being built could arrive before any agent
                // existed and be missed.
                lock(_agentLocker)
                {
                    if (_syncStatus.State == FileSyncState.Cancelling)
                    {
                        return null;
                    }
                    _agent = new SyncOrchestrator();
                    _agent.SessionProgress += new EventHandler<SyncStagedProgressEventArgs>(OnSessionProcess);
                    _agent.LocalProvider = sourceProvider;
                    _agent.RemoteProvider = destinationProvider;
                    _agent.Direction = SyncDirectionOrder.Upload;
                }
                // Runs outside the lock so that CancelSync can take the lock and call Cancel while
                // the session is running.
                perSyncStats = _agent.Synchronize();
                // Clearing the agent under the lock means a later CancelSync cannot target a
                // session that has already finished.
                lock (_agentLocker)
                {
                    _agent = null;
                }

                // Only a session that completes adds to the statistics log.
                LogStatisticsInfo(sourceReplicaRootPath, destinationReplicaRootPath, perSyncStats);

                return perSyncStats;
            }
            catch (System.Exception e)
            {
                AthTrace.Error(LogCategory.Fatal, AthErr.UIExcFileSyncSync, "Exception on SyncFileSystemReplicasOneWay", e);
            }
            finally
            {
                if (sourceProvider != null)
                {
                    sourceProvider.Dispose();
                }
                if (destinationProvider != null)
                {
                    destinationProvider.Dispose();
                }
            }
            return null;
        }
        /// <summary>
        /// Under the lock, it cancels a session only while the orchestrator reports an uploading or
        /// downloading state. The state is set to Cancelling before Cancel, so the working thread's
        /// null result is not reported as Failed. When that branch ran, the state is already
        /// Cancelling and the second check below does nothing.
        /// </summary>
        public void CancelSync()
        {
            lock (_agentLocker)
            {
                if (_agent != null)
                {
                    try
                    {
                        if ((_agent.State == SyncOrchestratorState.Downloading) ||
                           (_agent.State == SyncOrchestratorState.Uploading) ||
                           (_agent.State == SyncOrchestratorState.UploadingAndDownloading))
                        {
                            // Setting this before calling Cancel means every later cancel check on
                            // the working thread sees it.
                            _syncStatus.State = FileSyncState.Cancelling;

                            _agent.Cancel();

                            _syncStatus.SaveAll(ConnMgrResource.strCancelled);
                        }
                    }
                    catch (Exception e)
                    {
                        AthTrace.Error(LogCategory.None, AthErr.UIExcFileSyncCancel, "Exception on CancelSync", e);
                    }
                }
                if ((_syncStatus.State == FileSyncState.Syncing) ||
                    (_syncStatus.State == FileSyncState.Previewing))
                {
                    // No session is running (changes are being detected, or between passes); the
                    // working thread sees Cancelling before its next step and stops there.
                    _syncStatus.State = FileSyncState.Cancelling;
                    _syncStatus.SaveAll(ConnMgrResource.strCancelled);
                }
            }
        }
        /// <summary>
        /// Appends a six-line block: summary title, source, destination, applied, failed and total.
        /// Upload counters are used because every session here runs in Upload direction, from
        /// source to destination.
        /// </summary>
        private void LogStatisticsInfo(string source, string dest, SyncOperationStatistics stats)
        {
            _statisticsLog = _statisticsLog + "\n" + ConnMgrResource.strfileSyncSum;

            _statisticsLog = _statisticsLog + "\n" + ConnMgrResource.strSource + source;
            _statisticsLog = _statisticsLog + "\n" + ConnMgrResource.strDest + dest;
            _statisticsLog = _statisticsLog + "\n" + ConnMgrResource.StrSuccess + stats.UploadChangesApplied;
            _statisticsLog = _statisticsLog + "\n" + ConnMgrResource.strFailed + ":" + stats.UploadChangesFailed;
            _statisticsLog = _statisticsLog + "\n" + ConnMgrResource.strUpdate + ":" + stats.UploadChangesTotal;
        }
        /// <summary>
        /// Non-main statuses are also stored as the last detail status. Every status, main or not,
        /// is forwarded to the state handler.
        /// </summary>
        private void UpdateStatus(FileSyncOperation status, bool mainStatus, string msg)
        {
            if (mainStatus == false)
            {
                _syncStatus.LastDetailStatus = status;
            }
            if (SyncStateChangeEventHandler != null)
            {
                SyncStateChangeEventHandler(status, mainStatus, msg);
            }
        }
        /// <summary>
        /// Same as the overload above, but forwards an empty message.
        /// </summary>
        private void UpdateStatus(FileSyncOperation status, bool mainStatus)
        {
            if (mainStatus == false)
            {
                _syncStatus.LastDetailStatus = status;
            }
            if (SyncStateChangeEventHandler != null)
            {
                SyncStateChangeEventHandler(status, mainStatus, "");
            }
        }
    }
}
