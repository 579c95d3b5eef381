using System;
using System.Linq;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;

namespace Pritebex.P2PUIMain.ObjLib
{
    /// <summary>
    /// Ensure that the process runs one instance at a time.
    /// </summary>
    public class ProcessSingletonManager
    {
        /// <summary>
        /// Named event shared by every instance with the same id; a later launch sets it to wake
        /// this one.
        /// </summary>
        EventWaitHandle _ewh = null;
        public delegate void WaitForMessageFromOtherApp(EventWaitHandle even);
        public delegate void AppRestart();
        AppRestart _AppRestart;

        string _idName = "";
        /// <summary>
        /// Hidden off-screen form that exists only so the background wait thread can marshal the
        /// restart handler onto the UI thread.
        /// </summary>
        Form _form = new Form();

        /// <summary>
        /// Creates the instance of process control manager.
        /// </summary>
        /// <param name="idName">Uniquely identifies the process.</param>
        /// <param name="appRestartHandle">Handle to call when the process is to be resumed.</param>
        public ProcessSingletonManager(string idName, AppRestart appRestartHandle)
        {
            _idName = idName;
            _AppRestart += appRestartHandle;

            _form.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            _form.ShowInTaskbar = false;
            _form.StartPosition = FormStartPosition.Manual;
            _form.Location = new System.Drawing.Point(-2000, -2000);
            // Showing and then hiding the form creates its window handle, which BeginInvoke
            // requires.
            _form.Show();
            _form.Hide();
        }
        

        /// <summary>
        /// This method makes the app to wait for any messages from other instances of the 
        /// same app.
        /// </summary>
        /// <param name="even">The handle to a EventWaitHandle object.</param>
        private void MyWaitForMessageFromOtherApp(EventWaitHandle even)
        {
            // The event is created signaled, so this first wait consumes the initial signal;
            // without it the handler would run once at startup.
            even.WaitOne();
            while (true)
            {
                // Runs on a thread-pool thread and never returns; each Set from another launch
                // releases exactly one wait because the event auto-resets.
                even.WaitOne();//BLOCKING CALL!!!!!!!!
                if (_form != null)
                {
                    if (_AppRestart != null)//If there is Handler for restarting app..call it..
                    {
                        try
                        {
                            // BeginInvoke queues the handler on the form's thread and does not
                            // wait for it to finish.
                            _form.BeginInvoke(_AppRestart);
                        }
                        catch (Exception e)
                        {
                            Pritebex.Trace.AthTrace.Error("MyWaitForMessageFromOtherApp" + (e.InnerException != null ? e.InnerException.Message : e.Message));
                        }
                    }
                }
                
            }
        }

        /// <summary>
        /// Returns true if another instance already owns the named event, optionally waking it;
        /// otherwise this instance becomes the owner and starts listening.
        /// </summary>
        public bool CheckProcessInstanceExists(bool wakeup)
        {
            // Spaces in the id are replaced, so "P2P UI" and "P2P_UI" map to the same event.
            string name = _idName.Replace(' ', '_');//Ensure that there is no whitespace
            bool createdAndSignalUnset=false;
            // The out value is true only when this call created the event; an existing event means
            // another instance is already running.
            _ewh = new EventWaitHandle(true, EventResetMode.AutoReset, name, out createdAndSignalUnset);

            if (!createdAndSignalUnset)
            {
                //Process instance is already running, so if someone requests this app to start again
                //then this instance of the app should wakeup.
                if (wakeup)
                {
                    try
                    {
                        _ewh.Set();//Wakeup!!
                    }
                    catch
                    {
                    }
                }
                
                return true;//Return true that there is already an instance of the process running
            }
            else
            {
                //Create a delegate that invokes methods for the
                // length of time that it takes to execute. 
                WaitForMessageFromOtherApp caller = new WaitForMessageFromOtherApp(MyWaitForMessageFromOtherApp);
                caller.BeginInvoke(_ewh, null, null);
            }
            return false;//Process instance doesn't exists..so return false..
        }


        /// <summary>
        /// Since the P2P UI will be started by other applications which run as system, this method
        /// needs to detect instance of the app running in other users session too.
        /// </summary>
        /// <returns>bool indicating the presence of another process</returns>
        public bool CheckProcessInstanceExistsOtherOwner()
        {
            int currentId = Process.GetCurrentProcess().Id;
            // Matches by process name only, so any other process called P2PUIMain in any session
            // counts as an existing instance.
            foreach (Process p in Process.GetProcessesByName("P2PUIMain"))
            {
                Pritebex.Trace.AthTrace.Debug("process:" + p.ToString());
                Pritebex.Trace.AthTrace.Debug("process:" + p.StartInfo.UserName);
                if (currentId != p.Id)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
