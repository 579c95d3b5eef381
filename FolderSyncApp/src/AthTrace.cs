/*
 * Routes the program's log messages through one TraceSource. Init builds the source and adds an
 * event-log listener that passes only warnings, errors and activity events. If a listener named
 * DCListener is a TextWriterTraceListener, Init points it at a log file in local application data,
 * after keeping the previous run's file as a backup. Every logging method stamps the message with
 * the time and thread id, and does nothing until Init has run, since the source is null before
 * then. Logging never throws to callers, because each method swallows its own exceptions.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.IO;
using System.Threading;

namespace Pritebex.FolderSyncApp
{
	class AthTrace
	{
		/// <summary>
		/// Null until Init runs; every logging method checks it first.
		/// </summary>
		private static TraceSource _traceSource = null;
		private static string eventLogsrc = "AthDirectConnect";
		private static string logName = "MivoVelFolderSync";

		private static string logFileName = "";

		public static TraceSource source
		{
			get
			{
				return _traceSource;
			}
		}
		public static void Init()
		{
			_traceSource = new TraceSource("DCTrace");
			_traceSource.Switch.Level = SourceLevels.All;
			try
			{
				// Creating an event source needs administrative rights. If that or the listener
				// setup fails, the catch skips the event-log listener and file logging still goes
				// ahead.
				if (!EventLog.SourceExists(eventLogsrc))
				{
					EventLog.CreateEventSource(eventLogsrc, logName);
				}
				EventLogTraceListener eventLogTraceListener = new EventLogTraceListener(eventLogsrc);
				// The filter passes Critical, Error and Warning plus activity events such as
				// Start. So Information(msg, id) reaches the event log, while plain Information
				// and Debug do not.
				eventLogTraceListener.Filter = new EventTypeFilter(
							  SourceLevels.Warning | SourceLevels.ActivityTracing);
				_traceSource.Listeners.Add(eventLogTraceListener);
			}
			catch (Exception)
			{
			}

			// TraceSource loads the listeners named in the application configuration. Without one
			// named DCListener, no log file is opened.
			TraceListener listenr = _traceSource.Listeners["DCListener"];
			if (listenr != null)
			{
				string logPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)
					+ @"\Pritebex\DirectConnect";
				if (!Directory.Exists(logPath))
				{
					Directory.CreateDirectory(logPath);
				}
				logFileName = logPath + "\\" + logName + ".log";
				if (listenr.GetType() == typeof(TextWriterTraceListener))
				{
					// Moving the old file aside first means each run starts a fresh log, and only
					// the one previous run is kept.
					if (File.Exists(logFileName))
					{
						string bakFileName = logPath + "\\" + logName + "Last.log";
						BackupLogFile(logFileName, bakFileName);
					}

					TextWriterTraceListener twtr = (TextWriterTraceListener)listenr;
					try
					{
						twtr.Writer = new StreamWriter(logFileName, true);
					}
					catch
					{
						;//Log need to write to file, but maybe occupied, skip.
					}
				}
			}

			DateTime dt = DateTime.Now;
			AthTrace.Debug("Direct Connect Startup === " +
				dt.ToString("MM/dd/yyyy HH:mm:ss.fff"));
		}
		private static void BackupLogFile(string filename,
			string backupFileName)
		{
			try
			{
				File.Delete(backupFileName);
				File.Move(filename, backupFileName);
			}
			catch (Exception e)
			{
				Warning("Failed to save device information: " + e.Message);
			}
		}
		private static string AddMsgInfo(string msg)
		{
			DateTime dt = DateTime.Now;
			// For example, at 14:03:07.125 on managed thread 10 this gives "14:03:07.125  [ A]
			// msg". The thread id is in hex, right-aligned to two characters, and there are two
			// spaces because the time format ends in a space.
			return String.Format("{0} [{1,2:X}] {2}",
				dt.ToString("HH:mm:ss.fff "),
				Thread.CurrentThread.ManagedThreadId,
				msg);
		}
		public static void Error(string msg)
		{
			try
			{
				msg = AddMsgInfo(msg);
				if (_traceSource != null)
				{
					_traceSource.TraceEvent(TraceEventType.Error, (int)LogCategory.Repairable, msg);
				}
			}
			catch
			{
			}
		}
		public static void Error(LogCategory cat, string msg)
		{
			try
			{
				msg = AddMsgInfo(msg);
				if (_traceSource != null)
				{
					_traceSource.TraceEvent(TraceEventType.Error, (int)cat, msg);
				}
			}
			catch
			{
			}
		}
		public static void Error(LogCategory cat, AthErr eventId, string msg)
		{
			try
			{
				msg = AddMsgInfo(msg);
				if (_traceSource != null)
				{
					// Category and event id are merged by bitwise OR into one event id, so their
					// values must use separate bits to be told apart.
					_traceSource.TraceEvent(TraceEventType.Error, (int)cat | (int)eventId, msg);
				}
			}
			catch
			{
			}
		}

		public static void Warning(string msg)
		{
			try
			{
				msg = AddMsgInfo(msg);
				if (_traceSource != null)
				{
					_traceSource.TraceEvent(TraceEventType.Warning, (int)LogCategory.AutoRecover, msg);
				}
			}
			catch
			{
			}
		}
		public static void Information(string msg)
		{
			try
			{
				msg = AddMsgInfo(msg);
				if (_traceSource != null)
				{
					_traceSource.TraceEvent(TraceEventType.Information, 0, msg);
				}
			}
			catch
			{
			}
		}
		public static void Information(string msg, AthErr id)
		{
			try
			{
				msg = AddMsgInfo(msg);
				if (_traceSource != null)
				{
					_traceSource.TraceEvent(TraceEventType.Start, (int)id, msg);
				}
			}
			catch
			{
			}
		}
		public static void Debug(String msg)
		{
			try
			{
				msg = AddMsgInfo(msg);
				if (_traceSource != null)
				{
					_traceSource.TraceEvent(TraceEventType.Verbose, 0, msg);
				}
			}
			catch
			{
			}
		}

		public static void Error(string msg, Exception e)
		{
			Error(LogCategory.AutoRecover, 0, msg, e);
		}

		public static void Error(LogCategory cat, AthErr eventId, string msg, Exception e)
		{
			try
			{
				if (_traceSource == null)
					return;
				// Braces in the message are doubled so that they print as written.
				msg = AddMsgInfo(msg).Replace("{", "{{").Replace("}", "}}");
				// The exception is passed as a format argument, so TraceEvent writes it in place
				// of {0} on a new line.
				msg += " \n{0}";
				_traceSource.TraceEvent(TraceEventType.Error, (int)cat | (int)eventId,
					msg, e);
			}
			catch
			{
			}
		}
	}
}
