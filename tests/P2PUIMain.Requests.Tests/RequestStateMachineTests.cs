/*
 * Drives the PIN-connect state machine and the connection-request manager directly, and judges
 * them only by what can be observed from outside. A subclass of the PIN machine records every
 * transition as "old>new:trigger", and Pump runs the dispatcher so that the machine's state timers
 * can tick. The manager cases share one DCMainObj. They build the manager without its constructor
 * and for one case swap the core's host interface for a recording RealProxy. The last case checks
 * that the device list removes entries by address.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Runtime.Serialization;
using System.Windows.Threading;
using Pritebex.DCWlan;
using Pritebex.DirectClient;
using Pritebex.P2PUIMain.CustomWizard;
using Pritebex.P2PUIMain.ObjLib;
using Xunit;

namespace P2PUIMain.Requests.Tests
{
    public class RequestStateMachineTests
    {
        /// <summary>
        /// It subscribes in its constructor, before any trigger, so the first transition out of
        /// NotInited is recorded as well. Fire reaches UpdateState from the subclass.
        /// </summary>
        class PinConnect : NewConnReqPinConnectStateMachine
        {
            public readonly List<string> Changes = new List<string>();
            public PinConnect() { OnStateChanged += (s, last, t) => Changes.Add(last + ">" + s + ":" + t); }
            public void Fire(NewConnReqPinConnectTriggers t) { UpdateState(t); }
        }

        /// <summary>Runs the dispatcher (the state timers tick on it) until done or the limit.</summary>
        static void Pump(Func<bool> done, int limitMs)
        {
            // The nested frame keeps this thread's dispatcher processing timer ticks while the
            // test waits, and clearing Continue makes PushFrame return. The check runs every 100
            // ms, so the frame ends up to one interval after done turns true or the limit passes.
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
            // Timing starts after the move into WaitForDisplayPin. The range of 9.5 to 12 s then
            // covers a 10 s timeout plus the 100 ms poll and dispatcher delay.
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
            // Connected has no rule for Failed: the expected list has no entry for it, and the
            // state stays Connected.
            m.Fire(NewConnReqPinConnectTriggers.Failed);
            Assert.Equal(NewConnReqPinConnectStates.Connected, m.State);
            Assert.Equal(new[] { "NotInited>Discovering:StartDiscover", "Discovering>WaitForDisplayPin:RequestPeerToDisplayPin",
                "WaitForDisplayPin>WaitForPin:RequestPin", "WaitForPin>Connecting:StartConnect", "Connecting>Connected:Connected" }, m.Changes);
        }
    

        static FieldInfo Field(Type t, string name) { return t.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance); }

        /// <summary>The adapter manager under the core exists once per process, so all cases share one core.</summary>
        static readonly DCMainObj core = new DCMainObj();

        /// <summary>
        /// The manager's constructor asks the WPF application for the core: the core is given to it
        /// here, and InitializeConnectionReqManager joins the sub-managers as the program does.
        /// (The finish handlers reopen the WPF tray window, so no case here runs them.)
        /// </summary>
        static ConnectionReqManager Manager()
        {
            // No constructor runs, so every field starts at its default. The core field must be
            // set before InitializeConnectionReqManager, which uses it, is called.
            ConnectionReqManager manager = (ConnectionReqManager)FormatterServices.GetUninitializedObject(typeof(ConnectionReqManager));
            Field(typeof(ConnectionReqManager), "m_p2pConnecitonCore").SetValue(manager, core);
            manager.InitializeConnectionReqManager();
            manager.ConnectionReqStatusChangeHandler += (status, dev) => { };
            return manager;
        }

        static DirectDevice Peer(string mac)
        {
            // The implementation type is looked up by name in the assembly that defines
            // DCP2PDevice and built through Activator from the parsed address. The device-list
            // case reads it back through Tag.
            Type impl = typeof(DCP2PDevice).Assembly.GetType("Pritebex.DCWlan.DCP2PDeviceImpl");
            return new DirectDeviceImpl((DCP2PDevice)Activator.CreateInstance(impl, PhysicalAddress.Parse(mac)), ServiceType.Any, false);
        }

        static DCDevice Neighbor(string mac)
        {
            return (DCDevice)Activator.CreateInstance(typeof(DCDevice).Assembly.GetType("Pritebex.DCWlan.DCDeviceImpl"), PhysicalAddress.Parse(mac));
        }

        /// <summary>The core's host interface: its neighbors, and the devices whose network info it saves.</summary>
        class Host : RealProxy
        {
            public readonly ObservableCollection<DCDevice> Neighbors = new ObservableCollection<DCDevice>();
            public readonly List<string> Saved = new List<string>();
            public Host() : base(typeof(DCHostVInterface)) { }
            /// <summary>
            /// Every call on the transparent proxy lands here. Methods returning a value type get
            /// that type's default, and reference or void methods get null. The exceptions are the
            /// neighbor getter, which wraps the live Neighbors list read-only, and
            /// SaveDeviceNetworkInfo, which records the address of its device.
            /// PhysicalAddress.ToString writes hex with no separators, so saved addresses have no
            /// dashes.
            /// </summary>
            public override IMessage Invoke(IMessage msg)
            {
                IMethodCallMessage call = (IMethodCallMessage)msg;
                Type t = ((MethodInfo)call.MethodBase).ReturnType;
                object r = t.IsValueType && t != typeof(void) ? Activator.CreateInstance(t) : null;
                if (call.MethodName == "get_neighbors") r = new ReadOnlyObservableCollection<DCDevice>(Neighbors);
                if (call.MethodName == "SaveDeviceNetworkInfo") Saved.Add(((DCDevice)call.Args[0]).Address.ToString());
                return new ReturnMessage(r, null, 0, call.LogicalCallContext, call);
            }
        }

        [Fact]
        public void CapabilityMismatchCancelsTheRunningRequestBeforeItIsReported()
        {
            ConnectionReqManager manager = Manager();
            Field(typeof(ConnectionReqManager), "m_connectionRequestType").SetValue(manager, ConnectionRequestType.NewDeviceConnQuickConnect);
            // Because it starts at true, the assertion also fails if the handler never runs.
            bool inProcessWhenReported = true;
            // Handlers run in subscription order, so this one runs after the empty handler added
            // in Manager. It reads IsInProcess at the moment the status is reported.
            manager.ConnectionReqStatusChangeHandler += (status, dev) => inProcessWhenReported = manager.IsInProcess;

            manager.FireConnectionReqStatusChangeEvent(ConnectionReqStatus.DeviceCapabilityMissMatch);
            Assert.False(inProcessWhenReported);
        }

        [Fact]
        public void ConnectedDeviceIsSavedBeforeTheListenerStartsTheNextRequest()
        {
            Host host = new Host();
            host.Neighbors.Add(Neighbor("02-00-00-00-00-01"));
            host.Neighbors.Add(Neighbor("02-00-00-00-00-02"));
            ConnectionReqManager manager = Manager();
            Field(typeof(ConnectionReqManager), "m_persist_connection").SetValue(manager, true);
            NewConnReqQuickConnectManager quick = new NewConnReqQuickConnectManager(core, manager);
            // The finish handler at once starts a request for the second peer. The expected Saved
            // list holds only the first address, which shows the save used the finished request's
            // device.
            quick.OnFinish += (sender, status) => quick.IssueNewConnectionRequest(Peer("02-00-00-00-00-02"));
            // The core is static and shared by every case, so the proxy is installed only here and
            // cleared in finally, even when a call or assertion throws.
            Field(typeof(DCMainObj), "_hostInterface").SetValue(core, host.GetTransparentProxy());
            try
            {
                Assert.True(quick.IssueNewConnectionRequest(Peer("02-00-00-00-00-01")));
                quick.AdapterEventHandler(null, new DCEventArgs(DCEventType.DC_Event_P2P_GROUP_STARTED_GO, null));
            }
            finally { Field(typeof(DCMainObj), "_hostInterface").SetValue(core, null); }
            Assert.Equal(new[] { "020000000001" }, host.Saved);
        }

        [Fact]
        public void RemovedDeviceIsFoundByItsAddressBytes()
        {
            Pritebex.P2PUIMain.ObjLib.DirectDeviceList list = new Pritebex.P2PUIMain.ObjLib.DirectDeviceList();
            // Each Peer or Neighbor call makes a new object, so Assert.Empty passes only if
            // removal matches by address rather than by reference, for the P2P device and the
            // plain one alike.
            list.AddDevice((DCP2PDevice)Peer("02-00-00-00-00-01").Tag, ServiceType.Any, false);
            list.AddDevice(Neighbor("02-00-00-00-00-02"), ServiceType.Any);
            list.RemDevice((DCP2PDevice)Peer("02-00-00-00-00-01").Tag);
            list.RemDevice(Neighbor("02-00-00-00-00-02"));
            Assert.Empty(list);
        }
    }
}
