/*
 * Holds one device's folder-sync settings as public fields that UIDCDevice reads, edits and saves;
 * a new instance excludes hidden and system files.
 */
namespace Pritebex.FolderSyncApp
{
    using System.Runtime.CompilerServices;

    public class DCDeviceFileSyncCfg
    {
        public bool _autoSyncOnConnect;
        public bool _excludeHiddenSystemFile = true;
        public bool _excludeSubFolder;
        public string _localFolderToSyncWith = "";
        public DCFileSycDirection _folderSyncAction;
        public string _remoteFolderForSync = "";
    }
}
