/*
 * Holds one sync run's counters, with created, deleted, renamed, updated, skipped and total counts
 * for both the local and the remote side, plus progress, an auto flag, the FileSyncState and the
 * last detail message. Because it is a struct, it is copied on assignment, so changes made to a
 * copy never reach the original.
 */
using System;
using Microsoft.Synchronization;

namespace Pritebex.FolderSyncApp
{
    public struct SyncRunTimedata
    {
        public Int32 _localCreated;
	    public Int32 _localDeleted;
        public Int32 _localRenamed;
	    public Int32 _localUpdated;
	    public Int32 _localSkipped;
        public Int32 _localTotal;

	    public Int32 _remoteCreated;
	    public Int32 _remoteDeleted;
        public Int32 _remoteRenamed;
        public Int32 _remoteUpdated;
        public Int32 _remoteSkipped;
        public Int32 _remoteTotal;

        public Int32 _currentDone;
        public Boolean _isAuto;

        public FileSyncState _state;

        public String _lastDetails;
        public FileSyncOperation _lastDetailStatus;
    }
}
