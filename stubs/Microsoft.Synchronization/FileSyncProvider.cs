/*
 * Stand-in for the synchronization framework's file provider (no registry serves the framework).
 * Only the members that FolderSyncApp's DCFileSyncEngine calls. A replica is a folder; what was
 * seen there is kept in a metadata file in its root, so that detection finds the files created,
 * updated, renamed and deleted since the last run (deletions are kept as tombstones). A change is
 * applied one way only if it is newer than the destination's own change; preview mode reports the
 * changes without touching files or metadata. Deleted and replaced files are removed, not recycled.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.RegularExpressions;

namespace Microsoft.Synchronization.Files
{
    /// <summary>
    /// Keeps a tab-separated record of each file in one replica folder (size, write time, an MD5
    /// hash when streams are compared, a tombstone flag and a rename source) and applies another
    /// replica's changes to this one, one way. Scan loads that record only once, walks the folder
    /// through the filter, and turns files that have vanished into tombstones. It pairs new files
    /// with vanished ones of equal size and time (and equal hash, when hashes exist) as renames.
    /// ApplyFrom compares one source item with this replica's item and, when the source differs and
    /// is newer, chooses delete, update, rename or create, then raises AppliedChange or
    /// SkippedChange. Save writes nothing in preview mode.
    /// </summary>
    [Flags]
    public enum FileSyncOptions
    {
        CompareFileStreams = 1,
        /// <summary>
        /// The three Recycle flags are accepted but never read in this stub. The framework's
        /// provider, when they are set, moves deleted, replaced or conflict-losing files to the
        /// Recycle Bin.
        /// </summary>
        RecycleDeletedFiles = 2,
        RecyclePreviousFileOnUpdates = 4,
        RecycleConflictLoserFiles = 8
    }

    public enum ChangeType
    {
        Create,
        Delete,
        Update,
        Rename
    }

    public class FileSyncScopeFilter
    {
        public FileSyncScopeFilter()
        {
            SubdirectoryExcludes = new List<string>();
            FileNameIncludes = new List<string>();
            FileNameExcludes = new List<string>();
        }
        public FileAttributes AttributeExcludeMask { get; set; }
        /// <summary>Folders left out, each relative to the replica root.</summary>
        public ICollection<string> SubdirectoryExcludes { get; private set; }
        /// <summary>Wildcard file names; when any is given, only matching files are synced.</summary>
        public ICollection<string> FileNameIncludes { get; private set; }
        public ICollection<string> FileNameExcludes { get; private set; }
    }

    public class AppliedChangeEventArgs : EventArgs
    {
        public AppliedChangeEventArgs(ChangeType changeType, string oldFilePath, string newFilePath)
        {
            ChangeType = changeType;
            OldFilePath = oldFilePath;
            NewFilePath = newFilePath;
        }
        public ChangeType ChangeType { get; private set; }
        public string OldFilePath { get; private set; }
        public string NewFilePath { get; private set; }
    }

    public class SkippedChangeEventArgs : EventArgs
    {
        public SkippedChangeEventArgs(ChangeType changeType, string currentFilePath, string newFilePath, Exception exception)
        {
            ChangeType = changeType;
            CurrentFilePath = currentFilePath;
            NewFilePath = newFilePath;
            Exception = exception;
        }
        public ChangeType ChangeType { get; private set; }
        public string CurrentFilePath { get; private set; }
        public string NewFilePath { get; private set; }
        public Exception Exception { get; private set; }
    }

    /// <summary>What the replica knows of one file: Ticks is its write time, or for a tombstone the
    /// time the deletion was found.</summary>
    internal class FileItem
    {
        public long Size;
        public long Ticks;
        public string Hash = "";
        public bool Deleted;
        public string RenamedFrom = "";
    }

    public class FileSyncProvider : SyncProvider, IDisposable
    {
        internal const string MetadataFileName = ".filesync.meta";
        private readonly string _root;
        private readonly FileSyncScopeFilter _filter;
        private readonly FileSyncOptions _options;

        public event EventHandler<AppliedChangeEventArgs> AppliedChange;
        public event EventHandler<SkippedChangeEventArgs> SkippedChange;

        public FileSyncProvider(string replicaRootPath, FileSyncScopeFilter filter, FileSyncOptions options)
        {
            _root = replicaRootPath.TrimEnd('\\', '/');
            _filter = filter;
            _options = options;
        }

        public bool PreviewMode { get; set; }

        internal Dictionary<string, FileItem> Items { get; private set; }

        /// <summary>Finds the changes since the last run and, unless previewing, records them.</summary>
        public void DetectChanges()
        {
            Scan();
            Save();
        }

        /// <summary>
        /// This stub has nothing to release here, because the metadata file is read and written in
        /// whole-file calls and no handle stays open. The framework's provider releases its
        /// metadata store when it is disposed.
        /// </summary>
        public void Dispose()
        {
        }

        private string MetadataPath
        {
            get { return Path.Combine(_root, MetadataFileName); }
        }

        private static string Norm(string path)
        {
            return path.Replace('\\', '/').TrimEnd('/');
        }

        private static bool Matches(string name, IEnumerable<string> patterns)
        {
            return patterns.Any(p => Regex.IsMatch(name, "^" + Regex.Escape(p).Replace(@"\*", ".*").Replace(@"\?", ".") + "$", RegexOptions.IgnoreCase));
        }

        private string Relative(string fullPath)
        {
            return fullPath.Substring(_root.Length).TrimStart('\\', '/');
        }

        private IEnumerable<string> Enumerate(string dir)
        {
            foreach (string file in Directory.GetFiles(dir))
            {
                string name = Path.GetFileName(file);
                if (name == MetadataFileName || (File.GetAttributes(file) & _filter.AttributeExcludeMask) != 0 ||
                    (_filter.FileNameIncludes.Count > 0 && !Matches(name, _filter.FileNameIncludes)) || Matches(name, _filter.FileNameExcludes))
                {
                    continue;
                }
                yield return file;
            }
            foreach (string sub in Directory.GetDirectories(dir))
            {
                string rel = Norm(Relative(sub));
                if ((File.GetAttributes(sub) & _filter.AttributeExcludeMask) != 0 ||
                    _filter.SubdirectoryExcludes.Any(x => Norm(x) == rel))
                {
                    continue;
                }
                foreach (string file in Enumerate(sub))
                {
                    yield return file;
                }
            }
        }

        private string Hash(string path)
        {
            if ((_options & FileSyncOptions.CompareFileStreams) == 0)
            {
                return "";
            }
            using (MD5 md5 = MD5.Create())
            using (FileStream stream = File.OpenRead(path))
            {
                return Convert.ToBase64String(md5.ComputeHash(stream));
            }
        }

        private static bool Same(FileItem a, FileItem b)
        {
            return a.Size == b.Size && (a.Hash != "" ? a.Hash == b.Hash : a.Ticks == b.Ticks);
        }

        private Dictionary<string, FileItem> Load()
        {
            Dictionary<string, FileItem> items = new Dictionary<string, FileItem>(StringComparer.Ordinal);
            if (File.Exists(MetadataPath))
            {
                foreach (string line in File.ReadAllLines(MetadataPath))
                {
                    string[] f = line.Split('\t');
                    items[f[0]] = new FileItem { Size = long.Parse(f[1]), Ticks = long.Parse(f[2]), Hash = f[3], Deleted = f[4] == "1", RenamedFrom = f[5] };
                }
            }
            return items;
        }

        internal void Save()
        {
            if (!PreviewMode && Items != null)
            {
                File.WriteAllLines(MetadataPath, Items.Select(kv => string.Join("\t", kv.Key, kv.Value.Size, kv.Value.Ticks,
                    kv.Value.Hash, kv.Value.Deleted ? "1" : "0", kv.Value.RenamedFrom)));
            }
        }

        /// <summary>
        /// Compares the folder with the metadata of the last run. A new file with the size, time and
        /// content of a file that is gone counts as a rename of it.
        /// </summary>
        internal void Scan()
        {
            if (Items != null)
            {
                return;
            }
            Dictionary<string, FileItem> old = Load();
            Dictionary<string, FileItem> items = old.Where(kv => kv.Value.Deleted).ToDictionary(kv => kv.Key, kv => kv.Value, StringComparer.Ordinal);
            List<string> created = new List<string>();
            foreach (string file in Enumerate(_root))
            {
                string rel = Relative(file);
                FileInfo info = new FileInfo(file);
                FileItem item = new FileItem { Size = info.Length, Ticks = info.LastWriteTimeUtc.Ticks };
                FileItem prev;
                if (old.TryGetValue(rel, out prev) && !prev.Deleted && prev.Size == item.Size && prev.Ticks == item.Ticks)
                {
                    item.Hash = prev.Hash;
                    item.RenamedFrom = prev.RenamedFrom;
                }
                else
                {
                    item.Hash = Hash(file);
                    if (prev == null || prev.Deleted)
                    {
                        created.Add(rel);
                    }
                }
                items[rel] = item;
            }
            long now = DateTime.UtcNow.Ticks;
            List<KeyValuePair<string, FileItem>> gone = old.Where(kv => !kv.Value.Deleted && !items.ContainsKey(kv.Key)).ToList();
            foreach (KeyValuePair<string, FileItem> kv in gone)
            {
                items[kv.Key] = new FileItem { Deleted = true, Ticks = now };
            }
            foreach (string rel in created)
            {
                int i = gone.FindIndex(kv => Same(items[rel], kv.Value) && items[rel].Ticks == kv.Value.Ticks);
                if (i >= 0)
                {
                    items[rel].RenamedFrom = gone[i].Key;
                    gone.RemoveAt(i);
                }
            }
            Items = items;
        }

        /// <summary>
        /// Applies the source's change of one file here, when it differs and is newer than this
        /// replica's own change. Returns 1 if applied (or, in preview, to be applied), 0 if there is
        /// nothing to do, -1 if it failed (reported as skipped).
        /// </summary>
        internal int ApplyFrom(FileSyncProvider source, string rel)
        {
            FileItem s = source.Items[rel];
            FileItem d;
            FileItem old;
            Items.TryGetValue(rel, out d);
            ChangeType type;
            if (s.Deleted)
            {
                if (d == null || d.Deleted || d.Ticks >= s.Ticks)
                {
                    return 0;
                }
                type = ChangeType.Delete;
            }
            else if (d != null && ((!d.Deleted && Same(s, d)) || d.Ticks >= s.Ticks))
            {
                return 0;
            }
            else if (d != null && !d.Deleted)
            {
                type = ChangeType.Update;
            }
            else if (s.RenamedFrom != "" && Items.TryGetValue(s.RenamedFrom, out old) && !old.Deleted && Same(s, old))
            {
                type = ChangeType.Rename;
            }
            else
            {
                type = ChangeType.Create;
            }
            string path = Path.Combine(_root, rel);
            string oldPath = type == ChangeType.Rename ? Path.Combine(_root, s.RenamedFrom) : path;
            try
            {
                if (!PreviewMode)
                {
                    if (type == ChangeType.Delete)
                    {
                        File.Delete(path);
                    }
                    else
                    {
                        string dir = Path.GetDirectoryName(rel);
                        if (dir != "")
                        {
                            Directory.CreateDirectory(Path.Combine(_root, dir));
                        }
                        if (type == ChangeType.Rename)
                        {
                            File.Move(oldPath, path);
                            Items[s.RenamedFrom] = new FileItem { Deleted = true, Ticks = DateTime.UtcNow.Ticks };
                        }
                        else
                        {
                            File.Copy(Path.Combine(source._root, rel), path, true);
                            File.SetLastWriteTimeUtc(path, new DateTime(s.Ticks, DateTimeKind.Utc));
                        }
                    }
                    Items[rel] = new FileItem { Size = s.Size, Ticks = s.Ticks, Hash = s.Hash, Deleted = s.Deleted };
                }
            }
            catch (Exception e)
            {
                EventHandler<SkippedChangeEventArgs> skipped = SkippedChange;
                if (skipped != null)
                {
                    skipped(this, new SkippedChangeEventArgs(type, oldPath, path, e));
                }
                return -1;
            }
            EventHandler<AppliedChangeEventArgs> applied = AppliedChange;
            if (applied != null)
            {
                applied(this, new AppliedChangeEventArgs(type, type == ChangeType.Create ? null : oldPath, type == ChangeType.Delete ? null : path));
            }
            return 1;
        }
    }
}
