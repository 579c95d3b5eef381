/*
 * Declares the callback signatures for expanding a control, data changes, sync progress with a
 * FileSyncOperation and a message, final SyncOperationStatistics, and a session progress counter.
 */
using System;
using Microsoft.Synchronization;

namespace Pritebex.FolderSyncApp
{
    public delegate void ExpendControl(Boolean expanded);
    public delegate void DataModified();
    public delegate void SyncStateChange(FileSyncOperation status, Boolean mainStatus, String msg);
    public delegate void SyncReport(SyncOperationStatistics stats);
    public delegate void SessionProcessChange(Int32 current);
}
