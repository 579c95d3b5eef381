/*
 * Checks the send-to copy, the launch of the folder-sync program and the settings validation rules
 * against real files in fresh temporary folders. Copy results arrive one per file through
 * BackgroundWorker progress reports and are sorted back into file order. The sync cases place an
 * executable script in a new working folder and read back the arguments each launch wrote.
 * ValidationResult, ValidationRule, SendToMain and NetworkConfigurationManager are given minimal
 * bodies at the end.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;
using Pritebex.DCWlan;
using Pritebex.P2PUIMain.DCSettings;
using Pritebex.P2PUIMain.SendTo;
using Pritebex.P2PUIMain.Utils;
using Xunit;

namespace P2PUIMain.Tests
{
    public class SendToCopyTests : IDisposable
    {
        /// <summary>
        /// Each instance gets its own GUID-named root. xUnit creates a new instance per test, so
        /// cases never share files, and Dispose removes the whole tree.
        /// </summary>
        readonly string _root = Path.Combine(Path.GetTempPath(), "sendto-" + Guid.NewGuid().ToString("N"));
        readonly string _src;
        readonly string _dest;

        public SendToCopyTests()
        {
            _src = Directory.CreateDirectory(Path.Combine(_root, "src")).FullName;
            _dest = Directory.CreateDirectory(Path.Combine(_root, "Users", "Public")).FullName;
        }

        public void Dispose()
        {
            Directory.Delete(_root, true);
        }

        string Source(string name, string text)
        {
            string path = Path.Combine(_src, name);
            File.WriteAllText(path, text);
            return path;
        }

        // Runs the copy as the transfer page does: on a BackgroundWorker, results through its progress.
        static List<KeyValuePair<int, DCFTManager.FileTransferEventArgs>> Copy(DCFTManager manager)
        {
            var events = new List<KeyValuePair<int, DCFTManager.FileTransferEventArgs>>();
            var worker = new BackgroundWorker { WorkerReportsProgress = true };
            worker.DoWork += (s, e) => manager.CopyFiles(worker);
            // With no synchronization context, this handler can run on a pool thread while the
            // loop below reads the list, so both sides lock it.
            worker.ProgressChanged += (s, e) => { lock (events) events.Add(new KeyValuePair<int, DCFTManager.FileTransferEventArgs>(e.ProgressPercentage, (DCFTManager.FileTransferEventArgs)e.UserState)); };
            worker.RunWorkerAsync();
            // Polls up to 100 times at 50 ms, about 5 s, until there is one result per file.
            // Otherwise it ends in the TimeoutException below.
            for (int i = 0; i < 100; i++)
            {
                lock (events)
                    if (events.Count == manager.Files.Count)
                        return events.OrderBy(p => p.Key).ToList();
                Thread.Sleep(50);
            }
            throw new TimeoutException("no result for every file");
        }

        [Fact]
        public void RelaunchFileList_IsCopiedToTheDeviceFolder_WithOneResultPerFile()
        {
            string a = Source("a.txt", "first");
            string b = Source("b.txt", "second");
            string missing = Path.Combine(_src, "gone.txt");
            DCFTManager manager = new DCFTManager();

            // Full paths are joined with '?', the form ShowFileTransferWizard splits into Files.
            // The folder it takes from them is read back below as SrcFolderPath.
            manager.ShowFileTransferWizard(string.Join("?", a, b, missing));
            manager.DestFolderPath = _dest;
            var events = Copy(manager);

            Assert.Equal(_src, manager.SrcFolderPath);
            // With three files the percentages are 33, 66 and 100, matching 100 × files done ÷ 3
            // rounded down. The missing file still gets its own report.
            Assert.Equal(new[] { 33, 66, 100 }, events.Select(p => p.Key));
            Assert.All(events, p => Assert.Equal(DCFTManager.FileTransferEventType.FT_EVENT_POSTTRANSFER, p.Value.Type));
            Assert.Equal(new[] { a, b, missing }, events.Select(p => p.Value.RawFileName));
            Assert.Equal(new[] { DCFTManager.DE_Error.DE_SUCCESS, DCFTManager.DE_Error.DE_SUCCESS, DCFTManager.DE_Error.DE_INVALIDFILES }, events.Select(p => p.Value.Error).ToArray());
            Assert.Equal("first", File.ReadAllText(Path.Combine(_dest, "a.txt")));
            Assert.Equal("second", File.ReadAllText(Path.Combine(_dest, "b.txt")));
        }

        [Fact]
        public void CopyFiles_ReportsFoldersAndBadDestinations_AndGoesOn()
        {
            string folder = Directory.CreateDirectory(Path.Combine(_src, "dir")).FullName;
            string clash = Source("clash.txt", "x");
            // A directory named clash.txt in the destination makes the copy target a folder, which
            // gives DE_FILEDESTISFLD for that file only.
            Directory.CreateDirectory(Path.Combine(_dest, "clash.txt"));
            string ok = Source("ok.txt", "y");
            DCFTManager manager = new DCFTManager { DestFolderPath = _dest };
            // Putting both failing entries before ok shows the copy goes on after each error and
            // still copies the last file.
            manager.Files = new List<string> { folder, clash, ok };

            var results = Copy(manager).Select(p => p.Value.Error).ToArray();

            Assert.Equal(new[] { DCFTManager.DE_Error.DE_INVALIDFILES, DCFTManager.DE_Error.DE_FILEDESTISFLD, DCFTManager.DE_Error.DE_SUCCESS }, results);

            // Copying into the source folder targets the file itself and gives DE_SAMEFILE. A
            // destination that does not exist gives ERRORONDEST.
            manager.DestFolderPath = _src;
            manager.Files = new List<string> { ok };
            Assert.Equal(DCFTManager.DE_Error.DE_SAMEFILE, Copy(manager).Single().Value.Error);

            manager.DestFolderPath = Path.Combine(_root, "offline");
            Assert.Equal(DCFTManager.DE_Error.ERRORONDEST, Copy(manager).Single().Value.Error);
        }
    }

    public class FolderSyncStartTests : IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor, so this folder exists when the script is
        /// written. _cwd keeps the old working folder for Dispose.
        /// </summary>
        readonly string _dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "foldersync-" + Guid.NewGuid().ToString("N"))).FullName;
        readonly string _cwd = Environment.CurrentDirectory;

        public FolderSyncStartTests()
        {
            // A stand-in FolderSyncApp.exe in the working folder (as P2PUIMain runs from its own
            // folder): it writes the arguments it got, one a line, to args-<mac>.txt.
            string exe = Path.Combine(_dir, "FolderSyncApp.exe");
            // The script writes all its arguments, one per line, to a .tmp file named after its
            // second argument, sleeps one second, then renames the file to .txt. WaitForArgs
            // therefore sees only complete files, and a launch that waits for the previous process
            // to exit appears at least a second later.
            File.WriteAllText(exe, "#!/bin/sh\nprintf '%s\\n' \"$@\" > \"$(dirname \"$0\")/args-$2.tmp\"\nsleep 1\nmv \"$(dirname \"$0\")/args-$2.tmp\" \"$(dirname \"$0\")/args-$2.txt\"\n");
            // chmod sets the execute bit so the script can be started as a program, which needs a
            // system with chmod on the path.
            System.Diagnostics.Process.Start("chmod", "+x " + exe).WaitForExit();
            Environment.CurrentDirectory = _dir;
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = _cwd;
            Directory.Delete(_dir, true);
        }

        string[] WaitForArgs(string mac)
        {
            string file = Path.Combine(_dir, "args-" + mac + ".txt");
            // Waits up to 200 × 50 ms, which is 10 s. If the file never appears, ReadAllLines
            // throws FileNotFoundException and the case fails.
            for (int i = 0; i < 200 && !File.Exists(file); i++)
                Thread.Sleep(50);
            return File.ReadAllLines(file);
        }

        [Fact]
        public void OpenFileSyncWindow_StartsFolderSyncApp_WithTheArgumentsItsMainParses()
        {
            // The name carries an apostrophe and double quotes, so matching args[3] exactly shows
            // the command-line quoting keeps them intact.
            var dev = new Device("0A1B2C3D4E5F", "192.168.49.7", "Bob's \"lab\" PC", DCDeviceType.DC_Notebook);

            Assert.True(FileSyncGlobalManager.Instance.OpenFileSyncWindow(dev));
            string[] args = WaitForArgs("0A1B2C3D4E5F");

            // as FolderSyncApp's Program.Main reads them; the window the user opens is not silent
            Assert.Equal(5, args.Length);
            // Arguments come back in this order: silent flag, MAC, IP, name, and device type as
            // its integer value.
            Assert.False(bool.Parse(args[0]));
            Assert.Equal(dev.macAddress, PhysicalAddress.Parse(args[1]));
            Assert.Equal(dev.ipAddress, IPAddress.Parse(args[2]));
            Assert.Equal(dev.name, args[3]);
            Assert.Equal(DCDeviceType.DC_Notebook, (DCDeviceType)int.Parse(args[4]));
        }

        [Fact]
        public void AutoSyncChecks_RunOneAtATime_AndTheQueueAdvancesWhenTheSyncExits()
        {
            var first = new Device("020000000001", "192.168.49.11", "one", DCDeviceType.DC_DeskTop);
            var second = new Device("020000000002", "192.168.49.12", "two", DCDeviceType.DC_DeskTop);

            // The two checks are queued back to back. The first launch must write its file before
            // the second, which is read only after the first process has exited.
            FileSyncGlobalManager.Instance.AddAutoSyncCheckingrequest(first);
            FileSyncGlobalManager.Instance.AddAutoSyncCheckingrequest(second);
            Assert.False(FileSyncGlobalManager.Instance.OpenFileSyncWindow(second));

            // Index 0 is the silent flag, which is true for an automatic check, and index 3 is the
            // device name.
            Assert.Equal(new[] { "True", "one" }, WaitForArgs("020000000001").Where((a, i) => i == 0 || i == 3));
            Assert.Equal("two", WaitForArgs("020000000002")[3]);
        }

        /// <summary>
        /// Besides the four values given to the constructor, it returns fixed values.
        /// PropertyChanged keeps no subscribers, so no change is ever raised.
        /// </summary>
        class Device : DCDevice
        {
            public Device(string mac, string ip, string name, DCDeviceType type)
            {
                macAddress = PhysicalAddress.Parse(mac);
                ipAddress = IPAddress.Parse(ip);
                this.name = name;
                this.type = type;
            }
            public PhysicalAddress macAddress { get; private set; }
            public string name { get; private set; }
            public string friendlyName { get { return name; } }
            public IPAddress ipAddress { get; private set; }
            public IPAddress ip6Address { get { return null; } }
            public DCDeviceType type { get; private set; }
            public long StartTime { get { return 0; } }
            public long LastTime { get { return 0; } }
            public uint AID { get { return 0; } }
            public ReadOnlyObservableCollection<DCDeviceProperties> properties { get { return null; } }
            public List<string> sharedFolders { get { return null; } }
            public bool browsable { get { return true; } }
            public DCP2PDevice p2pDevice { get { return null; } }
            public string Description { get { return name; } }
            public PhysicalAddress Address { get { return macAddress; } }
            public DCDeviceType Category { get { return type; } }
            public event PropertyChangedEventHandler PropertyChanged { add { } remove { } }
        }
    }

    public class SettingsValidationRuleTests : IDisposable
    {
        /// <summary>
        /// The folder is created under the user's Personal folder because the share-folder rule
        /// accepts folders of the user's profile. It is deleted recursively after each case.
        /// </summary>
        readonly string _home = Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "rules-" + Guid.NewGuid().ToString("N"))).FullName;

        public void Dispose()
        {
            Directory.Delete(_home, true);
        }

        [Fact]
        public void NumberRange_AcceptsOnlyNumbersWithinTheBounds()
        {
            // MinimumLength and MaximumLength act as inclusive numeric bounds, not text lengths:
            // 65535 passes, while 0 and 65536 get ErrorMessage. Text that is not a number gets the
            // fixed format message instead.
            var rule = new NumberRangeValidationRule { MinimumLength = 1, MaximumLength = 65535, ErrorMessage = "port" };

            Assert.True(rule.Validate("8080", CultureInfo.InvariantCulture).IsValid);
            Assert.True(rule.Validate("65535", CultureInfo.InvariantCulture).IsValid);
            Assert.Equal("port", rule.Validate("0", CultureInfo.InvariantCulture).ErrorContent);
            Assert.Equal("port", rule.Validate("65536", CultureInfo.InvariantCulture).ErrorContent);
            Assert.Equal("Invalid number format", rule.Validate("80a", CultureInfo.InvariantCulture).ErrorContent);
        }

        [Fact]
        public void String_RejectsEmptyText()
        {
            var rule = new StringValidationRule { ErrorMessage = "name" };

            Assert.True(rule.Validate("Public", CultureInfo.InvariantCulture).IsValid);
            Assert.Equal("name", rule.Validate("", CultureInfo.InvariantCulture).ErrorContent);
            Assert.False(rule.Validate(null, CultureInfo.InvariantCulture).IsValid);
        }

        [Fact]
        public void ShareFolder_WantsAnExistingFolderOfTheUsersProfile()
        {
            var rule = new ShareFolderValidationRule { ErrorMessage = "folder" };

            Assert.True(rule.Validate(_home, CultureInfo.InvariantCulture).IsValid);
            Assert.Equal("folder", rule.Validate(Path.Combine(_home, "none"), CultureInfo.InvariantCulture).ErrorContent);
            // An empty path gets its own message, beginning "Empty path", instead of ErrorMessage.
            Assert.StartsWith("Empty path", (string)rule.Validate("", CultureInfo.InvariantCulture).ErrorContent);
        }

        [Fact]
        public void UploadPath_WantsAnExistingFolderInsideTheSharedFolder()
        {
            string upload = Directory.CreateDirectory(Path.Combine(_home, "share", "upload")).FullName;
            string elsewhere = Directory.CreateDirectory(Path.Combine(_home, "other")).FullName;
            // ConfigurationManager.Instance is a single shared object, so this path stays set
            // after the case ends. The upload rule checks candidate folders against it.
            ConfigurationManager.Instance.NetworkConfigurationManager.HttpDownloadFullPath = Path.Combine(_home, "share");
            var rule = new UploadPathValidationRule { ErrorMessage = "upload" };

            Assert.True(rule.Validate(upload, CultureInfo.InvariantCulture).IsValid);
            Assert.Equal("upload", rule.Validate(elsewhere, CultureInfo.InvariantCulture).ErrorContent);
            Assert.Equal("upload", rule.Validate(Path.Combine(_home, "share", "none"), CultureInfo.InvariantCulture).ErrorContent);
        }

        [Fact]
        public void TypeCheck_TakesTheTypeItself_ItsSubclassesAndInterfaces()
        {
            // The first type is accepted as the second when it is the same type, a subclass or an
            // implementer of that interface, but not when going from base to derived.
            Assert.True(Tools.IsTypeCostable(typeof(ArgumentException), typeof(ArgumentException)));
            Assert.True(Tools.IsTypeCostable(typeof(ArgumentNullException), typeof(ArgumentException)));
            Assert.True(Tools.IsTypeCostable(typeof(string), typeof(IComparable)));
            Assert.False(Tools.IsTypeCostable(typeof(ArgumentException), typeof(ArgumentNullException)));
        }
    }
}

// The WPF and settings types the compiled-in sources use, which can't load under Mono.
namespace System.Windows.Controls
{
    /// <summary>
    /// Holds the validity flag and the error object. ValidResult builds a new valid result, with a
    /// null error, on every read.
    /// </summary>
    public class ValidationResult
    {
        public ValidationResult(bool isValid, object errorContent) { IsValid = isValid; ErrorContent = errorContent; }
        public bool IsValid { get; private set; }
        public object ErrorContent { get; private set; }
        public static ValidationResult ValidResult { get { return new ValidationResult(true, null); } }
    }

    public abstract class ValidationRule
    {
        public abstract ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo);
    }
}

namespace Pritebex.P2PUIMain.SendTo
{
    /// <summary>
    /// Show has an empty body, so calls to it return at once without opening anything.
    /// </summary>
    class SendToMain
    {
        public void Show() { }
    }
}

namespace Pritebex.P2PUIMain.DCSettings
{
    /// <summary>
    /// Holds only HttpDownloadFullPath, the share path that the upload rule reads and the
    /// UploadPath case sets.
    /// </summary>
    public class NetworkConfigurationManager
    {
        public string HttpDownloadFullPath { get; set; }
    }
}
