/*
 * Tests the folder sync application's per-device settings, saved history, sync dialog and sync
 * engine on plain local folders. Each test instance creates its own local folder, share folder and
 * data folder, sets XDG_DATA_HOME process-wide, and Dispose deletes all three. NewDevice builds a
 * loopback device, loads its saved sync settings and gives it a new engine; Configured fills in
 * folders and direction. Run hooks the engine's status handler, starts a preview or sync and waits
 * up to 20 s for the engine to end idle, returning the main statuses. Tree snapshots a folder as
 * sorted "relative path=content" strings, so both sides can be compared.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;
using System.Windows.Forms;
using Pritebex.FolderSyncApp;
using Xunit;

namespace FolderSyncApp.Tests
{
    /// <summary>
    /// The device is named "tmp", so its share \\tmp\fsyncN is the local folder /tmp/fsyncN
    /// (MONO_IOMAP=all, set in test.runsettings). Settings and the sync log go to a temporary
    /// XDG_DATA_HOME.
    /// </summary>
    public class FolderSyncTests : IDisposable
    {
        private readonly string _local;
        /// <summary>
        /// Eight hex digits of a new guid, so concurrent or leftover shares don't collide.
        /// </summary>
        private readonly string _share = "fsync" + Guid.NewGuid().ToString("N").Substring(0, 8);
        private readonly string _remote;
        private readonly string _data = Path.Combine(Path.GetTempPath(), "fsyncdata" + Guid.NewGuid().ToString("N"));

        public FolderSyncTests()
        {
            _local = Path.Combine(Path.GetTempPath(), "fsynclocal" + Guid.NewGuid().ToString("N"));
            _remote = "/tmp/" + _share;
            Directory.CreateDirectory(_local);
            Directory.CreateDirectory(_remote);
            // Process-wide, so settings and the sync log of this test go to its own data folder.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", _data);
        }

        public void Dispose()
        {
            foreach (string dir in new[] { _local, _remote, _data })
            {
                if (Directory.Exists(dir)) Directory.Delete(dir, true);
            }
        }

        private UIDCDevice NewDevice(string mac = "00-11-22-33-44-55")
        {
            UIDCDevice device = new UIDCDevice();
            device.APIMac = PhysicalAddress.Parse(mac);
            device.APIIpAddress = IPAddress.Loopback;
            device.APIName = "tmp";
            // Settings are loaded after APIMac is set, since they are stored and found per MAC.
            device.LoadDevSyncSettings();
            // The engine is built after the settings are loaded, for the device it syncs.
            device._syncEngine = new DCFileSyncEngine(device);
            return device;
        }

        private UIDCDevice Configured(DCFileSycDirection direction)
        {
            UIDCDevice device = NewDevice();
            device.FileSyncCfg._localFolderToSyncWith = _local;
            device.FileSyncCfg._remoteFolderForSync = _share;
            device.FileSyncCfg._folderSyncAction = direction;
            return device;
        }

        /// <summary>Runs a preview or sync and returns its main statuses with their messages.</summary>
        private static List<string> Run(UIDCDevice device, bool preview, Action<DCFileSyncEngine> onApplied = null)
        {
            DCFileSyncEngine eng = device._syncEngine;
            List<string> statuses = new List<string>();
            ManualResetEvent done = new ManualResetEvent(false);
            eng.SyncStateChangeEventHandler = (status, main, msg) =>
            {
                // Only main statuses are kept, as "Status" or "Status:message", e.g. "Failed:The
                // device folder is not accessible".
                if (main) lock (statuses) statuses.Add(status + (msg != "" ? ":" + msg : ""));
                // Complete and Failed are the end states that release the wait.
                if (status == FileSyncOperation.Complete || status == FileSyncOperation.Failed) done.Set();
            };
            if (onApplied != null)
            {
                // Calls back on each change applied to the remote side; the cancel test cancels
                // from here.
                eng.AppliedChangeEventRemoteHandler = (s, e) => onApplied(eng);
            }
            // Both calls must return OK at once; the work continues in the background.
            Assert.Equal(FileSyncResult.OK, preview ? eng.DoSyncPreview() : eng.DoSync(false));
            // Waits for an end state, or, when cancelling, for more than one main status, together
            // with the engine being idle; SpinUntil gives up after 20 s and the next assertion
            // then fails.
            SpinWait.SpinUntil(() => (done.WaitOne(0) || statuses.Count > 1 && onApplied != null) && eng.Status.State == FileSyncState.Idle, 20000);
            Assert.Equal(FileSyncState.Idle, eng.Status.State);
            return statuses;
        }

        private static string[] Tree(string root)
        {
            // Cutting the root leaves a leading separator, e.g. "/sub/in.txt=s"; the engine's
            // .filesync.meta files are left out.
            return Directory.GetFiles(root, "*", SearchOption.AllDirectories).Select(f => f.Substring(root.Length) + "=" + File.ReadAllText(f))
                .Where(f => !f.Contains(".filesync.meta")).OrderBy(f => f).ToArray();
        }

        private void Write(string root, string rel, string text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(root, rel)));
            File.WriteAllText(Path.Combine(root, rel), text);
        }

        private string SyncLog
        {
            // The sync log inside this test's data folder.
            get { return File.ReadAllText(Path.Combine(_data, "Pritebex/DirectConnect/DeviceHist/dcDeviceSyncLog.txt")); }
        }

        [Fact]
        public void SettingsAreSavedAndLoadedBackByMac()
        {
            // Another device saved first shows that settings of different MACs are kept side by
            // side.
            UIDCDevice other = NewDevice("AA-BB-CC-DD-EE-FF");
            other.FileSyncCfg._localFolderToSyncWith = "/other";
            other.SaveDevSyncSettings();
            UIDCDevice device = Configured(DCFileSycDirection.UpdateLocal);
            device.FileSyncCfg._autoSyncOnConnect = true;
            device.FileSyncCfg._excludeHiddenSystemFile = false;
            device.FileSyncCfg._excludeSubFolder = true;
            device.SaveDevSyncSettings();
            device.FileSyncCfg._remoteFolderForSync = @"Share\Sub";
            // A second save for the same MAC replaces the remote folder rather than adding an
            // entry.
            device.SaveDevSyncSettings();

            // A new device with the default MAC reads back what was saved.
            DCDeviceFileSyncCfg cfg = NewDevice().FileSyncCfg;
            Assert.Equal(_local, cfg._localFolderToSyncWith);
            Assert.Equal(@"Share\Sub", cfg._remoteFolderForSync);
            Assert.Equal(DCFileSycDirection.UpdateLocal, cfg._folderSyncAction);
            Assert.True(cfg._autoSyncOnConnect);
            Assert.False(cfg._excludeHiddenSystemFile);
            Assert.True(cfg._excludeSubFolder);
            Assert.Equal("/other", NewDevice("AA-BB-CC-DD-EE-FF").FileSyncCfg._localFolderToSyncWith);
        }

        [Fact]
        public void SavingADeviceWithoutMacKeepsTheSettingsFile()
        {
            Configured(DCFileSycDirection.Fully).SaveDevSyncSettings();
            // A device without a MAC is saved as well, and the earlier device's settings must
            // survive it.
            new UIDCDevice().SaveDevSyncSettings();
            Assert.Equal(_local, NewDevice().FileSyncCfg._localFolderToSyncWith);
        }

        [Fact]
        public void HistoryIsSavedAndLoadedBackByMac()
        {
            UIDCDevice device = Configured(DCFileSycDirection.UpdateLocal);
            // History entries are keyed by the MAC string.
            UIDCDevice.SaveHistory(new Hashtable { { device.APIMac.ToString(), device } });
            Hashtable loaded = UIDCDevice.LoadHistory();
            ((UIDCDevice)loaded[device.APIMac.ToString()]).UIDescription = "edited";
            UIDCDevice.SaveHistory(loaded);
            // An entry whose device has no MAC is saved too, and the keyed device must still load.
            loaded.Add("nomac", new UIDCDevice());
            UIDCDevice.SaveHistory(loaded);

            UIDCDevice back = UIDCDevice.LoadHistory(device.APIMac);
            Assert.Equal("edited", back.UIDescription);
            Assert.Equal(device.APIMac, back.APIMac);
            Assert.Equal(_local, back.FileSyncCfg._localFolderToSyncWith);
        }

        [Fact]
        public void DialogShowsSavedSettingsAndEnablesPreviewOnlyWithAnAddress()
        {
            Configured(DCFileSycDirection.Fully).SaveDevSyncSettings();
            // IPAddress.Any counts as having no address, so Preview and Sync are disabled for it.
            foreach (IPAddress ip in new[] { IPAddress.Loopback, IPAddress.Any })
            {
                UIDCDevice device = NewDevice();
                device.APIIpAddress = ip;
                using (FrmFileSync form = new FrmFileSync(device, device._syncEngine))
                {
                    form.Show();
                    // Processes pending messages so the form's load has run before its labels are
                    // checked.
                    Application.DoEvents();
                    Assert.Contains(form.Controls.Find("lblLocalFolder", true), c => c.Text == _local);
                    Assert.Contains(form.Controls.Find("lblRemoteFolder", true), c => c.Text == _share);
                    Assert.Equal(ip != IPAddress.Any, form.Controls.Find("btnPreview", true)[0].Enabled);
                    Assert.Equal(ip != IPAddress.Any, form.Controls.Find("btnSyncnow", true)[0].Enabled);
                }
            }
        }

        [Fact]
        public void DialogEditsTheDeviceSetAfterConstruction()
        {
            UIDCDevice device = Configured(DCFileSycDirection.Fully);
            // Built for another device; the Device setter then switches the form to the configured
            // one.
            using (FrmFileSync form = new FrmFileSync(NewDevice("AA-BB-CC-DD-EE-FF"), device._syncEngine))
            {
                form.Device = device;
                form.Show();
                ((CheckBox)form.Controls.Find("checkBoxExcludeSubfolder", true)[0]).Checked = true;
                ((Button)form.Controls.Find("btnApply", true)[0]).PerformClick();
                Assert.Contains(form.Controls.Find("lblLocalFolder", true), c => c.Text == _local);
            }
            // Apply saved the checkbox into the settings of the device set through the property.
            Assert.True(NewDevice().FileSyncCfg._excludeSubFolder);
        }

        [Fact]
        public void CancelAnsweredNoDuringASyncKeepsTheDialogOpen()
        {
            UIDCDevice device = Configured(DCFileSycDirection.Fully);
            bool answeredNo = false, closedByTest = false;
            using (FrmFileSync form = new FrmFileSync(device, device._syncEngine))
            using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 300 })
            {
                // Clicks Cancel during a sync, answers the confirmation with No, then closes the form itself.
                timer.Tick += (s, e) =>
                {
                    // Any other open form is taken to be the cancel confirmation box.
                    Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != form);
                    if (box != null) { box.Controls.OfType<Button>().First(b => b.Text == "No").PerformClick(); answeredNo = true; }
                    else if (!answeredNo) form.BeginInvoke((Action)(() => ((Button)form.Controls.Find("btnCancel", true)[0]).PerformClick()));
                    else { timer.Stop(); closedByTest = true; form.Close(); }
                };
                // The state is set to Syncing by hand so the form sees a sync running when Cancel
                // is clicked; the timer starts once the form is loaded.
                form.Load += (s, e) => { device._syncEngine.Status.State = FileSyncState.Syncing; timer.Start(); };
                // The modal loop runs the timer ticks; the form is closed by the tick's last
                // branch.
                form.ShowDialog();
            }
            Assert.True(answeredNo);
            Assert.True(closedByTest);
        }

        [Fact]
        public void DeviceSubFoldersAreExcludedWhenSet()
        {
            Write(_remote, "sub/in.txt", "s");
            Write(_remote, "top.txt", "t");
            UIDCDevice device = Configured(DCFileSycDirection.UpdateLocal);
            device.FileSyncCfg._excludeSubFolder = true;
            Run(device, false);
            // Only the top-level file was copied; the device's subfolder was skipped.
            Assert.Equal(new[] { "/top.txt=t" }, Tree(_local));
        }

        [Fact]
        public void PreviewReportsChangesAndTouchesNothing()
        {
            Write(_local, "a.txt", "local");
            Write(_remote, "b.txt", "remote");
            UIDCDevice device = Configured(DCFileSycDirection.Fully);

            List<string> statuses = Run(device, true);

            Assert.Contains("Complete", statuses);
            // Preview only counts: a.txt would be created on the remote side and b.txt locally.
            SyncRunTimedata data = device._syncEngine.Status.GetRuntimeData;
            Assert.Equal(1, data._remoteCreated);
            Assert.Equal(1, data._localCreated);
            Assert.Equal(new[] { "/a.txt=local" }, Tree(_local));
            Assert.Equal(new[] { "/b.txt=remote" }, Tree(_remote));
            // Two entries in all means the preview wrote no metadata or other files.
            Assert.Equal(2, Directory.GetFileSystemEntries(_local).Length + Directory.GetFileSystemEntries(_remote).Length);
        }

        [Fact]
        public void FullSyncBringsBothSidesToTheSameFiles()
        {
            Write(_local, "keep.txt", "v1");
            Write(_local, "gone.txt", "x");
            Write(_local, "old.txt", "renamed");
            // The first sync brings both sides to the same files before the changes below.
            Run(Configured(DCFileSycDirection.Fully), false);
            Assert.Equal(Tree(_local), Tree(_remote));

            Write(_local, "newlocal.txt", "L");
            Write(_remote, @"sub/newremote.txt", "R");
            File.WriteAllText(Path.Combine(_remote, "keep.txt"), "v2");
            // The remote copy is dated a minute ahead, so it is newer than the local v1.
            File.SetLastWriteTimeUtc(Path.Combine(_remote, "keep.txt"), DateTime.UtcNow.AddMinutes(1));
            File.Delete(Path.Combine(_remote, "gone.txt"));
            File.Move(Path.Combine(_local, "old.txt"), Path.Combine(_local, "new.txt"));
            UIDCDevice device = Configured(DCFileSycDirection.Fully);
            List<string> statuses = Run(device, false);

            Assert.Contains("Complete", statuses);
            string[] expected = { "/keep.txt=v2", "/new.txt=renamed", "/newlocal.txt=L", "/sub/newremote.txt=R" };
            Assert.Equal(expected, Tree(_local));
            Assert.Equal(expected, Tree(_remote));
            SyncRunTimedata data = device._syncEngine.Status.GetRuntimeData;
            // Locally newremote is created, keep updated and gone deleted; remotely newlocal is
            // created and old renamed to new.
            Assert.Equal(new[] { 1, 0, 1, 1 }, new[] { data._localCreated, data._localRenamed, data._localUpdated, data._localDeleted });
            Assert.Equal(new[] { 1, 1, 0, 0 }, new[] { data._remoteCreated, data._remoteRenamed, data._remoteUpdated, data._remoteDeleted });
            Assert.Contains("Status: Complete", SyncLog);
        }

        [Fact]
        public void UpdateDeviceCopiesOnlyToTheDevice()
        {
            Write(_local, "a.txt", "local");
            Write(_remote, "b.txt", "remote");

            // UpdateRemote copies a.txt to the device but brings nothing back.
            Run(Configured(DCFileSycDirection.UpdateRemote), false);

            Assert.Equal(new[] { "/a.txt=local" }, Tree(_local));
            Assert.Equal(new[] { "/a.txt=local", "/b.txt=remote" }, Tree(_remote));
        }

        [Fact]
        public void CancelStopsTheSyncAndLogsIt()
        {
            for (int i = 0; i < 5; i++) Write(_local, "f" + i + ".txt", "x");
            UIDCDevice device = Configured(DCFileSycDirection.UpdateRemote);

            // Cancels on the first applied change, so exactly one of the five files reaches the
            // remote side.
            List<string> statuses = Run(device, false, eng => eng.CancelSync());

            Assert.DoesNotContain("Complete", statuses);
            Assert.Single(Tree(_remote));
            Assert.Contains("Status: Cancelled", SyncLog);
        }

        [Fact]
        public void HiddenFilesAndSubFoldersAreExcludedWhenSet()
        {
            Write(_local, ".hidden", "h");
            Write(_local, "sub/in.txt", "s");
            Write(_local, "top.txt", "t");
            UIDCDevice device = Configured(DCFileSycDirection.UpdateRemote);
            device.FileSyncCfg._excludeSubFolder = true;
            Run(device, false);
            // Hidden exclusion is not set in this test, so .hidden being left out comes from the
            // default.
            Assert.Equal(new[] { "/top.txt=t" }, Tree(_remote));

            device.FileSyncCfg._excludeHiddenSystemFile = false;
            device.FileSyncCfg._excludeSubFolder = false;
            // Runs again on the same engine with both exclusions off, so everything is copied.
            Run(device, false);
            Assert.Equal(new[] { "/.hidden=h", "/sub/in.txt=s", "/top.txt=t" }, Tree(_remote));
        }

        [Fact]
        public void MissingDeviceFolderFailsWithItsMessage()
        {
            Write(_local, "a.txt", "local");
            // Without the share folder the sync fails.
            Directory.Delete(_remote);
            UIDCDevice device = Configured(DCFileSycDirection.Fully);

            List<string> statuses = Run(device, false);

            Assert.Contains(statuses, s => s.StartsWith("Failed:") && s.EndsWith("The device folder is not accessible"));
            // Removing every "Status: " lets the check pass whether or not the log puts that label
            // between the status and its message.
            Assert.Contains("Failed:The device folder is not accessible", SyncLog.Replace("Status: ", ""));
        }
    }
}
