/*
 * The program's tracing is the folder sync tool's AthTrace, compiled in from that part; this class
 * only gives it the name the program uses and passes this program's log codes on as numbers.
 */
using System;
using System.Diagnostics;
using Log = Pritebex.FolderSyncApp.AthTrace;
using LogCat = Pritebex.FolderSyncApp.LogCategory;
using LogErr = Pritebex.FolderSyncApp.AthErr;

namespace Pritebex.Trace
{
    public static class AthTrace
    {
        public static TraceSource source { get { return Log.source; } }
        public static void Init() { Log.Init(); }
        public static void Error(string msg) { Log.Error(msg); }
        public static void Error(LogCategory cat, string msg) { Log.Error((LogCat)cat, msg); }
        public static void Error(LogCategory cat, AthErr eventId, string msg) { Log.Error((LogCat)cat, (LogErr)eventId, msg); }
        public static void Error(string msg, Exception e) { Log.Error(msg, e); }
        public static void Error(LogCategory cat, AthErr eventId, string msg, Exception e) { Log.Error((LogCat)cat, (LogErr)eventId, msg, e); }
        public static void Warning(string msg) { Log.Warning(msg); }
        public static void Information(string msg) { Log.Information(msg); }
        public static void Information(string msg, AthErr id) { Log.Information(msg, (LogErr)id); }
        public static void Debug(string msg) { Log.Debug(msg); }
    }
}
