/*
 * Tracks the connection state of a peer-to-peer display configuration with a state machine driven
 * by a table. The constructor fills a list of transfers, each keyed by a from/to state pair and
 * holding its triggers and a timeout. UpdateState takes the first transfer matching the current
 * state and trigger, saves the old state, moves to the target, then either starts a timer for the
 * new state or stops the one for the state left, and finally raises DCStateChanged. When a timer
 * fires, TimeoutEventHandler turns the current state into a timeout trigger and feeds it back
 * through UpdateState. A trigger with no match for the current state only writes a trace line.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using Pritebex.Trace;

namespace Pritebex.P2PUIMain.ObjLib
{
    /// <summary>
    /// Connection Status Help Class, it will help evaluvate the true status of display configuration dialog
    /// Example usage: m_connStatus.State = DCStates.P2PConnected;
    ///                enumerating the Trigger=DCStateTrigger.P2PNetworkUp;
    /// </summary>
    public class DCStateMachine
    {
        #region Timeout control, state switching control definition
        /// <summary>
        /// All four timeouts are 150; a transfer that carries one of them starts a timer for its
        /// target state.
        /// </summary>
        protected const uint cConnectionTimeout = 150;
        //timeout value for legacy mode
        protected const uint cLegacyTimeout = 150;
        //timeout value to give remote device to connect
        protected const uint cAddDeviceTimeout = 150;
        //timeout value to connect an existing group
        protected const uint cJoiningTimeout = 150;
        #endregion
      
        #region State Transfer Table, Timeout Table structure definition

        /// <summary>
        /// A Quick Table, to find corresponding method for trigger and state.
        /// </summary>
        private class StateTransfer
        {
            /// <summary>
            /// Each transfer stands for one from/to pair; any number of triggers can share it.
            /// </summary>
            private DCStates _fromState;
            private DCStates _toState;
            /// <summary>
            /// Zero means the target state gets no timer, and entering it stops the timer of the
            /// state being left.
            /// </summary>
            private uint _timeOutInSec;
            /// <summary>
            /// Holds at least one trigger from construction; later triggers for the same pair are
            /// appended by AddTriger.
            /// </summary>
            private List<DCStateTrigger> _trigers;

            public StateTransfer(DCStates fromState, DCStates toState,
                    DCStateTrigger trigger, uint timeout)
            {
                _fromState = fromState;
                _toState = toState;
                _timeOutInSec = timeout;

                _trigers = new List<DCStateTrigger>();
                _trigers.Add(trigger);
            }
            public void AddTriger(DCStateTrigger trigger)
            {
                _trigers.Add(trigger);
            }
            /// <summary>
            /// True only when the machine sits in this transfer's from-state and the trigger is one
            /// of the stored triggers; the to-state plays no part in the match.
            /// </summary>
            public bool DoesTriggerStateTransfer(DCStates currentState, DCStateTrigger trigger)
            {
                foreach (DCStateTrigger t in _trigers)
                {
                    if (t == trigger && currentState == _fromState)
                        return true;
                }
                return false;
            }
            /// <summary>
            ///  timeout of the target state
            /// </summary>
            public uint TimeOut
            {
                get
                {
                    return _timeOutInSec;
                }
            }
            /// <summary>
            ///  from this state
            /// </summary>
            public DCStates FromState
            {
                get
                {
                    return _fromState;
                }
            }
            /// <summary>
            ///  transfer to this state
            /// </summary>
            public DCStates ToState
            {
                get
                {
                    return _toState;
                }
            }
        }
        #endregion

        #region member variables
        /// <summary>
        /// Order of insertion decides which entry UpdateState tries first; with no shared
        /// from-state/trigger pair in the table, at most one entry can match.
        /// </summary>
        private List<StateTransfer> _trasferList = new List<StateTransfer>();
        /// <summary>
        /// Timers are started and stopped by state, so each timed state is tied to its own timer in
        /// the manager.
        /// </summary>
        private DCTimerManager timerManager = new DCTimerManager();
        /// <summary>
        /// One delegate, built at the end of the constructor, is passed to every timer started.
        /// </summary>
        private EventHandler _TimeoutEventHandler = null;
        private DCStates _currentState;
        /// <summary>
        /// Previous state, reported to DCStateChanged handlers and used to stop that state's timer.
        /// </summary>
        private DCStates _lastState;
        /// <summary>
        /// Backing delegate for DCStateChanged; it is null until the first handler is added.
        /// </summary>
        private DCStateChange _stateChanged;

        #endregion


        #region Build State Machine Table, Timeout Table
        /// <summary>
        ///  Constructor
        /// </summary>
        public DCStateMachine()
        {
            // NotInited is left only through AdapterFound; because both fields start equal, the
            // first event reports NotInited as the previous state.
            _currentState = DCStates.NotInited;
            _lastState = _currentState;

            // Build StateTransfer table

            AddStateTransfer(DCStates.NotInited, DCStates.Initializing, DCStateTrigger.AdapterFound);
            // Reset from any state other than NotInited returns to NotInited, so the whole process
            // can start again.
            AddStateTransfer(DCStates.P2PDisabled, DCStates.P2PEnabled, DCStateTrigger.EnableP2P);
            AddStateTransfer(DCStates.P2PDisabled, DCStates.NotInited, DCStateTrigger.Reset);

            AddStateTransfer(DCStates.Initializing, DCStates.P2PDisabled, DCStateTrigger.DisableP2P);
            AddStateTransfer(DCStates.Initializing, DCStates.P2PEnabled, DCStateTrigger.EnableP2P);
            AddStateTransfer(DCStates.Initializing, DCStates.NotInited, DCStateTrigger.Reset);

            // These transfers carry no timeout, so leaving P2PConnecting for P2PEnabled or
            // P2PConnected stops the P2PConnecting timer.
            AddStateTransfer(DCStates.P2PConnecting, DCStates.P2PConnected, DCStateTrigger.P2PConnectionSuccess);
            AddStateTransfer(DCStates.P2PConnecting, DCStates.P2PEnabled, DCStateTrigger.P2PConnectionFailed);
            AddStateTransfer(DCStates.P2PConnecting, DCStates.P2PEnabled, DCStateTrigger.P2PConnectionTimeout);
            AddStateTransfer(DCStates.P2PConnecting, DCStates.P2PEnabled, DCStateTrigger.P2PStopConnecting);
            AddStateTransfer(DCStates.P2PConnecting, DCStates.P2PDisabled, DCStateTrigger.DisableP2P);
            AddStateTransfer(DCStates.P2PConnecting, DCStates.NotInited, DCStateTrigger.Reset);

            // The three attempts started from P2PEnabled run under cLegacyTimeout; if nothing
            // resolves them first, TimeoutEventHandler drives them back.
            AddStateTransfer(DCStates.P2PEnabled, DCStates.P2PConnecting, DCStateTrigger.P2PStartConnect, cLegacyTimeout);
            AddStateTransfer(DCStates.P2PEnabled, DCStates.P2PReinvoke, DCStateTrigger.P2PInvite, cLegacyTimeout);
            AddStateTransfer(DCStates.P2PEnabled, DCStates.P2PJoining, DCStateTrigger.P2PJoin, cLegacyTimeout);
            // This entry and the next share the P2PEnabled to P2PConnected pair, so
            // ConnectedToNetwork is merged into this one.
            AddStateTransfer(DCStates.P2PEnabled, DCStates.P2PConnected, DCStateTrigger.P2PNetworkUp);
            //We were already connected to a network by using a network profile
            AddStateTransfer(DCStates.P2PEnabled, DCStates.P2PConnected, DCStateTrigger.ConnectedToNetwork); 
            // A transfer back to the same state still saves _lastState, stops that state's timer
            // and raises the event.
            AddStateTransfer(DCStates.P2PEnabled, DCStates.P2PEnabled, DCStateTrigger.P2PNwDisconnected);
            AddStateTransfer(DCStates.P2PEnabled, DCStates.P2PDisabled, DCStateTrigger.DisableP2P);
            AddStateTransfer(DCStates.P2PEnabled, DCStates.NotInited, DCStateTrigger.Reset);

            // AddDevice on the next line but one is merged into this entry, so its
            // cAddDeviceTimeout is dropped and cLegacyTimeout is kept; both are 150.
            AddStateTransfer(DCStates.P2PConnected, DCStates.P2PWaitingDeviceConnect, DCStateTrigger.AddLegacyDevice, cLegacyTimeout);
            AddStateTransfer(DCStates.P2PConnected, DCStates.P2PInviting, DCStateTrigger.P2PInvite, cLegacyTimeout);
            AddStateTransfer(DCStates.P2PConnected, DCStates.P2PWaitingDeviceConnect, DCStateTrigger.AddDevice, cAddDeviceTimeout);
            AddStateTransfer(DCStates.P2PConnected, DCStates.P2PEnabled, DCStateTrigger.P2PNwDisconnected);
            // The four self-transfers merge into one entry that takes in late connection results
            // while the machine stays in P2PConnected.
            AddStateTransfer(DCStates.P2PConnected, DCStates.P2PConnected, DCStateTrigger.P2PNetworkUp);
            AddStateTransfer(DCStates.P2PConnected, DCStates.P2PConnected, DCStateTrigger.P2PConnectionFailed);
            AddStateTransfer(DCStates.P2PConnected, DCStates.P2PConnected, DCStateTrigger.P2PConnectionSuccess);
            AddStateTransfer(DCStates.P2PConnected, DCStates.P2PConnected, DCStateTrigger.P2PConnectionTimeout);
            AddStateTransfer(DCStates.P2PConnected, DCStates.P2PDisabled, DCStateTrigger.DisableP2P);
            AddStateTransfer(DCStates.P2PConnected, DCStates.NotInited, DCStateTrigger.Reset);

            // DeviceConnected, StopWaitConnect and AddDeviceTimeout share this entry, so success,
            // cancel and expiry all return to P2PConnected.
            AddStateTransfer(DCStates.P2PWaitingDeviceConnect, DCStates.P2PConnected, DCStateTrigger.DeviceConnected);
            AddStateTransfer(DCStates.P2PWaitingDeviceConnect, DCStates.P2PConnected, DCStateTrigger.StopWaitConnect);
            AddStateTransfer(DCStates.P2PWaitingDeviceConnect, DCStates.P2PConnected, DCStateTrigger.AddDeviceTimeout);
            AddStateTransfer(DCStates.P2PWaitingDeviceConnect, DCStates.P2PEnabled, DCStateTrigger.P2PNwDisconnected);
            AddStateTransfer(DCStates.P2PWaitingDeviceConnect, DCStates.P2PDisabled, DCStateTrigger.DisableP2P);
            AddStateTransfer(DCStates.P2PWaitingDeviceConnect, DCStates.NotInited, DCStateTrigger.Reset);

            // Expiry, cancel or failure while joining falls back to P2PEnabled; only
            // ConnectedToNetwork completes the join.
            AddStateTransfer(DCStates.P2PJoining, DCStates.P2PEnabled, DCStateTrigger.P2PJoinTimeout);
            AddStateTransfer(DCStates.P2PJoining, DCStates.P2PEnabled, DCStateTrigger.P2PStopJoining);
            AddStateTransfer(DCStates.P2PJoining, DCStates.P2PEnabled, DCStateTrigger.P2PConnectionFailed);
            AddStateTransfer(DCStates.P2PJoining, DCStates.P2PConnected, DCStateTrigger.ConnectedToNetwork);
            AddStateTransfer(DCStates.P2PJoining, DCStates.P2PDisabled, DCStateTrigger.DisableP2P);
            AddStateTransfer(DCStates.P2PJoining, DCStates.NotInited, DCStateTrigger.Reset);

            // An invitation from an existing group returns to P2PConnected when it ends or is
            // stopped, not to P2PEnabled.
            AddStateTransfer(DCStates.P2PInviting, DCStates.P2PConnected, DCStateTrigger.P2PInviteTimeout);
            AddStateTransfer(DCStates.P2PInviting, DCStates.P2PConnected, DCStateTrigger.P2PStopInvite);
            AddStateTransfer(DCStates.P2PInviting, DCStates.P2PEnabled, DCStateTrigger.P2PNwDisconnected);
            // This is a separate entry from the P2PConnected one because the from-state differs,
            // so cAddDeviceTimeout applies here.
            AddStateTransfer(DCStates.P2PInviting, DCStates.P2PWaitingDeviceConnect, DCStateTrigger.AddDevice, cAddDeviceTimeout);
            AddStateTransfer(DCStates.P2PInviting, DCStates.P2PDisabled, DCStateTrigger.DisableP2P);
            AddStateTransfer(DCStates.P2PInviting, DCStates.NotInited, DCStateTrigger.Reset);

            AddStateTransfer(DCStates.P2PReinvoke, DCStates.P2PEnabled, DCStateTrigger.P2PInviteTimeout);
            AddStateTransfer(DCStates.P2PReinvoke, DCStates.P2PEnabled, DCStateTrigger.P2PInviteResultFailed);
            AddStateTransfer(DCStates.P2PReinvoke, DCStates.P2PEnabled, DCStateTrigger.P2PStopInvite);
            // This entry and the next carry no timeout, so entering P2PWaitingDeviceConnect from
            // P2PReinvoke starts no timer and stops the P2PReinvoke timer.
            AddStateTransfer(DCStates.P2PReinvoke, DCStates.P2PWaitingDeviceConnect, DCStateTrigger.P2PInviteResultSuccess);
            AddStateTransfer(DCStates.P2PReinvoke, DCStates.P2PWaitingDeviceConnect, DCStateTrigger.P2PNetworkUp);
            AddStateTransfer(DCStates.P2PReinvoke, DCStates.P2PDisabled, DCStateTrigger.DisableP2P);
            AddStateTransfer(DCStates.P2PReinvoke, DCStates.NotInited, DCStateTrigger.Reset);

            _TimeoutEventHandler = new EventHandler(TimeoutEventHandler);
        }

        #endregion

        /// <summary>
        /// Display To Status String
        /// </summary>
        protected class AdapterStateDescription
        {
            private DCStates s;
            /// <summary>
            /// Built once for all instances by the static constructor.
            /// </summary>
            static private Hashtable _table;
            /// <summary>
            /// Several states share a text: P2PJoining and P2PWaitingDeviceConnect show the
            /// connecting string, and P2PInviting shows the waiting-for-device string.
            /// </summary>
            static AdapterStateDescription()
            {
                _table = new Hashtable();
                _table.Add(DCStates.NotInited, Pritebex.P2PUIMain.UILib.StrRes.strNotInited);
                _table.Add(DCStates.Initializing, Pritebex.P2PUIMain.UILib.StrRes.strInitializing);
                _table.Add(DCStates.P2PEnabled, Pritebex.P2PUIMain.UILib.StrRes.strP2PEnabled);
                _table.Add(DCStates.P2PDisabled, Pritebex.P2PUIMain.UILib.StrRes.strP2PDisabled);
                _table.Add(DCStates.P2PConnecting, Pritebex.P2PUIMain.UILib.StrRes.strP2PConnecting);
                _table.Add(DCStates.P2PConnected, Pritebex.P2PUIMain.UILib.StrRes.strP2PConnectedSta);
                _table.Add(DCStates.P2PJoining, Pritebex.P2PUIMain.UILib.StrRes.strP2PConnecting);
                _table.Add(DCStates.P2PInviting, Pritebex.P2PUIMain.UILib.StrRes.strP2PWaitingDeviceConnect);
                _table.Add(DCStates.P2PWaitingDeviceConnect, Pritebex.P2PUIMain.UILib.StrRes.strP2PConnecting);
            }
            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="s">State</param>
            public AdapterStateDescription(DCStates s)
            {
                this.s = s;
            }
            public string StateName
            {
                get
                {
                    // States missing from the table, such as P2PReinvoke, fall back to the
                    // not-initialized text.
                    if (_table.ContainsKey(s))
                        return (string)_table[s];
                    else
                    {
                        return Pritebex.P2PUIMain.UILib.StrRes.strNotInited;
                    }
                }
            }

        }

        /// <summary>
        /// Read current DCStates
        /// </summary>
        public DCStates State
        {
            get
            {
                return _currentState;
            }
        }

        public string CurrStateDescription
        {
            get
            {
                // Builds a new description object on each read, so the text always follows the
                // current state.
                return (new AdapterStateDescription(this.State)).StateName;
            }
        }

        /// <summary>
        /// Timeout handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TimeoutEventHandler(Object sender, EventArgs e)
        {          
            // Maps the state at expiry to its timeout trigger; both invite states share one.
            if (_currentState == DCStates.P2PConnecting)
            {
                // P2PConnectionTimeout takes P2PConnecting back to P2PEnabled; a timer that fires
                // in any state not tested here changes nothing.
                UpdateState(DCStateTrigger.P2PConnectionTimeout);
            }
            else if (_currentState == DCStates.P2PInviting || _currentState == DCStates.P2PReinvoke)
            {
                UpdateState(DCStateTrigger.P2PInviteTimeout);
            }
            else if (_currentState == DCStates.P2PWaitingDeviceConnect)
            {
                UpdateState(DCStateTrigger.AddDeviceTimeout);
            }
            else if (_currentState == DCStates.P2PJoining)
            {
                UpdateState(DCStateTrigger.P2PJoinTimeout);
            }
        }

        /// <summary>
        /// Turns the current attempt state into its stop trigger; P2PInviting returns to
        /// P2PConnected and the others mostly to P2PEnabled or P2PConnected, while any other state,
        /// P2PReinvoke included, is left unchanged.
        /// </summary>
        protected void CancelConnectionAttempt()
        {
            if (State == DCStates.P2PConnecting)
            {
                UpdateState(DCStateTrigger.P2PStopConnecting);
            }
            else if (State == DCStates.P2PWaitingDeviceConnect)
            {
                UpdateState(DCStateTrigger.StopWaitConnect);
            }
            else if (State == DCStates.P2PJoining)
            {
                UpdateState(DCStateTrigger.P2PStopJoining);
            }
            else if (State == DCStates.P2PInviting)
            {
                UpdateState(DCStateTrigger.P2PStopInvite);
            }
        }

        public event DCStateChange DCStateChanged
        {
            // Synchronized makes add and remove lock on this instance, so concurrent subscriptions
            // are not lost.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { this._stateChanged += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { this._stateChanged -= value; }
        }
        /// <summary>
        /// Passes the new state, the previous state and the trigger; it does nothing when no
        /// handler is attached.
        /// </summary>
        private void FireEvent(DCStates state, DCStateTrigger trigger)
        {
            if (_stateChanged != null)
                _stateChanged(state, this._lastState, trigger);
        }

        /// <summary>
        /// Adds a state switching recipy
        /// </summary>
        /// <param name="fromState"></param>
        /// <param name="toState"></param>
        protected void AddStateTransfer(DCStates fromState, DCStates toState, DCStateTrigger trigger)
        {
            // A zero timeout means entering the target state starts no timer.
            AddStateTransfer(fromState, toState, trigger, 0);
        }

        /// <summary>
        /// Adds a state switching recipy
        /// </summary>
        /// <param name="fromState"></param>
        /// <param name="toState"></param>
        protected void AddStateTransfer(DCStates fromState, DCStates toState, DCStateTrigger trigger, uint timeout)
        {
            // Adding a pair that already exists appends the trigger and ignores the new timeout;
            // for example, the second P2PConnected to P2PWaitingDeviceConnect call keeps the first
            // call's cLegacyTimeout.
            foreach (StateTransfer s in _trasferList)
            {
                if (s.FromState == fromState && s.ToState == toState)
                {
                    s.AddTriger(trigger);
                    return;
                }
            }
            StateTransfer st = new StateTransfer(fromState, toState, trigger, timeout);
            _trasferList.Add(st);
        }

        /// <summary>
        /// Main rule to change state
        /// </summary>
        /// <param name="trigger"></param>
        protected void UpdateState(DCStateTrigger trigger)
        {
            // find new state according to the current state and the trigger
            bool transferRuleFound = false;
            // The scan stops at the first entry that matches, so transfer order in the constructor
            // matters only if two entries ever accept the same state and trigger.
            foreach (StateTransfer st in _trasferList)
            {
                if (st.DoesTriggerStateTransfer(_currentState, trigger))
                {
                    AthTrace.Debug(String.Format("State Change from {0} to {1}, trigger {2} ", _currentState, st.ToState, trigger));

                    //update new state
                    _lastState = _currentState;
                    // _lastState must be saved first, because StopTimer and FireEvent both read it
                    // after the move.
                    _currentState = st.ToState;

                    // A timed transfer starts a timer keyed by the new state; otherwise the timer
                    // of the state just left is stopped.
                    if (st.TimeOut != 0)
                    {
                        timerManager.StartNewTimer(st.TimeOut, _TimeoutEventHandler, _currentState);
                    }
                    else
                    {
                        timerManager.StopTimer(_lastState);
                    }
                    // Raised after the state and timer are updated, so handlers that read State
                    // see the new value.
                    FireEvent(_currentState, trigger);
                    transferRuleFound = true;
                    break;
                }
            }
            if (!transferRuleFound)
            {
                // Triggers that are not valid in the current state are dropped without error.
                AthTrace.Debug(String.Format("State not updated, {0}, {1}\n", _currentState, trigger));
            }
        }
    }
}
