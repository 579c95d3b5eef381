/*
 * Implements a generic trigger-driven state machine and three connection-request flows built on
 * it: a quick connect, a connect using the peer's PIN, and a device invite. A transition table of
 * (from state, to state, triggers, timeout) entries drives it. UpdateState moves the machine on a
 * trigger and raises OnStateChanged. It then arms a single DispatcherTimer for the new state, and
 * that timer feeds the machine's own timeout trigger back into UpdateState. Two manager subclasses
 * turn adapter events and PIN input into triggers. Their state-change handlers call DCMainObj to
 * connect and report status to ConnectionReqManager. Each manager resets to NotInited before
 * raising OnFinish.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pritebex.DirectClient;
using Pritebex.DCWlan;
using Pritebex.P2PUIMain.ObjLib;
using System.Threading;
using System.Windows.Threading;
using System.Net.NetworkInformation;
using Pritebex.Trace;



namespace Pritebex.P2PUIMain.CustomWizard
{
    class TimerDef
    {
        public static uint DISCOVER_TIMER = 180;
    }

    class StateTimerManager<States>
    {
        /// <summary>
        /// One timer per machine, so at most one state timeout can be pending at any time; as a
        /// DispatcherTimer it raises Tick on the dispatcher of the thread that constructed the
        /// machine.
        /// </summary>
        DispatcherTimer myTimer = new DispatcherTimer();
        EventHandler m_currHandler;
        /// <summary>
        /// Replaces any running timeout. The tag records the state the timer was armed for, so the
        /// tick handler can tell whether that state is still current.
        /// </summary>
        public void StartNewTimer(int intervalMSec, EventHandler hdl, States tag)
        {
            // Detaches the previous handler first; otherwise each restart would add another Tick
            // subscription and one tick would run several handlers.
            StopTimer();
            m_currHandler = hdl;
            myTimer.Tag = tag;
            myTimer.Tick += hdl;
            myTimer.Interval = new TimeSpan(0, 0, 0, 0, intervalMSec);
            myTimer.Start();
        }

        public void StopTimer()
        {
            myTimer.Stop();
            // On the first call m_currHandler is null, and removing a null delegate from an event
            // does nothing.
            myTimer.Tick -= m_currHandler;
            
        }
    }

    abstract class StateMachine<States,Triggers> : StateTimerManager<States>
    {
        /// <summary>
        /// Raised synchronously from UpdateState after the state fields are updated and the old
        /// timer is stopped, but before the new state's timer is armed.
        /// </summary>
        public delegate void StateChange(States state, States lastState, Triggers trigger);
        public event StateChange OnStateChanged = null;


        /// <summary>
        /// One table entry: a from/to state pair with an optional timeout, matched by any of one or
        /// more triggers.
        /// </summary>
        protected class StateTransfer
        {
            States _fromState;
            States _toState;
            int _timeOutInMs;

            List<Triggers> _trigers;

            public StateTransfer( States fromState,  States toState, Triggers trigger, int timerInMs)
            {
                _fromState = fromState;
                _toState = toState;
                _timeOutInMs = timerInMs;

                _trigers = new List<Triggers>();

                _trigers.Add(trigger);

            }

            public void AddTriger(Triggers trigger)
            {
                _trigers.Add(trigger);
            }

            /// <summary>
            /// Matches only when the machine is in this entry's from-state and the trigger is in
            /// its list. The timeout does not take part in matching.
            /// </summary>
            public bool DoesTriggerStateTransfer(States currentState, Triggers trigger )
            {
               foreach( Triggers t in _trigers)
               {
                   if (t.Equals(trigger) && currentState.Equals(_fromState))
                    return true ;
               }
               return false;
            }

            public int  TimeOut
            {
                get { return _timeOutInMs; }
            }

            public States FromState
            {
                get { return _fromState; }
            }

            public States ToState
            {
                get { return _toState; }
            }


        }

        private States _currentState = default(States);
        private States _lastState = default(States);

        private string _name;

        /// <summary>
        /// Order matters: UpdateState takes the first matching entry, so if two entries from one
        /// state share a trigger, the one added first wins.
        /// </summary>
        private List<StateTransfer> _trasferList = new List<StateTransfer>();

        /// <summary>
        /// The trigger the machine feeds itself when a state's timer fires; AddStateTimer also uses
        /// it to build every timer entry.
        /// </summary>
        private Triggers _timeOutTrigger;

        private States _initState = default(States);

        /// <summary>
        /// The machine starts in initState with lastState equal to it, and no timer runs until the
        /// first transition.
        /// </summary>
        public StateMachine(String name, States initState, Triggers timeoutTrigger)
        {

            _lastState = _currentState = _initState = initState;
            _timeOutTrigger = timeoutTrigger;
            _name = name;
        }

        public States State
        {
            get { return _currentState; }
        }


        public string Name
        {
            get { return _name; }
        }


        /// <summary>
        /// Returns to the initial state without raising OnStateChanged and cancels any pending
        /// timeout.
        /// </summary>
        virtual protected void  Reset()
        {
 	        _lastState = _currentState = _initState;
            this.StopTimer();
        }

        private void FireEvent(States state, Triggers trigger)
        {
            if (OnStateChanged != null)
                OnStateChanged(state, _lastState, trigger);
        }

        protected void AddStateTransfer(States fromState, States toState, Triggers trigger)
        {
            AddStateTransfer(fromState, toState, trigger, 0);
        }

        /// <summary>
        /// A timer entry is an ordinary transition whose trigger is the timeout trigger; its
        /// positive timeout is what makes UpdateState arm the timer on entering fromState.
        /// </summary>
        protected void AddStateTimer(States fromState, States toState, int msec)
        {
            // Non-positive timeouts are only logged and dropped, since UpdateState never arms a
            // timer for a timeout of 0 or less.
            if (msec <= 0)
            {
                AthTrace.Debug("You can not add timer with 0 time out");
                return;
            }
            AddStateTransfer(fromState, toState, _timeOutTrigger, msec);
        }

        /// <summary>
        /// A plain transition (timeout 0) is merged into the first entry with the same from and to
        /// states, whatever that entry's timeout. An entry with a positive timeout always becomes a
        /// new entry.
        /// </summary>
        protected void AddStateTransfer(States fromState, States toState, Triggers trigger, int timeout)
        {
            foreach( StateTransfer s in _trasferList)
            {
                if( s.FromState.Equals(fromState))
                {
                    if( s.ToState.Equals(toState) && timeout == 0)
                    {
                        
                        s.AddTriger(trigger);
                        return;
                    }
                }
            }
            StateTransfer st = new StateTransfer(fromState, toState, trigger, timeout);
                
            _trasferList.Add(st);

        }   


        /// <summary>
        /// Finds the first entry matching the current state and trigger, moves to its to-state,
        /// stops the old timer and raises the event, then arms the new state's timer. For example,
        /// in the quick-connect table, StartConnect in Discovering moves to Connecting, and the
        /// Connecting→Timeout entry then arms a 60000 ms timer.
        /// </summary>
        protected void UpdateState(Triggers trigger)
        {
            bool  bFound= false;
            AthTrace.Debug(string.Format(Name + ", State trigger fired:" + trigger.ToString()));

            foreach (StateTransfer st in _trasferList)
            {
                
                if (st.DoesTriggerStateTransfer(_currentState, trigger))
                {
                    AthTrace.Debug(string.Format(Name + ", State Change from {0} to {1}, trigger {2} ", _currentState, st.ToState, trigger ));
                    _lastState = _currentState;
                    _currentState = st.ToState;
                  
                    StopTimer();
                    FireEvent(_currentState, trigger);
                    bFound = true;
                    break;
                }
            }

            // The timer lookup uses _currentState as it is after the event handlers ran. A handler
            // that calls Reset leaves the machine in NotInited, and no table in this file gives
            // NotInited a timer, so none starts.
            if (bFound)
            {
                foreach (StateTransfer st in _trasferList)
                {
                    if (st.DoesTriggerStateTransfer(_currentState, _timeOutTrigger) && st.TimeOut > 0)
                    {
                        // Only the first timer entry for the state is used.
                        this.StartNewTimer(st.TimeOut, TimeoutEventHandler,_currentState);
                        break;
                    }
                }
            }
            else 
            {
                // Unmatched triggers change nothing and keep any running timer, so events that
                // arrive in the wrong state are safely absorbed.
                AthTrace.Debug(string.Format(Name + ", State not updated, {0}, {1}\n", _currentState, trigger ));
            }
        }

        /// <summary>
        /// Acts only on a tick from a DispatcherTimer whose tag is a state of this machine's type
        /// and equals the current state. The resulting transition stops the timer through
        /// UpdateState.
        /// </summary>
        private void TimeoutEventHandler(object sender, EventArgs e)
        {
            
            if (sender.GetType() == typeof(DispatcherTimer))
            {
                DispatcherTimer c = (DispatcherTimer)sender;
                                
                if ( c.Tag != null && c.Tag.GetType() == typeof(States) )
                {
                    if (((States)c.Tag).Equals(_currentState))
                    {
                        
                        this.UpdateState(_timeOutTrigger);
                        
                    }
                }
            }
        }
    }

    /// <summary>
    /// Quick-connect table: NotInited to Discovering to Connecting to Connected, with Failed
    /// reachable from Connecting. Discovering and Connecting each time out to Timeout after 60 s.
    /// Connected, Timeout and Failed have no outgoing entries; the manager leaves them only by
    /// Reset.
    /// </summary>
    class NewConnReqQuickConnectStateMachine : StateMachine<NewConnReqQuickConnectStates, NewConnReqQuickConnectTriggers>
    {
        public NewConnReqQuickConnectStateMachine()
            : base("NewConnReqQuickConnect StateMachine", NewConnReqQuickConnectStates.NotInited, NewConnReqQuickConnectTriggers.Timeout)
        {
            this.AddStateTransfer(NewConnReqQuickConnectStates.NotInited, NewConnReqQuickConnectStates.Discovering, NewConnReqQuickConnectTriggers.StartDiscover);
            this.AddStateTransfer(NewConnReqQuickConnectStates.Discovering, NewConnReqQuickConnectStates.Connecting, NewConnReqQuickConnectTriggers.StartConnect);
            this.AddStateTimer(NewConnReqQuickConnectStates.Discovering, NewConnReqQuickConnectStates.Timeout, 60 * 1000);
            this.AddStateTransfer(NewConnReqQuickConnectStates.Connecting, NewConnReqQuickConnectStates.Connected, NewConnReqQuickConnectTriggers.Connected);
            this.AddStateTimer(NewConnReqQuickConnectStates.Connecting, NewConnReqQuickConnectStates.Timeout, 60 * 1000);
            this.AddStateTransfer(NewConnReqQuickConnectStates.Connecting, NewConnReqQuickConnectStates.Failed, NewConnReqQuickConnectTriggers.Failed);
        }
    }


    /// <summary>
    /// Drives the quick-connect table. Callers start it with IssueNewConnectionRequest, feed
    /// adapter events to AdapterEventHandler and receive the outcome once through OnFinish.
    /// </summary>
    class NewConnReqQuickConnectManager : NewConnReqQuickConnectStateMachine
    {
        DCMainObj m_p2pConnecitonCore = null;
        ConnectionReqManager m_mainManager = null;

        DCP2PDevice m_currPendingDevice = null   ;
        DirectDevice m_currPendingDDDevie = null;

        /// <summary>
        /// Raised once per request by FireFinishEvent with the final status, after the machine is
        /// back in NotInited.
        /// </summary>
        public FinisheventHandler OnFinish;

        public NewConnReqQuickConnectManager(DCMainObj dcCore, ConnectionReqManager mainManager)
        {
            m_p2pConnecitonCore = dcCore;
            m_mainManager = mainManager;
            this.OnStateChanged += new StateChange(OnMyStateChanged);
        }

        /// <summary>
        /// Returns false without changing state on a null device or tag, on a tag of the wrong
        /// type, or while a request is already running.
        /// </summary>
        public bool IssueNewConnectionRequest(DirectDevice devInf)
        {
            if (devInf == null ||  devInf.Tag == null)
            {
                AthTrace.Error("Issued a new conection request with null parameter");
                return false;
            }

            // The tag's runtime type must implement DCP2PDevice, which keeps the cast below from
            // failing.
            if (!devInf.Tag.GetType().GetInterfaces().Contains(typeof(DCP2PDevice)))
            {
                AthTrace.Error("Issued a new conection request with wrong type of parameter");
                return false;
            }

            if (State != NewConnReqQuickConnectStates.NotInited)
            {
                AthTrace.Error("Issued a new conection request when the request manager is still in process");
                return false;
            }

            Reset();
            m_currPendingDDDevie = devInf;
            m_currPendingDevice = (DCP2PDevice)devInf.Tag;

            // Both triggers fire back to back, so Discovering is passed through at once. Inside
            // the second call the Connecting handler starts P2PConnectPeer. If that fails,
            // OnFinish fires with ConnectFail before this method returns true.
            UpdateState(NewConnReqQuickConnectTriggers.StartDiscover);
            UpdateState(NewConnReqQuickConnectTriggers.StartConnect);

            return true;
        }

        protected void FireFinishEvent(ConnectionReqStatus status)
        {
            // Reset comes before OnFinish so the handler sees NotInited and may issue a new
            // request at once; it also cancels any pending timeout.
            base.Reset();
            if (OnFinish != null)
            {
                OnFinish(this, status);
            }
        }
        /// <summary>
        /// Maps adapter events to triggers; whether each one takes effect depends on the current
        /// state, as UpdateState ignores unmatched triggers.
        /// </summary>
        public void AdapterEventHandler(object sender, DCEventArgs e)
        {
            AthTrace.Debug("NewConnReqQuickConnectManager handler:" + e.type.ToString());
            switch (e.type)
            {
                case DCEventType.DC_Event_P2P_Connection_SUCCESS:
                    // A negotiation success only moves the machine while it is still Discovering;
                    // in any other state the trigger is ignored.
                    this.UpdateState(NewConnReqQuickConnectTriggers.StartConnect);
                    break;
                case DCEventType.DC_Event_P2P_Connection_FAILURE:
                    // Failed is defined only from Connecting, so a failure in another state is
                    // ignored.
                    this.UpdateState(NewConnReqQuickConnectTriggers.Failed);
                    break;
                // Either group role counts as success; only Connecting accepts Connected.
                case DCEventType.DC_Event_P2P_GROUP_STARTED_GO:
                case DCEventType.DC_Event_P2P_GROUP_STARTED_Client:
                    this.UpdateState(NewConnReqQuickConnectTriggers.Connected);
                    break;
                default:
                    break;
            }
        }

       
        /// <summary>
        /// Runs inside UpdateState for every transition. States not listed here (Discovering) need
        /// no action.
        /// </summary>
        private void OnMyStateChanged(NewConnReqQuickConnectStates currState, NewConnReqQuickConnectStates lastState, NewConnReqQuickConnectTriggers trigger)
        {
            string generatedPin = "";

            switch (currState)
            {
                case NewConnReqQuickConnectStates.Connecting:
                    m_mainManager.FireConnectionReqStatusChangeEvent(ConnectionReqStatus.Connecting);

                    bool joinNetwork = false;
                    // A peer that already hosts a network is joined rather than negotiated with.
                    if (m_currPendingDevice.isNetworkHost)
                    {
                        AthTrace.Debug("Call P2PConnectPeer to join a network") ;
                        joinNetwork = true;                    
                    }else
                    {
                        AthTrace.Debug("Call P2PConnectPeer not for joining a network") ;
                    }

                    // Quick connect passes an empty PIN and discards the PIN produced. A false
                    // return ends the request at once, resetting the machine from inside this
                    // callback.
                    if (!m_p2pConnecitonCore.P2PConnectPeer(m_currPendingDevice, joinNetwork, SimpleConnectWizard.ConnectionTypes.QuickConnect, "",out generatedPin, null))
                    {
                        FireFinishEvent(ConnectionReqStatus.ConnectFail);
                    }                    

                    break;
                case NewConnReqQuickConnectStates.Connected:
                    // The device details are saved before the finish event, whose handler may
                    // already issue a new request and replace the pending device.
                    AddDirectDisplayDevice();

                    FireFinishEvent(ConnectionReqStatus.Connected);

                    break;
                case NewConnReqQuickConnectStates.Timeout:
                    // A timeout while still discovering means the peer was never seen, so it is
                    // reported as DiscoverFail instead of ConnectFail.
                    if (lastState == NewConnReqQuickConnectStates.Discovering)
                    {
                        FireFinishEvent(ConnectionReqStatus.DiscoverFail);
                    }
                    else
                    {
                        FireFinishEvent(ConnectionReqStatus.ConnectFail);
                    }

                    break;

                case NewConnReqQuickConnectStates.Failed:
                    FireFinishEvent(ConnectionReqStatus.ConnectFail);
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// Looks up the connected peer among the core's neighbors by MAC, saves that neighbor's
        /// network info and logs the name, MAC and IP. If no neighbor matches, the logged name is
        /// the pending device's and the IP is empty.
        /// </summary>
        private void AddDirectDisplayDevice()
        {

            string devName = m_currPendingDevice.name;
            string ip = "";
            string mac = m_currPendingDevice.Address.ToString();
            foreach (DCDevice devInfo in m_p2pConnecitonCore.neighbors)
            {

                if (ConnectionReqManager.IfMacAddressMatch(m_currPendingDevice.Address, devInfo.Address))
                {
                    m_mainManager.SaveDeviceNetworkInfo(devInfo);
                   

                    // An empty neighbor name keeps the pending device's name.
                    if (devInfo.name != "")
                        devName = devInfo.name;

                    if (devInfo.ipAddress != null && devInfo.ipAddress.ToString() != "" && devInfo.ipAddress.ToString() != "0.0.0.0")
                    {
                        ip = devInfo.ipAddress.ToString();
                        break;
                    }
                    // Both branches stop the scan, so only the first matching neighbor is used.
                    break;
                }
            }

            AthTrace.Debug("Successfully added a new device. name:" + devName + " mac:" + mac + " ip:" + ip);
        }

        /// <summary>
        /// Does nothing when idle; otherwise it resets and reports Canceled.
        /// </summary>
        public void CancelConnectionRequest()
        {
            if (State != NewConnReqQuickConnectStates.NotInited)
            {
                FireFinishEvent(ConnectionReqStatus.Canceled);
            }
        }
    }

    /// <summary>
    /// PIN-from-peer table: Discovering, then WaitForDisplayPin, WaitForPin, Connecting and
    /// Connected, with Failed from Connecting. The timeouts to Timeout are 60 s, 10 s, 120 s and 60
    /// s for those four states.
    /// </summary>
    class NewConnReqPinConnectStateMachine : StateMachine<NewConnReqPinConnectStates, NewConnReqPinConnectTriggers>
    {
        public NewConnReqPinConnectStateMachine()
            : base("NewConnReqPinConnect StateMachine", NewConnReqPinConnectStates.NotInited, NewConnReqPinConnectTriggers.Timeout)
        {
            this.AddStateTransfer(NewConnReqPinConnectStates.NotInited, NewConnReqPinConnectStates.Discovering, NewConnReqPinConnectTriggers.StartDiscover);
            this.AddStateTransfer(NewConnReqPinConnectStates.Discovering, NewConnReqPinConnectStates.WaitForDisplayPin, NewConnReqPinConnectTriggers.RequestPeerToDisplayPin);
            this.AddStateTimer(NewConnReqPinConnectStates.Discovering, NewConnReqPinConnectStates.Timeout, 60 * 1000);
            this.AddStateTransfer(NewConnReqPinConnectStates.WaitForDisplayPin, NewConnReqPinConnectStates.WaitForPin, NewConnReqPinConnectTriggers.RequestPin);
            this.AddStateTimer(NewConnReqPinConnectStates.WaitForDisplayPin, NewConnReqPinConnectStates.Timeout, 10 * 1000);
            this.AddStateTransfer(NewConnReqPinConnectStates.WaitForPin, NewConnReqPinConnectStates.Connecting, NewConnReqPinConnectTriggers.StartConnect);
            this.AddStateTimer(NewConnReqPinConnectStates.WaitForPin, NewConnReqPinConnectStates.Timeout, 120 * 1000);
            this.AddStateTransfer(NewConnReqPinConnectStates.Connecting, NewConnReqPinConnectStates.Connected, NewConnReqPinConnectTriggers.Connected);
            this.AddStateTimer(NewConnReqPinConnectStates.Connecting, NewConnReqPinConnectStates.Timeout, 60 * 1000);
            this.AddStateTransfer(NewConnReqPinConnectStates.Connecting, NewConnReqPinConnectStates.Failed, NewConnReqPinConnectTriggers.Failed);
        }
    }

    /// <summary>
    /// Drives the PIN-from-peer table. The peer is asked to show a PIN, the user's entry arrives
    /// through OnDisplayPinReturned, and the outcome is reported once through OnFinish.
    /// </summary>
    class NewConnReqPinConnectManager : NewConnReqPinConnectStateMachine
    {
        DCMainObj m_p2pConnecitonCore = null;
        ConnectionReqManager m_mainManager = null;

        DCP2PDevice m_currPendingDevice = null;
        DirectDevice m_currPendingDDDevie = null;


        /// <summary>
        /// Set only by an accepted OnDisplayPinReturned and read when entering Connecting. Reset
        /// does not clear it.
        /// </summary>
        string m_pin = "";
        public FinisheventHandler OnFinish;

        public NewConnReqPinConnectManager(DCMainObj dcCore, ConnectionReqManager mainManager)
        {
            m_p2pConnecitonCore = dcCore;
            m_mainManager = mainManager;
            this.OnStateChanged += new StateChange(OnMyStateChanged);
        }

        public bool IssueNewConnectionRequest(DirectDevice devInf)
        {
            if (devInf == null || devInf.Tag == null)
            {
                AthTrace.Error("Issued a new conection request with null parameter");
                return false;
            }

            if (!devInf.Tag.GetType().GetInterfaces().Contains(typeof(DCP2PDevice)))
            {
                AthTrace.Error("Issued a new conection request with wrong type of parameter");
                return false;
            }

            if (State != NewConnReqPinConnectStates.NotInited)
            {
                AthTrace.Error("Issued a new conection request when the request manager is still in process");
                return false;
            }

            Reset();
            m_currPendingDDDevie = devInf;
            m_currPendingDevice = (DCP2PDevice)devInf.Tag;

            // The two triggers land the machine in WaitForDisplayPin, whose handler sends the
            // provision request and leaves a 10 s timer running.
            UpdateState(NewConnReqPinConnectTriggers.StartDiscover);
            UpdateState(NewConnReqPinConnectTriggers.RequestPeerToDisplayPin);

            return true;
        }

        /// <summary>
        /// The device must be the same DirectDevice reference that was passed to
        /// IssueNewConnectionRequest, and the PIN must be non-empty. Otherwise only a PinEntry
        /// status is raised, and the 120 s wait keeps running.
        /// </summary>
        public void OnDisplayPinReturned(DirectDevice devInf, string pin)
        {
            // The PIN is stored even when the machine is not in WaitForPin; StartConnect is then
            // ignored by UpdateState.
            if( devInf == m_currPendingDDDevie && pin != "")
            {
                m_pin = pin;
                UpdateState(NewConnReqPinConnectTriggers.StartConnect);
            }else
            {
                m_mainManager.FireConnectionReqStatusChangeEvent(ConnectionReqStatus.PinEntry);
            }
            
        }

        protected void FireFinishEvent(ConnectionReqStatus status)
        {
            base.Reset();
            if (OnFinish != null)
            {
                OnFinish(this, status);
            }
        }
        /// <summary>
        /// Connection success is deliberately ignored here; connection is confirmed only by a
        /// group-started event.
        /// </summary>
        public void AdapterEventHandler(object sender, DCEventArgs e)
        {
            AthTrace.Debug("NewConnReqPinConnectManager handler:" + e.type.ToString());
            switch( e.type )
            {
                case DCEventType.DC_Event_P2P_Connection_SUCCESS:
                    break;

                case DCEventType.DC_Event_P2P_Connection_FAILURE:
                    this.UpdateState(NewConnReqPinConnectTriggers.Failed);
                    break;

                case DCEventType.DC_Event_P2P_GROUP_STARTED_GO:
                case DCEventType.DC_Event_P2P_GROUP_STARTED_Client:
                    this.UpdateState(NewConnReqPinConnectTriggers.Connected);
                    break;

                // The peer's request for PIN entry moves WaitForDisplayPin to WaitForPin; in any
                // other state it is ignored.
                case DCEventType.DC_Event_P2P_PROV_DISC_ENTER_PIN:
                    this.UpdateState(NewConnReqPinConnectTriggers.RequestPin);
                    break;

                default:
                    break;
            }
        }


        private void OnMyStateChanged(NewConnReqPinConnectStates currState, NewConnReqPinConnectStates lastState, NewConnReqPinConnectTriggers trigger)
        {
            string generatedPin = "";

            switch (currState)
            {
                case NewConnReqPinConnectStates.Connecting:
                    m_mainManager.FireConnectionReqStatusChangeEvent(ConnectionReqStatus.Connecting);

                    bool joinNetwork = false;
                    if (m_currPendingDevice.isNetworkHost)
                    {
                        AthTrace.Debug("Call P2PConnectPeer to join a network");
                        joinNetwork = true;
                    }
                    else
                    {
                        AthTrace.Debug("Call P2PConnectPeer not for joining a network");
                    }

                    // Connects with the PIN taken from OnDisplayPinReturned. A false return ends
                    // the request with ConnectFail, resetting from inside this callback.
                    if (!m_p2pConnecitonCore.P2PConnectPeer(m_currPendingDevice, joinNetwork, SimpleConnectWizard.ConnectionTypes.UseTheirPin, m_pin, out generatedPin, null))
                    {
                        FireFinishEvent(ConnectionReqStatus.ConnectFail);
                    }
                    
                    break;
                // Reports Connecting to the main manager and asks the peer to display its PIN; the
                // peer's answer arrives as the enter-PIN adapter event.
                case NewConnReqPinConnectStates.WaitForDisplayPin:
                    m_mainManager.FireConnectionReqStatusChangeEvent(ConnectionReqStatus.Connecting);
                    m_p2pConnecitonCore.SendDisplayPinProvRequest(m_currPendingDevice);
                    break;
                case NewConnReqPinConnectStates.WaitForPin:
                    // PinEntry is raised while waiting for the user's PIN. OnDisplayPinReturned
                    // raises the same status when it rejects a PIN.
                    m_mainManager.FireConnectionReqStatusChangeEvent(ConnectionReqStatus.PinEntry);
                    break;
                case NewConnReqPinConnectStates.Connected:
                    AddDirectDisplayDevice();
                    FireFinishEvent(ConnectionReqStatus.Connected);
                    break;
                case NewConnReqPinConnectStates.Timeout:
                    // Only a timeout during discovery counts as DiscoverFail. Timeouts while
                    // waiting for a PIN or while connecting are reported as ConnectFail.
                    if (lastState == NewConnReqPinConnectStates.Discovering)
                    {
                        FireFinishEvent(ConnectionReqStatus.DiscoverFail);
                    }
                    else
                    {
                        FireFinishEvent(ConnectionReqStatus.ConnectFail);
                    }

                    break;

                case NewConnReqPinConnectStates.Failed:
                    FireFinishEvent(ConnectionReqStatus.ConnectFail);
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// Same lookup as the quick-connect manager's: only the first MAC match is saved, and its
        /// name and IP are used when usable.
        /// </summary>
        private void AddDirectDisplayDevice()
        {

            string devName = m_currPendingDevice.name;
            string ip = "";
            string mac = m_currPendingDevice.Address.ToString();
            foreach (DCDevice devInfo in m_p2pConnecitonCore.neighbors)
            {

                if (ConnectionReqManager.IfMacAddressMatch(m_currPendingDevice.Address, devInfo.Address))
                {
                    m_mainManager.SaveDeviceNetworkInfo(devInfo);
                    if (devInfo.name != "")
                        devName = devInfo.name;

                    if (devInfo.ipAddress != null && devInfo.ipAddress.ToString() != "" && devInfo.ipAddress.ToString() != "0.0.0.0")
                    {
                        ip = devInfo.ipAddress.ToString();
                        break;
                    }
                    break;
                }
            }

            AthTrace.Debug("Successfully added a new device. name:" + devName + " mac:" + mac + " ip:" + ip);
        }

        /// <summary>
        /// Only a running request is canceled; FireFinishEvent's reset also stops any pending
        /// timeout, so no late Timeout follows the Canceled status.
        /// </summary>
        public void CancelConnectionRequest()
        {
            if( State != NewConnReqPinConnectStates.NotInited)
            {
                FireFinishEvent(ConnectionReqStatus.Canceled);
            }
        }
    }

    /// <summary>
    /// Invite table: Discovering to Inviting, after which Connecting is reached directly or through
    /// WaitForPin; Connecting ends in Connected or Failed. The timeouts are 60 s for Discovering,
    /// Inviting and Connecting and 120 s for WaitForPin.
    /// </summary>
    class NewConnReqInviteDeviceStateMachine : StateMachine<NewConnReqInviteDeviceStates, NewConnReqInviteDeviceTriggers>
    {
        public NewConnReqInviteDeviceStateMachine()
            : base("NewConnReqInviteDevice StateMachine", NewConnReqInviteDeviceStates.NotInited, NewConnReqInviteDeviceTriggers.Timeout)
        {
            this.AddStateTransfer(NewConnReqInviteDeviceStates.NotInited, NewConnReqInviteDeviceStates.Discovering, NewConnReqInviteDeviceTriggers.StartDiscover);
            this.AddStateTransfer(NewConnReqInviteDeviceStates.Discovering, NewConnReqInviteDeviceStates.Inviting, NewConnReqInviteDeviceTriggers.StartInvite);
            this.AddStateTimer(NewConnReqInviteDeviceStates.Discovering, NewConnReqInviteDeviceStates.Timeout, 60 * 1000);
            this.AddStateTransfer(NewConnReqInviteDeviceStates.Inviting, NewConnReqInviteDeviceStates.WaitForPin, NewConnReqInviteDeviceTriggers.RequestPin);
            // Inviting has two exits with different to-states, so they stay separate entries and
            // each matches only its own trigger.
            this.AddStateTransfer(NewConnReqInviteDeviceStates.Inviting, NewConnReqInviteDeviceStates.Connecting, NewConnReqInviteDeviceTriggers.StartConnect);
            this.AddStateTimer(NewConnReqInviteDeviceStates.Inviting, NewConnReqInviteDeviceStates.Timeout, 60 * 1000);
            this.AddStateTransfer(NewConnReqInviteDeviceStates.WaitForPin, NewConnReqInviteDeviceStates.Connecting, NewConnReqInviteDeviceTriggers.StartConnect);
            this.AddStateTimer(NewConnReqInviteDeviceStates.WaitForPin, NewConnReqInviteDeviceStates.Timeout, 120 * 1000);
            this.AddStateTransfer(NewConnReqInviteDeviceStates.Connecting, NewConnReqInviteDeviceStates.Connected, NewConnReqInviteDeviceTriggers.Connected);
            this.AddStateTransfer(NewConnReqInviteDeviceStates.Connecting, NewConnReqInviteDeviceStates.Failed, NewConnReqInviteDeviceTriggers.Failed);
            // Adding this timer after the Failed entry has no effect on lookup, since timer arming
            // filters on the timeout trigger and a positive timeout.
            this.AddStateTimer(NewConnReqInviteDeviceStates.Connecting, NewConnReqInviteDeviceStates.Timeout, 60 * 1000);
        }

    }
}
