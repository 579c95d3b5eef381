using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Xunit;

namespace DCAdmin.Tests
{
    /// <summary>
    /// Runs DCAdmin.exe under mono as its callers start it, with the firewall and WMI stand-ins'
    /// files, the registry and the log folder in a temp folder that is also the current folder.
    /// </summary>
    public class DCAdminTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so the constructor and Dispose bracket every
        /// test, and each test gets its own folder from a 32-hex-digit Guid.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "dcadmin-" + Guid.NewGuid().ToString("N"));
        static readonly string Exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DCAdmin.exe");

        public DCAdminTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Log throws FileNotFoundException when the child wrote no log under the folder it was
        /// given as XDG_DATA_HOME.
        /// </summary>
        string LogFile { get { return Path.Combine(dir, "data", "Pritebex", "DirectConnect", "MivoVelAdminLog.log"); } }

        string Log { get { return File.ReadAllText(LogFile); } }

        ProcessStartInfo StartInfo(string fileName, string arguments)
        {
            // Environment variables on a ProcessStartInfo only take effect with UseShellExecute
            // off. The working folder becomes DCAdmin's current folder, which the DNS/DHCP test
            // relies on.
            ProcessStartInfo psi = new ProcessStartInfo(fileName, arguments) { UseShellExecute = false, WorkingDirectory = dir };
            psi.EnvironmentVariables["XDG_DATA_HOME"] = Path.Combine(dir, "data");
            psi.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(dir, "reg");
            psi.EnvironmentVariables["NETFW_RULES_FILE"] = Path.Combine(dir, "rules.txt");
            psi.EnvironmentVariables["WMI_SHARES_FILE"] = Path.Combine(dir, "shares.txt");
            // MONO_IOMAP=all lets Mono resolve paths written with backslashes or in a different
            // letter case.
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            return psi;
        }

        void Run(params string[] args)
        {
            // The exe path and each argument are wrapped in double quotes, so a word with spaces
            // such as "My files" reaches DCAdmin as one argument.
            using (Process p = Process.Start(StartInfo("mono", "\"" + Exe + "\" " + string.Join(" ", args.Select(a => "\"" + a + "\"")))))
                Assert.True(p.WaitForExit(60000), "DCAdmin did not exit");
        }

        string[][] Lines(string file)
        {
            file = Path.Combine(dir, file);
            return File.Exists(file) ? File.ReadAllLines(file).Select(l => l.Split('\t')).ToArray() : new string[0][];
        }

        string[][] Rules { get { return Lines("rules.txt").Where(f => f[0] == "rule").ToArray(); } }

        [Fact]
        public void FwHttp_AddsRuleForRegistryInstallPath_AndReplacesItOnAnotherPort()
        {
            // Mono keeps HKLM as folders of values.xml; OSInfo on x64 picks the Wow6432Node key.
            string key = Path.Combine(dir, "reg", "LocalMachine", "software",
                RuntimeInformation.OSArchitecture == Architecture.X64 ? "wow6432node" : "", "talvavan pritebex direct connect");
            Directory.CreateDirectory(key);
            File.WriteAllText(Path.Combine(key, "values.xml"), "<values><value name=\"InstallationPath\" type=\"string\">/opt/pritebex</value></values>");

            Run("-fw", "-http", "8080");
            string[] rule = Rules.Single();
            // Fields follow FWRule.ToLine. Protocol 6 is TCP, profiles 6 is private 2 plus public
            // 4, and action 1 is allow. The application path joins the registry value to the exe
            // name with a backslash.
            Assert.Equal(new[] { "rule", "DC_HTTP_RULE", "Allow incoming network traffic to Pritebex HTTP Server", "/opt/pritebex\\P2PUIMain.exe",
                "6", "8080", "Pritebex Firewall Rule Group", "6", "1", "True", "Wireless" }, rule);
            Assert.Contains("Http port changed to 8080", Log);

            // Upper-case switches work too, and Single proves the second port replaced the rule
            // instead of adding one.
            Run("-FW", "-HTTP", "9090");
            Assert.Equal("9090", Rules.Single()[5]);
        }

        [Fact]
        public void FwHttp_PortNotANumber_UsesPort80AndRejectsTheWord()
        {
            Run("-fw", "-http", "abc");
            Assert.Equal("80", Rules.Single()[5]);
            Assert.Contains("Invalid http port, so taking default as 80", Log);
            Assert.Contains("Error: 0 : exception occurred while iterating exceptionDesc = Invalid command line arguments", Log);
        }

        [Fact]
        public void FwDnsDhcp_AddsUdpRuleForCurrentFolder_AndDeleteRulesRemovesBoth()
        {
            Run("-fw", "-http", "8080", "-dnsdhcp", "x", "y");
            string[] rule = Rules.Single(f => f[1] == "DC_DHCP / DNS_RULE");
            Assert.Equal(dir + "\\DCDhcpService.exe", rule[3]);
            // Protocol 17 is UDP, and both ports go in one comma-separated LocalPorts field.
            Assert.Equal(new[] { "17", "53,67" }, rule.Skip(4).Take(2));
            Assert.Equal(2, Rules.Length);

            Run("-fw", "-deleterules");
            Assert.Empty(Rules);
            Assert.Contains("http and dns dhcp firewall rules removed", Log);
        }

        [Fact]
        public void Fw_UnknownWord_LeavesFirewallUntouched()
        {
            Run("-fw", "-bogus");
            Assert.Empty(Rules);
            Assert.Contains("Error: 0 : exception occurred while iterating exceptionDesc = Invalid command line arguments", Log);
        }

        [Fact]
        public void Fps_EnableSharesFolderForEveryone_DisableRemovesShare()
        {
            string folder = Directory.CreateDirectory(Path.Combine(dir, "pub")).FullName;

            Run("-fps", folder, "Public", "My files", "enable");
            // These are the share fields as ShareStore writes them: name, path, description, type,
            // then trustee:mask for each access entry. The read-only run below writes a different
            // mask.
            Assert.Equal(new[] { "Public", folder, "My files", "0", "Everyone:2032127" }, Lines("shares.txt").Single());
            // Group field 1 is the mask of profiles the group is enabled for, here 6 = private 2 |
            // public 4. The group is matched by the end of its name.
            Assert.Equal("6", Lines("rules.txt").Single(f => f[0] == "group" && f[2].EndsWith("firewallapi.dll,-23000"))[1]);

            Run("-fps", folder, "Public", "My files", "disable");
            Assert.Empty(Lines("shares.txt"));
            Assert.Contains("Unsharing the folder", Log);

            Run("-fps", folder, "Public", "My files", "enable", "readonly");
            Assert.Equal("Everyone:1179817", Lines("shares.txt").Single()[4]);
        }

        [Fact]
        public void DomainProfile_RuleAndFileSharingGroupKeepIt()
        {
            Environment.SetEnvironmentVariable("NETFW_PROFILE_TYPES", "1");
            try
            {
                Run("-fw", "-http", "8080");
                Run("-fps", Directory.CreateDirectory(Path.Combine(dir, "pub")).FullName, "Public", "My files", "enable");
            }
            finally
            {
                Environment.SetEnvironmentVariable("NETFW_PROFILE_TYPES", null);
            }
            // With the current profile reported as domain (1), the rule and the file sharing group
            // both carry mask 1 instead of 6.
            Assert.Equal("1", Rules.Single()[7]);
            Assert.Equal("1", Lines("rules.txt").Single(f => f[0] == "group")[1]);
        }

        [Fact]
        public void Fps_TooFewWords_DoesNothing()
        {
            Run("-fps", dir, "Public", "My files");
            Assert.Empty(Lines("shares.txt"));
            Assert.Empty(Lines("rules.txt"));
            Assert.Contains("Invalid command line arguments", Log);
        }

        [Fact]
        public void ShutdownUi_ClosesUiAtOnce_GivesServiceProcessFiveSecondsThenKillsIt()
        {
            // These copies of /bin/sleep carry the two process names used here, and each sleeps 60
            // seconds.
            string service = Path.Combine(dir, "DCWpaSupplicant"), ui = Path.Combine(dir, "P2PUIMain");
            File.Copy("/bin/sleep", service);
            File.Copy("/bin/sleep", ui);
            using (Process p = Process.Start(StartInfo(service, "60")))
            using (Process u = Process.Start(StartInfo(ui, "60")))
            using (Process admin = Process.Start(StartInfo("mono", "\"" + Exe + "\" -shutdownui")))
            {
                Stopwatch watch = Stopwatch.StartNew();
                // The UI process must end within 4 seconds while the service process is still
                // running.
                Assert.True(u.WaitForExit(4000), "P2PUIMain not closed");
                Assert.False(p.HasExited);
                Assert.True(admin.WaitForExit(60000), "DCAdmin did not exit");
                // The watch starts only after DCAdmin is launched, so the bound is half a second
                // under the five-second wait.
                Assert.True(watch.ElapsedMilliseconds >= 4500, "killed after " + watch.ElapsedMilliseconds + " ms");
                Assert.True(p.WaitForExit(5000));
            }
            Assert.Contains("Request to shut down Host UI", Log);
            Assert.DoesNotContain("exception", Log);
        }

        [Fact]
        public void NoArguments_ShowsInvalidArgumentsBoxAndLogsError()
        {
            // Main runs in a domain of its own with DCAdmin.exe.config, as in its process; the box is
            // closed from a timer once it is open.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(dir, "data"));
            AppDomain domain = AppDomain.CreateDomain("DCAdmin", null,
                new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = Exe + ".config" });
            try
            {
                // BoxCloser derives from MarshalByRefObject, so this returns a proxy, and
                // RunAndCloseBox runs inside the new domain where DCAdmin's forms live.
                BoxCloser closer = (BoxCloser)domain.CreateInstanceAndUnwrap(typeof(BoxCloser).Assembly.FullName, typeof(BoxCloser).FullName);
                Assert.True(closer.RunAndCloseBox(Exe));
            }
            finally
            {
                AppDomain.Unload(domain);
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", null);
            }
            // Without MONO_IOMAP in this process the log path's backslashes stay in the file name.
            string log = File.Exists(LogFile) ? Log : File.ReadAllText(Path.Combine(dir, "data\\Pritebex\\DirectConnect\\MivoVelAdminLog.log"));
            Assert.Contains("Error: 0 : No Command line arguments specified by caller", log);
        }
    }

    /// <summary>
    /// Runs DCAdmin in the current AppDomain while a timer closes any open form, and reports
    /// whether one was ever seen.
    /// </summary>
    public class BoxCloser : MarshalByRefObject
    {
        public bool RunAndCloseBox(string exe)
        {
            bool shown = false;
            // The timer fires after 500 ms and then every 500 ms on a thread-pool thread, so Close
            // goes to each form's own thread through BeginInvoke. Disposing the timer after
            // ExecuteAssembly returns stops the polling.
            using (new System.Threading.Timer(_ =>
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().ToArray())
                {
                    shown = true;
                    box.BeginInvoke(new Action(box.Close));
                }
            }, null, 500, 500))
                AppDomain.CurrentDomain.ExecuteAssembly(exe);
            return shown;
        }
    }
}
