namespace Pritebex.FolderSyncApp
{
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.Resources;
    using System.Runtime.CompilerServices;

    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0"), DebuggerNonUserCode]
    internal class ConnMgrResource
    {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        internal ConnMgrResource()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static System.Globalization.CultureInfo Culture
        {
            get
            {
                return ConnMgrResource.resourceCulture;
            }
            set
            {
                ConnMgrResource.resourceCulture = value;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(ConnMgrResource.resourceMan, null))
                {
                    ResourceManager manager = new ResourceManager("Pritebex.FolderSyncApp.ConnMgrResource", typeof(ConnMgrResource).Assembly);
                    ConnMgrResource.resourceMan = manager;
                }
                return ConnMgrResource.resourceMan;
            }
        }

        internal static string strCancelled
        {
            get
            {
                return ConnMgrResource.ResourceManager.GetString("strCancelled", resourceCulture);
            }
        }

        internal static string strChange
        {
            get
            {
                return ConnMgrResource.ResourceManager.GetString("strChange", resourceCulture);
            }
        }

        internal static string strComplete
        {
            get
            {
                return ConnMgrResource.ResourceManager.GetString("strComplete", resourceCulture);
            }
        }

        internal static string strCreate
        {
            get
            {
                return ConnMgrResource.ResourceManager.GetString("strCreate", resourceCulture);
            }
        }

        internal static string strDelete
        {
            get
            {
                return ConnMgrResource.ResourceManager.GetString("strDelete", resourceCulture);
            }
        }

        internal static string strDest
        {
            get
            {
                return ConnMgrResource.ResourceManager.GetString("strDest", resourceCulture);
            }
        }

        internal static string strDetectingLocal
        {
            get
            {
                return ConnMgrResource.ResourceManager.GetString("strDetectingLocal", resourceCulture);
            }
        }

        internal static string strDetectingRemote
        {
            get
            {
                return ConnMgrResource.ResourceManager.GetString("strDetectingRemote", resourceCulture);
            }
        }

        internal static string strDuetoerror
        {
            get
            {
                return ConnMgrResource.ResourceManager.GetString("strDuetoerror", resourceCulture);
            }
        }

        internal static string strErrConfigure
        {
            get
            {
                return ConnMgrResource.ResourceManager.GetString("strErrConfigure", resourceCulture);
            }
        }

        internal static string strErrDetectRemote
        {
            get
            {
                return ConnMgrResource.ResourceManager.GetString("strErrDetectRemote", resourceCulture);
            }
        }

        internal static string strErrFailedToConnect
        {
            get
            {
                return ConnMgrResource.ResourceManager.GetString("strErrFailedToConnect", resourceCulture);
            }
        }

        internal static string strErrFolderSyncConfigure
        {
            get
            {
                return ConnMgrResource.ResourceManager.GetString("strErrFolderSyncConfigure", resourceCulture);
            }
        }

        internal static string strErrLocalFolderNotAccess
        {
            get
            {
                return ConnMgrResource.ResourceManager.GetString("strErrLocalFolderNotAccess", resourceCulture);
            }
        }

        internal static string strErrLocalFolderNotExist
        {
            get
            {
                return ConnMgrResource.ResourceManager.GetString("strErrLocalFolderNotExist", resourceCulture);
            }
        }

        internal static string strErrRemoteFolderNotAccessable
        {
            get
            {
                return ConnMgrResource.ResourceManager.GetString("strErrRemoteFolderNotAccessable", resourceCulture);
            }
        }

        internal static string strErrRemoteFolderNotExist
        {
            get
            {
                return ConnMgrResource.ResourceManager.GetString("strErrRemoteFolderNotExist", resourceCulture);
            }
        }

        internal static string strErrUnknownErr
        {
            get
            {
                return ConnMgrResource.ResourceManager.GetString("strErrUnknownErr", resourceCulture);
            }
        }

        internal static string strFailed
        {
            get
            {
                return ConnMgrResource.ResourceManager.GetString("strFailed", resourceCulture);
            }
        }

        internal static string strfileSkipped
        {
            get
            {
                return ConnMgrResource.ResourceManager.GetString("strfileSkipped", resourceCulture);
            }
        }

        internal static string strfileSynced
        {
            get
            {
                return ConnMgrResource.ResourceManager.GetString("strfileSynced", resourceCulture);
            }
        }

        internal static string strfileSyncedAnd
        {
            get
            {
                return ConnMgrResource.ResourceManager.GetString("strfileSyncedAnd", resourceCulture);
            }
        }

        internal static string strfileSyncSum
        {
            get
            {
                return ConnMgrResource.ResourceManager.GetString("strfileSyncSum", resourceCulture);
            }
        }

        internal static string strfileTobeSkipped
        {
            get
            {
                return ConnMgrResource.ResourceManager.GetString("strfileTobeSkipped", resourceCulture);
            }
        }

        internal static string strfileTobeSynced
        {
            get
            {
                return ConnMgrResource.ResourceManager.GetString("strfileTobeSynced", resourceCulture);
            }
        }

        internal static string strfileTobeSyncedAnd
        {
            get
            {
                return ConnMgrResource.ResourceManager.GetString("strfileTobeSyncedAnd", resourceCulture);
            }
        }

        internal static string strFolderSyncPreViewSum
        {
            get
            {
                return ConnMgrResource.ResourceManager.GetString("strFolderSyncPreViewSum", resourceCulture);
            }
        }

        internal static string strFolderSyncPreViewSustrFolderSyncPreViewSum
        {
            get
            {
                return ConnMgrResource.ResourceManager.GetString("strFolderSyncPreViewSustrFolderSyncPreViewSum", resourceCulture);
            }
        }

        internal static string strLabelSyncPreviewStatus
        {
            get
            {
                return ConnMgrResource.ResourceManager.GetString("strLabelSyncPreviewStatus", resourceCulture);
            }
        }

        internal static string strLabelSyncStatus
        {
            get
            {
                return ConnMgrResource.ResourceManager.GetString("strLabelSyncStatus", resourceCulture);
            }
        }

        internal static string strLocal
        {
            get
            {
                return ConnMgrResource.ResourceManager.GetString("strLocal", resourceCulture);
            }
        }

        internal static string strPreview
        {
            get
            {
                return ConnMgrResource.ResourceManager.GetString("strPreview", resourceCulture);
            }
        }

        internal static string strPreViewing
        {
            get
            {
                return ConnMgrResource.ResourceManager.GetString("strPreViewing", resourceCulture);
            }
        }

        internal static string strRemote
        {
            get
            {
                return ConnMgrResource.ResourceManager.GetString("strRemote", resourceCulture);
            }
        }

        internal static string strRename
        {
            get
            {
                return ConnMgrResource.ResourceManager.GetString("strRename", resourceCulture);
            }
        }

        internal static string strSelectFolder
        {
            get
            {
                return ConnMgrResource.ResourceManager.GetString("strSelectFolder", resourceCulture);
            }
        }

        internal static string strSkip
        {
            get
            {
                return ConnMgrResource.ResourceManager.GetString("strSkip", resourceCulture);
            }
        }

        internal static string strSource
        {
            get
            {
                return ConnMgrResource.ResourceManager.GetString("strSource", resourceCulture);
            }
        }

        internal static string strStart
        {
            get
            {
                return ConnMgrResource.ResourceManager.GetString("strStart", resourceCulture);
            }
        }

        internal static string StrSuccess
        {
            get
            {
                return ConnMgrResource.ResourceManager.GetString("StrSuccess", resourceCulture);
            }
        }

        internal static string strSyncing
        {
            get
            {
                return ConnMgrResource.ResourceManager.GetString("strSyncing", resourceCulture);
            }
        }

        internal static string strSyncLogDeviceName
        {
            get
            {
                return ConnMgrResource.ResourceManager.GetString("strSyncLogDeviceName", resourceCulture);
            }
        }

        internal static string strSyncLogFinishAt
        {
            get
            {
                return ConnMgrResource.ResourceManager.GetString("strSyncLogFinishAt", resourceCulture);
            }
        }

        internal static string strSyncLogLocalFileCreated
        {
            get
            {
                return ConnMgrResource.ResourceManager.GetString("strSyncLogLocalFileCreated", resourceCulture);
            }
        }

        internal static string strSyncLogLocalFileDeleted
        {
            get
            {
                return ConnMgrResource.ResourceManager.GetString("strSyncLogLocalFileDeleted", resourceCulture);
            }
        }

        internal static string strSyncLogLocalFileRenamed
        {
            get
            {
                return ConnMgrResource.ResourceManager.GetString("strSyncLogLocalFileRenamed", resourceCulture);
            }
        }

        internal static string strSyncLogLocalFileSkipped
        {
            get
            {
                return ConnMgrResource.ResourceManager.GetString("strSyncLogLocalFileSkipped", resourceCulture);
            }
        }

        internal static string strSyncLogLocalFileUpdated
        {
            get
            {
                return ConnMgrResource.ResourceManager.GetString("strSyncLogLocalFileUpdated", resourceCulture);
            }
        }

        internal static string strSynclogLocalFolder
        {
            get
            {
                return ConnMgrResource.ResourceManager.GetString("strSynclogLocalFolder", resourceCulture);
            }
        }

        internal static string strSyncLogLocalTotal
        {
            get
            {
                return ConnMgrResource.ResourceManager.GetString("strSyncLogLocalTotal", resourceCulture);
            }
        }

        internal static string strSyncLogRemoteFileCreated
        {
            get
            {
                return ConnMgrResource.ResourceManager.GetString("strSyncLogRemoteFileCreated", resourceCulture);
            }
        }

        internal static string strSyncLogRemoteFileDeleted
        {
            get
            {
                return ConnMgrResource.ResourceManager.GetString("strSyncLogRemoteFileDeleted", resourceCulture);
            }
        }

        internal static string strSyncLogRemoteFileRenamed
        {
            get
            {
                return ConnMgrResource.ResourceManager.GetString("strSyncLogRemoteFileRenamed", resourceCulture);
            }
        }

        internal static string strSyncLogRemoteFileSkipped
        {
            get
            {
                return ConnMgrResource.ResourceManager.GetString("strSyncLogRemoteFileSkipped", resourceCulture);
            }
        }

        internal static string strSyncLogRemoteFileUpdated
        {
            get
            {
                return ConnMgrResource.ResourceManager.GetString("strSyncLogRemoteFileUpdated", resourceCulture);
            }
        }

        internal static string strSyncLogRemoteFolder
        {
            get
            {
                return ConnMgrResource.ResourceManager.GetString("strSyncLogRemoteFolder", resourceCulture);
            }
        }

        internal static string strSyncLogRemoteTotal
        {
            get
            {
                return ConnMgrResource.ResourceManager.GetString("strSyncLogRemoteTotal", resourceCulture);
            }
        }

        internal static string strSyncLogStartAt
        {
            get
            {
                return ConnMgrResource.ResourceManager.GetString("strSyncLogStartAt", resourceCulture);
            }
        }

        internal static string strSyncLogStatus
        {
            get
            {
                return ConnMgrResource.ResourceManager.GetString("strSyncLogStatus", resourceCulture);
            }
        }

        internal static string strSyncLogSummary
        {
            get
            {
                return ConnMgrResource.ResourceManager.GetString("strSyncLogSummary", resourceCulture);
            }
        }

        internal static string strSyncLogSyncDetails
        {
            get
            {
                return ConnMgrResource.ResourceManager.GetString("strSyncLogSyncDetails", resourceCulture);
            }
        }

        internal static string strUpdate
        {
            get
            {
                return ConnMgrResource.ResourceManager.GetString("strUpdate", resourceCulture);
            }
        }

        internal static string strUpdateLocal
        {
            get
            {
                return ConnMgrResource.ResourceManager.GetString("strUpdateLocal", resourceCulture);
            }
        }

        internal static string strUpdateRemote
        {
            get
            {
                return ConnMgrResource.ResourceManager.GetString("strUpdateRemote", resourceCulture);
            }
        }
    }
}
