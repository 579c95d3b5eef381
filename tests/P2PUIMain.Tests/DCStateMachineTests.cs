/*
 * Exercises DCStateMachine through a subclass that fires triggers, cancels attempts and logs each
 * transition as "old>new:trigger". Timer-driven transitions are forced by reaching into the
 * machine's private timer table, shortening one state's timer and running the dispatcher briefly.
 * The last theory checks the WPS PIN checksum helper.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Threading;
using Pritebex.P2PUIMain.ObjLib;
using Pritebex.P2PUIMain.Utils;
using Xunit;

namespace P2PUIMain.Tests
{
    public class DCStateMachineTests
    {
        /// <summary>
        /// It subscribes before any trigger, so the first transition is logged too. Fire and Cancel
        /// reach UpdateState and CancelConnectionAttempt from the subclass.
        /// </summary>
        class Machine : DCStateMachine
        {
            public readonly List<string> Changes = new List<string>();
            public Machine() { DCStateChanged += (s, last, t) => Changes.Add(last + ">" + s + ":" + t); }
            public void Fire(DCStateTrigger t) { UpdateState(t); }
            public void Cancel() { CancelConnectionAttempt(); }
        }

        [Fact]
        public void ConnectsThroughTheTransferTable()
        {
            Machine m = new Machine();
            m.Fire(DCStateTrigger.AdapterFound);
            m.Fire(DCStateTrigger.EnableP2P);
            m.Fire(DCStateTrigger.P2PStartConnect);
            m.Fire(DCStateTrigger.P2PConnectionSuccess);
            Assert.Equal(DCStates.P2PConnected, m.State);
            Assert.Equal(new[] { "NotInited>Initializing:AdapterFound", "Initializing>P2PEnabled:EnableP2P",
                "P2PEnabled>P2PConnecting:P2PStartConnect", "P2PConnecting>P2PConnected:P2PConnectionSuccess" }, m.Changes);
        }

        [Fact]
        public void TriggerWithoutRuleLeavesStateAndFiresNothing()
        {
            Machine m = new Machine();
            m.Fire(DCStateTrigger.P2PConnectionSuccess);
            Assert.Equal(DCStates.NotInited, m.State);
            Assert.Empty(m.Changes);
        }

        [Fact]
        public void CancelStopsTheRunningAttempt()
        {
            Machine m = new Machine();
            m.Fire(DCStateTrigger.AdapterFound);
            m.Fire(DCStateTrigger.EnableP2P);
            m.Fire(DCStateTrigger.P2PNetworkUp);
            m.Fire(DCStateTrigger.AddDevice);
            Assert.Equal(DCStates.P2PWaitingDeviceConnect, m.State);
            m.Cancel();
            Assert.Equal(DCStates.P2PConnected, m.State);
            Assert.Equal("P2PWaitingDeviceConnect>P2PConnected:StopWaitConnect", m.Changes[m.Changes.Count - 1]);
        }

        /// <summary>Lets the timer the machine keeps for the state expire now and runs the dispatcher a while.</summary>
        static void Expire(Machine m, DCStates tag)
        {
            object timers = typeof(DCStateMachine).GetField("timerManager", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(m);
            // myTimers is a Hashtable keyed by state. Its indexer returns null for a state with no
            // timer, and setting Interval then throws, so pass only a state the machine currently
            // has a timer for.
            DispatcherTimer t = (DispatcherTimer)((Hashtable)typeof(DCTimerManager).GetField("myTimers", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(timers))[tag];
            t.Interval = TimeSpan.FromMilliseconds(10);
            DispatcherFrame frame = new DispatcherFrame();
            // 300 ms is thirty times the 10 ms interval, which leaves time for the tick and the
            // transition it fires to run before the frame ends.
            DispatcherTimer end = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(300) };
            end.Tick += (s, e) => { end.Stop(); frame.Continue = false; };
            end.Start();
            Dispatcher.PushFrame(frame);
        }

        [Fact]
        public void ReinvokeTimerEndsTheInvite()
        {
            Machine m = new Machine();
            m.Fire(DCStateTrigger.AdapterFound);
            m.Fire(DCStateTrigger.EnableP2P);
            m.Fire(DCStateTrigger.P2PInvite);
            // P2PInvite moved the machine into P2PReinvoke, and that state's timer is the one
            // shortened here.
            Expire(m, DCStates.P2PReinvoke);
            Assert.Equal(DCStates.P2PEnabled, m.State);
            Assert.Equal("P2PReinvoke>P2PEnabled:P2PInviteTimeout", m.Changes[m.Changes.Count - 1]);
        }

        [Fact]
        public void StateDescriptionIsReadFromTheEmbeddedStrings()
        {
            Machine m = new Machine();
            m.Fire(DCStateTrigger.AdapterFound);
            m.Fire(DCStateTrigger.EnableP2P);
            Assert.Equal("Wi-Fi Direct enabled", m.CurrStateDescription);
            m.Fire(DCStateTrigger.P2PJoin);
            Assert.Equal("Connecting", m.CurrStateDescription);
        }

        /// <summary>
        /// A WPS PIN's last digit is a checksum of the first seven digits weighted 3,1,3,1,3,1,3.
        /// For 1234567 the sum is 3+2+9+4+15+6+21 = 60, so the check digit is (10 − 60 mod 10) mod
        /// 10 = 0. That makes 12345670 valid and 12345678 invalid, and the short and non-digit
        /// inputs are rejected too.
        /// </summary>
        [Theory]
        [InlineData("12345670", true)]
        [InlineData("12345678", false)]
        [InlineData("1234567", false)]
        [InlineData("1234567a", false)]
        public void WpsPinChecksum(string pin, bool valid)
        {
            Assert.Equal(valid, CommonUtility.ValidatePin(pin));
        }
    }
}
