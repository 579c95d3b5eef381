/*
 * Stand-in for the synchronization framework's session classes (no registry serves the framework).
 * Only the members that FolderSyncApp's DCFileSyncEngine calls: a one-way (Upload) session from the
 * local provider to the remote provider, with progress, statistics and cancel from another thread.
 */
using System;
using System.Linq;
using Microsoft.Synchronization.Files;

namespace Microsoft.Synchronization
{
    public abstract class SyncProvider
    {
    }

    public enum SyncDirectionOrder
    {
        Upload
    }

    public enum SyncOrchestratorState
    {
        Ready,
        Uploading,
        Downloading,
        UploadingAndDownloading
    }

    public class SyncStagedProgressEventArgs : EventArgs
    {
        public SyncStagedProgressEventArgs(uint completedWork, uint totalWork)
        {
            CompletedWork = completedWork;
            TotalWork = totalWork;
        }
        public uint CompletedWork { get; private set; }
        public uint TotalWork { get; private set; }
    }

    public class SyncOperationStatistics
    {
        public int UploadChangesApplied { get; internal set; }
        public int UploadChangesFailed { get; internal set; }
        public int UploadChangesTotal { get; internal set; }
    }

    public class SyncOrchestrator
    {
        private volatile bool _cancel;
        private volatile SyncOrchestratorState _state = SyncOrchestratorState.Ready;

        public event EventHandler<SyncStagedProgressEventArgs> SessionProgress;
        public SyncProvider LocalProvider { get; set; }
        public SyncProvider RemoteProvider { get; set; }
        public SyncDirectionOrder Direction { get; set; }
        public SyncOrchestratorState State { get { return _state; } }

        /// <summary>
        /// Cancels a running Synchronize; it stops before the next item and throws
        /// OperationCanceledException.
        /// </summary>
        public void Cancel()
        {
            _cancel = true;
        }

        /// <summary>
        /// Applies every change the local provider knows of to the remote provider, live items
        /// first so that a rename is applied before the tombstone of its old name.
        /// </summary>
        public SyncOperationStatistics Synchronize()
        {
            FileSyncProvider source = (FileSyncProvider)LocalProvider;
            FileSyncProvider dest = (FileSyncProvider)RemoteProvider;
            SyncOperationStatistics stats = new SyncOperationStatistics();
            _state = SyncOrchestratorState.Uploading;
            try
            {
                source.Scan();
                dest.Scan();
                string[] keys = source.Items.OrderBy(kv => kv.Value.Deleted).ThenBy(kv => kv.Key, StringComparer.Ordinal)
                    .Select(kv => kv.Key).ToArray();
                uint done = 0;
                foreach (string key in keys)
                {
                    if (_cancel)
                    {
                        throw new OperationCanceledException();
                    }
                    int result = dest.ApplyFrom(source, key);
                    if (result > 0)
                    {
                        stats.UploadChangesApplied++;
                    }
                    else if (result < 0)
                    {
                        stats.UploadChangesFailed++;
                    }
                    EventHandler<SyncStagedProgressEventArgs> progress = SessionProgress;
                    if (progress != null)
                    {
                        progress(this, new SyncStagedProgressEventArgs(++done, (uint)keys.Length));
                    }
                }
                stats.UploadChangesTotal = stats.UploadChangesApplied + stats.UploadChangesFailed;
                return stats;
            }
            finally
            {
                // Also after a cancel, so that the next session goes on from what was applied.
                source.Save();
                dest.Save();
                _state = SyncOrchestratorState.Ready;
            }
        }
    }
}
