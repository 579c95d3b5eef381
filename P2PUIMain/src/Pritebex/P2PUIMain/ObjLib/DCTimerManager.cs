using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Threading;
using Pritebex.Trace;
using System.Collections;


namespace Pritebex.P2PUIMain.ObjLib
{
    //This class manages all timers required by DCMainObj.
    public class DCTimerManager
    {
        /// <summary>
        /// Maps each DCStates tag to its DispatcherTimer; timers are created once and reused
        /// afterwards.
        /// </summary>
        Hashtable myTimers;
        public DCTimerManager()
        {
            myTimers = new Hashtable();            
        }
        /// <summary>
        /// This method will only run one timer at a time. All existing timers will be stopped,
        /// when you start another one.
        /// </summary>
        public void StartNewTimer(uint intervalSec, EventHandler hdl, DCStates tag)
        {
            //Stop all timers before starting a new one
            foreach (DispatcherTimer disptimer in myTimers.Values)
            {
                if (disptimer.IsEnabled)
                {
                    AthTrace.Debug("Stopped unnecessary timer");
                    disptimer.Stop();
                }
            }
            DispatcherTimer dsptimer;

            // For a tag that already has a timer, the new interval and handler are ignored; the
            // old timer simply restarts with its first settings.
            if (myTimers.Contains(tag))
            {
                dsptimer = myTimers[tag] as DispatcherTimer;
                dsptimer.Stop();
                dsptimer.Start();
                return;
            }

            dsptimer = new DispatcherTimer();
            myTimers.Add(tag, dsptimer);

            
            dsptimer.Tag   = tag;
            // Interval is built from whole seconds; values above int.MaxValue wrap to negative
            // when cast, and the TimeSpan constructor then rejects them.
            dsptimer.Interval=new TimeSpan(0,0,(int)intervalSec);
            // The handler is attached only once, when the timer is first created for the tag.
            dsptimer.Tick+=hdl;
            dsptimer.Start();


        }

        public void StopTimer(DCStates tag)
        {
            // Stopping a tag that has never been started does nothing.
            if (myTimers.Contains(tag))
            {
                DispatcherTimer dsptimer = myTimers[tag] as DispatcherTimer;
                dsptimer.Stop();
            }
        }
        

    }
}
