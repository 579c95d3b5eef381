/*
 * Keeps the state and the counters of one device's preview or sync run for the engine and the
 * form: the applied and skipped changes per side, the progress of the current step and the last
 * status. SaveAll appends the run's summary and details to the device sync log.
 */
using System;
using System.IO;
using System.Text;
using Microsoft.Synchronization.Files;

namespace Pritebex.FolderSyncApp
{
    /// <summary>
    /// Only Init(bool), LogApplied, LogSkippied, SaveAll and GetRuntimeData take _locker; the State
    /// and LastDetailStatus setters, Init(), SetCurrentBase and GetCurrent write the run data
    /// without it.
    /// </summary>
    public class SyncStatus
    {
        private UIDCDevice _device;
        private SyncRunTimedata _data;
        /// <summary>
        /// Holds one line per applied or skipped change since the last Init(bool); SaveAll copies
        /// it into the sync log.
        /// </summary>
        private StringBuilder _details = new StringBuilder();
        /// <summary>
        /// Set when the object is built and reset by Init(bool); SaveAll reports it as the run's
        /// start time.
        /// </summary>
        private DateTime _startAt = DateTime.Now;
        /// <summary>
        /// Together with _sectionPercent, set by SetCurrentBase and read by GetCurrent to turn the
        /// current step's progress into an overall percent.
        /// </summary>
        private int _base;
        private int _sectionPercent;
        private object _locker = new object();

        public SyncStatus(UIDCDevice device)
        {
            _device = device;
        }

        public UIDCDevice Device
        {
            set { _device = value; }
        }

        public FileSyncState State
        {
            get { return _data._state; }
            set { _data._state = value; }
        }

        public bool AutoSync
        {
            get { return _data._isAuto; }
        }

        public FileSyncOperation LastDetailStatus
        {
            set { _data._lastDetailStatus = value; }
        }

        public SyncRunTimedata GetRuntimeData
        {
            get
            {
                lock (_locker)
                {
                    return _data;
                }
            }
        }

        /// <summary>
        /// Starts a new run: the counters, progress and details are cleared, the state is kept.
        /// </summary>
        public void Init(bool auto)
        {
            lock (_locker)
            {
                // The state is read before the data is replaced, so whatever the engine has
                // already set survives the reset.
                FileSyncState state = _data._state;
                _data = new SyncRunTimedata();
                _data._state = state;
                _data._isAuto = auto;
                // Setting the length to zero empties the builder for the new run while reusing it.
                _details.Length = 0;
                _startAt = DateTime.Now;
            }
        }

        /// <summary>
        /// Ends a run: the engine is ready for the next one, the run's counters stay readable.
        /// </summary>
        public void Init()
        {
            _data._state = FileSyncState.Idle;
        }

        public void LogApplied(AppliedChangeEventArgs args, bool isLocal)
        {
            lock (_locker)
            {
                string op;
                // Any change type other than Create, Delete or Rename is counted as an update.
                switch (args.ChangeType)
                {
                    case ChangeType.Create:
                        op = ConnMgrResource.strCreate;
                        if (isLocal) _data._localCreated++; else _data._remoteCreated++;
                        break;
                    case ChangeType.Delete:
                        op = ConnMgrResource.strDelete;
                        if (isLocal) _data._localDeleted++; else _data._remoteDeleted++;
                        break;
                    case ChangeType.Rename:
                        op = ConnMgrResource.strRename;
                        if (isLocal) _data._localRenamed++; else _data._remoteRenamed++;
                        break;
                    default:
                        op = ConnMgrResource.strUpdate;
                        if (isLocal) _data._localUpdated++; else _data._remoteUpdated++;
                        break;
                }
                // A rename shows both paths joined by an arrow; any other change shows the new
                // path, or the old path when the new one is null.
                string path = args.ChangeType == ChangeType.Rename ? args.OldFilePath + " -> " + args.NewFilePath
                    : (args.NewFilePath ?? args.OldFilePath);
                // AddDetail raises the side's total as well, so each side's total counts applied
                // and skipped changes together.
                AddDetail(isLocal, op + ": " + path);
            }
        }

        public void LogSkippied(SkippedChangeEventArgs args, bool isLocal)
        {
            lock (_locker)
            {
                if (isLocal) _data._localSkipped++; else _data._remoteSkipped++;
                // The current path is preferred; the new path is used only when the current one is
                // null or empty.
                string path = string.IsNullOrEmpty(args.CurrentFilePath) ? args.NewFilePath : args.CurrentFilePath;
                // The line carries the change type and, when the skip has an exception, its
                // message in square brackets.
                AddDetail(isLocal, ConnMgrResource.strSkip + " " + args.ChangeType + ": " + path +
                    (args.Exception != null ? " [" + args.Exception.Message + "]" : ""));
            }
        }

        /// <summary>
        /// Both callers already hold _locker, so the counters, _lastDetails and _details change
        /// together under that lock.
        /// </summary>
        private void AddDetail(bool isLocal, string line)
        {
            if (isLocal) _data._localTotal++; else _data._remoteTotal++;
            // Only the latest line is kept here; LoadData shows it as the step text.
            _data._lastDetails = (isLocal ? ConnMgrResource.strLocal : ConnMgrResource.strRemote) + " " + line;
            _details.AppendLine(_data._lastDetails);
        }

        /// <summary>
        /// Sets the step that follows: it starts at cBase percent and covers sectionPercent.
        /// </summary>
        public void SetCurrentBase(int cBase, int sectionPercent)
        {
            _base = cBase;
            _sectionPercent = sectionPercent;
            _data._currentDone = cBase;
        }

        /// <summary>
        /// The overall percent done when the current step has done completedWork of totalWork.
        /// </summary>
        public int GetCurrent(int completedWork, int totalWork)
        {
            int current = _base;
            if (totalWork > 0)
            {
                // The multiplication comes before the integer division, and Min caps completedWork
                // at totalWork so the step never goes past its share. For example, base 20,
                // section 30 and 5 of 10 done give 20 + 30 * 5 / 10 = 35. With totalWork of zero
                // or less the result stays at the base.
                current += _sectionPercent * Math.Min(completedWork, totalWork) / totalWork;
            }
            _data._currentDone = current;
            return current;
        }

        /// <summary>
        /// Appends the run to the sync log beside the device settings: device, times, result,
        /// folders, the counters per side and the details of each change.
        /// </summary>
        public void SaveAll(string result)
        {
            try
            {
                string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Pritebex\DirectConnect\DeviceHist\";
                // CreateDirectory does nothing when the folder already exists.
                Directory.CreateDirectory(folderPath);
                StringBuilder log = new StringBuilder();
                // The whole text is built under the lock so the counters and details come from one
                // consistent moment; the file is written after the lock is released.
                lock (_locker)
                {
                    SyncRunTimedata d = _data;
                    log.AppendLine(ConnMgrResource.strSyncLogDeviceName + _device.DeviceName + " (" + _device.APIMac + ")");
                    log.AppendLine(ConnMgrResource.strSyncLogStartAt + _startAt);
                    log.AppendLine(ConnMgrResource.strSyncLogFinishAt + DateTime.Now);
                    // A preview run has the preview word put before the result text.
                    log.AppendLine(ConnMgrResource.strSyncLogStatus + (d._state == FileSyncState.Previewing ? ConnMgrResource.strPreview + " " : "") + result);
                    log.AppendLine(ConnMgrResource.strSynclogLocalFolder + _device.FileSyncCfg._localFolderToSyncWith);
                    // The remote folder is always written in the device-name UNC form.
                    log.AppendLine(ConnMgrResource.strSyncLogRemoteFolder + @"\\" + _device.DeviceName + @"\" + _device.FileSyncCfg._remoteFolderForSync);
                    log.AppendLine(ConnMgrResource.strSyncLogSummary);
                    log.AppendLine(ConnMgrResource.strSyncLogLocalFileCreated + d._localCreated);
                    log.AppendLine(ConnMgrResource.strSyncLogLocalFileUpdated + d._localUpdated);
                    log.AppendLine(ConnMgrResource.strSyncLogLocalFileRenamed + d._localRenamed);
                    log.AppendLine(ConnMgrResource.strSyncLogLocalFileDeleted + d._localDeleted);
                    log.AppendLine(ConnMgrResource.strSyncLogLocalFileSkipped + d._localSkipped);
                    log.AppendLine(ConnMgrResource.strSyncLogLocalTotal + d._localTotal);
                    log.AppendLine(ConnMgrResource.strSyncLogRemoteFileCreated + d._remoteCreated);
                    log.AppendLine(ConnMgrResource.strSyncLogRemoteFileUpdated + d._remoteUpdated);
                    log.AppendLine(ConnMgrResource.strSyncLogRemoteFileRenamed + d._remoteRenamed);
                    log.AppendLine(ConnMgrResource.strSyncLogRemoteFileDeleted + d._remoteDeleted);
                    log.AppendLine(ConnMgrResource.strSyncLogRemoteFileSkipped + d._remoteSkipped);
                    log.AppendLine(ConnMgrResource.strSyncLogRemoteTotal + d._remoteTotal);
                    log.AppendLine(ConnMgrResource.strSyncLogSyncDetails);
                    log.Append(_details);
                }
                // Each run is appended, with an extra blank line between runs.
                File.AppendAllText(folderPath + "dcDeviceSyncLog.txt", log.ToString() + Environment.NewLine);
            }
            catch (Exception e)
            {
                // Any failure, such as the folder or file being unwritable, is only traced, so
                // that run's log is lost but the caller goes on.
                AthTrace.Error("Exception on SaveAll", e);
            }
        }
    }
}
