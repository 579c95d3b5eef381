using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows.Threading;
using Pritebex.DirectClient;
using Pritebex.P2PUIMain.CustomWizard;
using Pritebex.P2PUIMain.ObjLib;
using Xunit;

namespace P2PUIMain.Requests.Tests
{
    public class RequestStateMachineTests
    {
        class PinConnect : NewConnReqPinConnectStateMachine
        {
            public readonly List<string> Changes = new List<string>();
            public PinConnect() { OnStateChanged += (s, last, t) => Changes.Add(last + ">" + s + ":" + t); }
            public void Fire(NewConnReqPinConnectTriggers t) { UpdateState(t); }
        }

        /// <summary>Runs the dispatcher (the state timers tick on it) until done or the limit.</summary>
        static void Pump(Func<bool> done, int limitMs)
        {
            DispatcherFrame frame = new DispatcherFrame();
            DispatcherTimer poll = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(100) };
            DateTime end = DateTime.Now.AddMilliseconds(limitMs);
            poll.Tick += (s, e) => { if (done() || DateTime.Now > end) { poll.Stop(); frame.Continue = false; } };
            poll.Start();
            Dispatcher.PushFrame(frame);
        }

        [Fact]
        public void PeerThatNeverAsksForThePinTimesOutAfterTenSeconds()
        {
            PinConnect m = new PinConnect();
            m.Fire(NewConnReqPinConnectTriggers.StartDiscover);
            m.Fire(NewConnReqPinConnectTriggers.RequestPeerToDisplayPin);
            DateTime start = DateTime.Now;
            Pump(() => m.State == NewConnReqPinConnectStates.Timeout, 15000);
            Assert.Equal(NewConnReqPinConnectStates.Timeout, m.State);
            Assert.InRange((DateTime.Now - start).TotalSeconds, 9.5, 12);
            // Discovering's 60 s timer was stopped on leaving it: its tick never arrives.
            Assert.Equal("WaitForDisplayPin>Timeout:Timeout", m.Changes[m.Changes.Count - 1]);
        }

        [Fact]
        public void PinRequestInTimeStopsTheTimeoutAndConnects()
        {
            PinConnect m = new PinConnect();
            m.Fire(NewConnReqPinConnectTriggers.StartDiscover);
            m.Fire(NewConnReqPinConnectTriggers.RequestPeerToDisplayPin);
            m.Fire(NewConnReqPinConnectTriggers.RequestPin);
            m.Fire(NewConnReqPinConnectTriggers.StartConnect);
            m.Fire(NewConnReqPinConnectTriggers.Connected);
            m.Fire(NewConnReqPinConnectTriggers.Failed);
            Assert.Equal(NewConnReqPinConnectStates.Connected, m.State);
            Assert.Equal(new[] { "NotInited>Discovering:StartDiscover", "Discovering>WaitForDisplayPin:RequestPeerToDisplayPin",
                "WaitForDisplayPin>WaitForPin:RequestPin", "WaitForPin>Connecting:StartConnect", "Connecting>Connected:Connected" }, m.Changes);
        }
    

        [Fact]
        public void CapabilityMismatchCancelsTheRunningRequestBeforeItIsReported()
        {
            // The manager's constructor asks the WPF application for the core: the core is given
            // to it here, and InitializeConnectionReqManager joins the sub-managers as the program does.
            ConnectionReqManager manager = (ConnectionReqManager)FormatterServices.GetUninitializedObject(typeof(ConnectionReqManager));
            FieldInfo core = typeof(ConnectionReqManager).GetField("m_p2pConnecitonCore", BindingFlags.NonPublic | BindingFlags.Instance);
            core.SetValue(manager, new DCMainObj());
            manager.InitializeConnectionReqManager();
            typeof(ConnectionReqManager).GetField("m_connectionRequestType", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(manager, ConnectionRequestType.NewDeviceConnQuickConnect);
            bool inProcessWhenReported = true;
            manager.ConnectionReqStatusChangeHandler += (status, dev) => inProcessWhenReported = manager.IsInProcess;

            manager.FireConnectionReqStatusChangeEvent(ConnectionReqStatus.DeviceCapabilityMissMatch);
            Assert.False(inProcessWhenReported);
        }
    }
}
