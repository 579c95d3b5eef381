/*
 * Starts the tray application as a single instance and routes later launches to it. OnStartup sets
 * the working directory to the executable's folder, caches the command line, and exits at once if
 * another copy is running. Otherwise it logs versions, builds the main object and tray window,
 * starts the adapter and then the plug-in server. RestartHandler reads the cached string and opens
 * the direct display UI, the connection wizard or the file transfer wizard. Unhandled dispatcher
 * exceptions are logged and swallowed, except ArgumentNullException, which ends the app.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Diagnostics;

using System.Windows;
using Pritebex.Trace;
using Pritebex.DirectClient;
using Pritebex.P2PUIMain.UILib;

namespace Pritebex.P2PUIMain
{
    public partial class DCApp : System.Windows.Application
    {

        protected DCTrayWindow _dcTrayIcon;
        protected ObjLib.DCMainObj _mainObj;
        protected DCPlugInServer _plugins;


        public ObjLib.DCMainObj appObj { get { return _mainObj; } }
        public DCTrayWindow appMainWindow { get { return _dcTrayIcon; } }

        protected override void OnStartup(StartupEventArgs e)
        {
            // ensure our work dir is where we live.
            string loc = Assembly.GetExecutingAssembly().Location;
            // Slashes are normalised so LastIndexOf finds the last separator; if none is found
            // past index 0 the directory is left unchanged. Example: C:\App\main.exe becomes
            // C:\App.
            loc = loc.Replace('/', '\\');
            int i = loc.LastIndexOf('\\');
            if (i > 0)
            {
                loc = loc.Remove(i);
                Directory.SetCurrentDirectory(loc);
            }

            // Shell launches this way when selecting files and choosing the link. A launch without
            // arguments asks the running copy for the connection wizard.
            SendTo.DCCacheManager.Cache = e.Args.Length > 0 ? String.Join("?", e.Args) : "-DCP2PUIMain";

            // The arguments were cached before this check, joined with '?' (a.txt and b.txt give
            // "a.txt?b.txt"), and RestartHandler reads that cache.
            ObjLib.ProcessSingletonManager psm = new ObjLib.ProcessSingletonManager("DCP2PUIMain",
                new ObjLib.ProcessSingletonManager.AppRestart(RestartHandler));

            bool ret;

            ret = psm.CheckProcessInstanceExists(true);
            // When an instance is already running, this launch only exits, and tracing and adapter
            // setup are skipped.
            if (ret == true)
            {
                Application.Current.Shutdown();
                return;
            }

            ret = psm.CheckProcessInstanceExistsOtherOwner();
            if (ret == true)
            {
                Application.Current.Shutdown();
                return;
            }

            AthTrace.Init();
            AthTrace.Information("GUI Ver:" + AboutWindowContent.ADCVersion);
            AthTrace.Information("API Ver:" + AboutWindowContent.AppVersion);
            AthTrace.Information("DRV Ver:" + AboutWindowContent.DriverVersion);
            AthTrace.Information("SUP Ver:" + AboutWindowContent.SupplicantVersion);

            _mainObj = new ObjLib.DCMainObj();
            _dcTrayIcon = new DCTrayWindow();
            _dcTrayIcon.InitializeWindow();
            _mainObj.InitAdapter();

            _plugins = new DCPlugInServer();

            // Only the first argument is checked here; the cached string handles later launches.
            if (e.Args.Length > 0 && e.Args[0] == "-DirectDisplay")
            {
                _dcTrayIcon.ShowDirectDisplayPlugInUI();
            }

            AthTrace.Debug("P2P UI Main thread ID is : " + System.Threading.Thread.CurrentThread.ManagedThreadId);
        }

        /// <summary>
        /// Dispatches on the whole cached string, so "-DirectDisplay" alone opens the direct
        /// display UI, but "-DirectDisplay?x" goes to the file transfer wizard. Both UI cases do
        /// nothing if the tray window has not been created.
        /// </summary>
        private void RestartHandler()
        {
            object cache = SendTo.DCCacheManager.Cache;
            if (null == cache)
            {
                AthTrace.Error("No data cached, and so no filesnames. Filetransfer Wizard Exiting");
                return;
            }
            string str = cache.ToString();

            if (str == null || str == "" || str.Length == 0)
            {

                AthTrace.Error("No filenames passed in. Filetransfer Wizard Exiting");
                return;
            }

            if (str == "-DirectDisplay")
            {
                if (_dcTrayIcon != null)
                    _dcTrayIcon.ShowDirectDisplayPlugInUI();
                return;
            }

            if (str == "-DCP2PUIMain")
            {
                if (_dcTrayIcon != null)
                    _dcTrayIcon.ShowNewDevConnectionWizard();

                return;
            }

            // else show the send dialog after parsing the intent
            SendTo.DCFTManager.Instance.ShowFileTransferWizard(cache);
        }


        protected override void OnExit(ExitEventArgs e)
        {
            base.OnExit(e);
        }

        protected override void OnSessionEnding(SessionEndingCancelEventArgs e)
        {
            AthTrace.Debug("Session Ending event, Reason " + e.ReasonSessionEnding.ToString());



            base.OnSessionEnding(e);
        }

        private void DC_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            // Only ArgumentNullException ends the program; every other exception, including divide
            // by zero, is logged and the app keeps running.
            bool bFatal = false;

            if (e.Exception is DivideByZeroException)
            {
                // Divide by zero is logged at debug level only, while other non-fatal exceptions
                // go to the error log.
                AthTrace.Debug("Divide by zero exception occurred "+e.Exception.Message);
                bFatal = false;
            }
            else if (e.Exception is ArgumentNullException)
            {
                bFatal = true;
            }
            else
            {
                AthTrace.Error("DC Unhandled Exception: ", e.Exception);
            }

            // The message box and log run before Shutdown(-1), and Handled is still set
            // afterwards, so WPF's default unhandled-exception handling never runs.
            if (bFatal)
            {
                MessageBox.Show(StrRes.strAppMustExit + ":\n\n" + e.Exception.Message, StrRes.strErrorTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
                AthTrace.Error("DC Unrecoverable Exception: ", e.Exception);
                this.Shutdown(-1);
            }
            // Prevent default unhandled exception processing
            e.Handled = true;
        }
    }
}
