/*
 * Parses the command line and runs each requested admin action: firewall rules (-fw), closing the
 * product's UI and service processes (-shutdownui), and creating or removing a folder share along
 * with file and printer sharing (-fps). Main calls InitAdminTrace first because every other method
 * writes through the shared static trace source, which sends errors and warnings to the event log
 * and everything to a file listener taken from configuration. Switches are matched
 * case-insensitively in one pass; words a switch consumes are visited again by the outer loop but
 * match no case unless they equal a switch name. Failures are logged, not returned as an exit
 * code.
 */
using System;
using System.Management;
using System.Security.Principal;
using System.Diagnostics;
using System.Windows.Forms;
using System.Net.Sockets;
using System.IO;
using DCFWHelper;

namespace DCAdmin
{
    static class Program
    {
        /// <summary>
        /// Created by InitAdminTrace; every logging call assumes it is already set.
        /// </summary>
        static AdminTraceSource _traceSource = null;
        static string eventLogsrc = "MivoVelAdmin";
        static string logName = "MivoVelAdminLog";
        static string logFileName = "";
        /// <summary>
        /// Size in bytes at which BackupLogFile renames the log before a new run appends to it.
        /// </summary>
        static long maxlogFileSize = 1000000; //1 MB

        [STAThread]
        static void Main(string[] args)
        {
            InitAdminTrace();
            _traceSource.TraceInformation("DCAdmin started");        
            if (args.Length > 0)
			{
				for (int i = 0; i < args.Length; i++)
				{
					switch (args[i].ToLower())
					{
						case "-fw":
                            _traceSource.TraceInformation("Request to change firewall rule");
                            if (args.Length < 2)
							{
								MessageBox.Show("Invalid command line arguments");
                                _traceSource.TraceEvent(TraceEventType.Error, 0, "Invalid Firewall command line Args");
								return;
							}
							else
							{
								FWConfig fwHelper = new FWConfig();
								if (fwHelper == null)
								{
                                    _traceSource.TraceEvent(TraceEventType.Error, 0, "unable to create an instance of FWConfig");
									return;
								}

								// Counts applied sub-options; an unknown word raises the caught
								// invalid-arguments error only while this is still zero, and is
								// silently passed over afterwards.
								int numChangeCt = 0;
								for (int j = i + 1; j < args.Length; j++)
								{
                                    try
									{
										// Matched with Contains, not equality, so any word holding
										// '-http' matches. The next word is the port; if it is
										// missing or not a number the rule is made for 80 and that
										// word is not skipped, e.g. '-http abc' uses 80 and then
										// reaches 'abc' as an unknown word.
										if (args[j].ToLower().Contains("-http"))
										{
											int httpPort = 80;
											try
											{
												httpPort = Int32.Parse(args[j + 1]);
											}
											catch
											{
												fwHelper.HttpFWRule(httpPort);
                                                _traceSource.TraceInformation("Invalid http port, so taking default as 80");
												continue;
											}
											fwHelper.HttpFWRule(httpPort);
                                            _traceSource.TraceInformation("Http port changed to " + httpPort.ToString());
											// Skips the port word just consumed.
											j++;
											numChangeCt++;
										}
										else if (args[j].ToLower().Contains("-dnsdhcp"))
										{
											int dnsPort = 53;
											int dhcpPort = 67;

											fwHelper.DhcpDnsFWRule();
                                            _traceSource.TraceInformation("dns dhcp ports changed to " + dnsPort.ToString() + " " + dhcpPort.ToString());
                                            // Passes over the next two words, so callers put two
                                            // values after -dnsdhcp; their contents are never read
                                            // and the rule always uses 53 and 67.
                                            j += 2;
											numChangeCt++;
										}
										else if (args[j].ToLower().Contains("-deleterules"))
										{
											try
											{
												fwHelper.RemoveAllRules();
                                                _traceSource.TraceInformation("http and dns dhcp firewall rules removed");
											}
											catch(Exception e)
											{
                                                _traceSource.TraceEvent(TraceEventType.Error, 0, "Exception while trying to remove firewall rules excepDesc = " + e.Message);
											}
											// Removal doesn't count as a change, so a following
											// unknown word still raises the invalid-arguments
											// error.
											continue;
										}
										else if (numChangeCt == 0)
										{
											throw new ApplicationException("Invalid command line arguments");
										}
									}
									catch (Exception e)
									{
										_traceSource.TraceEvent(TraceEventType.Error, 0, "exception occurred while iterating exceptionDesc = " + e.Message);
									}
								}
								continue;
							}
						case "-shutdownui":
                            // Closes the UI windows first, then gives each service process up to 5
                            // seconds to exit before killing it.
                            _traceSource.TraceInformation("Request to shut down Host UI");
                            try
                            {
                                ShutdownProcess("DirectDisplayA");
                                ShutdownProcess("P2PUIMain");
                                WaitForProcessExit("DCWpaSupplicant");
                                WaitForProcessExit("DCDhcpService");
                            }
                            catch (Exception e)
                            {
                                _traceSource.TraceEvent(TraceEventType.Error, 0, "exception in ShutdownUI, excepDesc = " + e.Message);
                            }
                            continue;
						case "-fps": //file and printing sharing enable/disable

                            _traceSource.TraceInformation("Entering -fps index = " + args.Length);

                            // -fps takes four following words: folder path, share name,
                            // description and 'enable' or 'disable', and an optional 'readonly'
                            // that shares the folder for reading only; with fewer, the switch is
                            // logged and skipped.
                            if (i + 4 >= args.Length)
                            {
                                _traceSource.TraceInformation("Invalid command line arguments");
                                continue;
                            }

							try
							{
								FWConfig fwHelper = new FWConfig();
								if (fwHelper == null)
								{
                                    _traceSource.TraceEvent(TraceEventType.Error, 0 , "unable to create an instance of FWConfig");
									return;
								}
								// Compared case-sensitively, unlike the switches, and any other
								// word does nothing. Disabling removes the share but leaves the
								// firewall rule group enabled.
								if (args[i + 4] == "enable")
								{
									fwHelper.EnableFilePrinterSharing(true);
									EnableShare(args[i+1], args[i+2], args[i+3], true, i + 5 < args.Length && args[i + 5] == "readonly");
								}
								else if (args[i + 4] == "disable")
								{
									EnableShare(args[i+1], args[i+2], args[i+3], false, false);
								}
							}
							catch(Exception e) 
							{
                                _traceSource.TraceInformation(e.Message);
							}
							continue;
					}
				}
				return;
			}

            
			// Reached only when there are no arguments at all.
			MessageBox.Show("Invalid Command line arguements");            
            _traceSource.TraceEvent(TraceEventType.Error, 0, "No Command line arguments specified by caller");
        }


        /// <summary>
        /// Exposes the shared trace source to other code.
        /// </summary>
        public static TraceSource source
        {
            get
            {
                return _traceSource;
            }
        }

        /// <summary>
        /// Waits up to 5 seconds for each matching process in turn and kills any that is still
        /// running, so several instances can add up to 5 seconds each.
        /// </summary>
        static private void WaitForProcessExit(string processName)
        {
            Process[] processes = Process.GetProcessesByName(processName);
            foreach (Process proc in processes)
            {
                // Polled: Mono's WaitForExit returns at once for a process it did not start.
                for (int waited = 0; waited < 5000 && !proc.HasExited; waited += 100)
                    System.Threading.Thread.Sleep(100);
                if (!proc.HasExited)
                {
                    proc.Kill();
                }
            }

        }
        
        /// <summary>
        /// Sends WM_CLOSE to the top-level windows of only the first process with this name,
        /// because the loop breaks after one; the process id reaches the callback as the
        /// EnumWindows lParam. The process itself is not waited on here.
        /// </summary>
        static private void ShutdownProcess(string name)
        {
            Process[] processes = Process.GetProcessesByName(name);
            int processId;
            foreach (Process process in processes)
            {
                processId = process.Id;
                WinAPIHelper windowHelper = new WinAPIHelper();
                WinAPIHelper.EnumWindows(new WinAPIHelper.EnumWindowsProc(windowHelper.WindowEnum), processId);
                break;
            }
        }

        /// <summary>
        /// Sets the trace source to full level. The event log listener is filtered to errors,
        /// warnings and activity tracing, so TraceInformation calls reach only the other listeners.
        /// Creating an event source needs admin rights; a failure is only written to debug output,
        /// and file logging still goes ahead.
        /// </summary>
        public static void InitAdminTrace()
        {
            _traceSource = new AdminTraceSource("DCAdminTrace");
            _traceSource.Switch.Level = SourceLevels.All;

            try
            {
                // create Event Logs Log instance
                if (!EventLog.SourceExists(eventLogsrc))
                {
                    EventLog.CreateEventSource(eventLogsrc, logName);
                }

                EventLogTraceListener eventLogs = new EventLogTraceListener(eventLogsrc);
                eventLogs.Filter = new EventTypeFilter(SourceLevels.Error | SourceLevels.Warning | SourceLevels.ActivityTracing);

                _traceSource.Listeners.Add(eventLogs);
            }
            catch (Exception e)
            {
                System.Diagnostics.Debug.WriteLine(e.Message);
            }

            // A listener named DCAdminListener can only come from the application's configuration;
            // without it there is no file log. When it is a TextWriterTraceListener, its writer is
            // pointed at the log under local application data, opened for appending.
            TraceListener iListener = _traceSource.Listeners["DCAdminListener"];
            if (iListener != null)
            {
                // Logs\\common\\log file path
                String path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) +
                                "\\Pritebex\\DirectConnect";

                if (!Directory.Exists(path))
                {
                        Directory.CreateDirectory(path);
                }

                logFileName = path + @"\" + logName + ".log";

                // is it file logging ?
                if (iListener.GetType() == typeof(TextWriterTraceListener))
                {
                    // o.K, do we need to back up the file to reduce the file size ?
                    if (File.Exists(logFileName))
                    {
                        // Rotation runs before the writer opens the file, so this process holds no
                        // handle that would block the rename.
                        BackupLogFile();
                    }

                    TextWriterTraceListener twListener = (TextWriterTraceListener)iListener;
                    twListener.Writer = new StreamWriter(logFileName, true);
                }
            }
        }


        /// <summary>
        /// Renames the log to BackFileName() once it reaches maxlogFileSize; smaller files are kept
        /// and appended to. Errors, such as a backup of the same name already existing, are
        /// swallowed and the log stays in place.
        /// </summary>
        private static void BackupLogFile()
        {
            try
            {
                FileInfo fi = new FileInfo(logFileName);

                if (fi.Length >= maxlogFileSize)
                {
                    fi.MoveTo(BackFileName());
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Appends a suffix of two-digit year, month, day, 24-hour hour and minute, so two
        /// rotations within one minute map to the same name.
        /// </summary>
        private static string BackFileName()
        {
            return logFileName + "." + DateTime.Now.ToString("yy-MM-dd-HH-mm");
        }

		/// <summary>
		/// Creates or removes a disk share through WMI Win32_Share. Returns true on success and
		/// also when disabling a folder that isn't shared; returns false when WMI reports a nonzero
		/// ReturnValue or anything throws.
		/// </summary>
		private static bool EnableShare(string folderPath, string shareName, string description, bool enable, bool readOnly)
		{
            try
            {
			    ManagementBaseObject wmiObj = null;

                if (enable)
                {
                    _traceSource.TraceInformation("Sharing the folder");

                    ManagementClass managementClass = new ManagementClass("Win32_Share");
                    ManagementBaseObject InParams = managementClass.GetMethodParameters(enable ? "Create" : "Delete");

                    InParams["Description"] = description;
                    InParams["Name"] = shareName;
                    InParams["Path"] = folderPath;
                    // Type 0 is a disk drive share; IsSharedFolder matches on the same type.
                    InParams["Type"] = 0x0;

                    // S-1-1-0 is the well-known Everyone SID; its account name is looked up rather
                    // than written literally because account names are localized.
                    SecurityIdentifier sid = new SecurityIdentifier("S-1-1-0");
                    NTAccount everyone = (NTAccount)sid.Translate(typeof(NTAccount));
                    string everyoneName = everyone.ToString();

                    byte[] sidArray = new byte[sid.BinaryLength];

                    sid.GetBinaryForm(sidArray, 0);

                    ManagementClass trustee = new ManagementClass(new ManagementPath("Win32_Trustee"), null);
                    trustee["Name"] = everyoneName;
                    trustee["SID"] = sidArray;

                    // A single allow ACE (AceType 0) for that trustee makes up the whole DACL.
                    ManagementClass userace = new ManagementClass(new ManagementPath("Win32_Ace"), null);
                    // Full control (2032127), or read (1179817) for a read-only share.
                    userace["AccessMask"] = readOnly ? 1179817 : 2032127;
                    userace["AceFlags"] = 3;
                    userace["AceType"] = 0;
                    userace["Trustee"] = trustee;

                    ManagementClass securitydescriptor = new ManagementClass("Win32_SecurityDescriptor");
                    securitydescriptor.Properties["ControlFlags"].Value = 4;//SE_DACL_PRESENT 
                    securitydescriptor.Properties["DACL"].Value = new object[] { userace };

                    InParams["Access"] = securitydescriptor;

                    wmiObj = managementClass.InvokeMethod("Create", InParams, null);
                }
                else
                {   // makesure it is shared before trying to unshare
                    if (IsSharedFolder(folderPath, shareName))
                    { 
                        _traceSource.TraceInformation("Unsharing the folder");
                        // Backslashes and single quotes in the share name are escaped so the WMI
                        // object path stays well formed.
                        ManagementObject share = new ManagementObject(String.Format("\\\\.\\root\\cimv2:Win32_Share.Name='{0}'", shareName.Replace("\\", "\\\\").Replace("'", "\\'")));
                        wmiObj = share.InvokeMethod("delete", null, null);
                    }
                }

                if (wmiObj != null)
                {
                    uint rc = (uint)wmiObj.Properties["ReturnValue"].Value;
                    if (rc != 0)
                    {
                        _traceSource.TraceInformation("Failed to share or unshare the folder");
                        return false;
                    }
                }
                return true;
			}
			catch
			{
				_traceSource.TraceEvent(TraceEventType.Error, 0, "Exception on sharing or unsharing the folder");
				return false;
			}
		}

        /// <summary>
        /// Scans every share and needs type, path and name all to match exactly; the comparison is
        /// ordinal and case-sensitive, so a path that differs only in case counts as not shared.
        /// </summary>
        private static bool IsSharedFolder(string folderPath, string shareName)
        {
            ManagementClass managementClass = new ManagementClass("Win32_Share");
            ManagementObjectCollection moCollection = managementClass.GetInstances();

            foreach (ManagementObject share in moCollection)
            {
                if (share["Type"].ToString() == "0" &&
                    folderPath == share["Path"].ToString() &&
                    shareName == share["Name"].ToString())
                {
                    return true;
                }
            }
            return false;
        }
	}
}
