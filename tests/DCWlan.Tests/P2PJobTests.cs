/*
 * These tests drive the DCWlan adapter manager through host profiles, scans, P2P discovery,
 * connections, groups, persisted groups and raw supplicant messages. One Radio fixture is shared
 * by all three test classes through the "radio" collection. It creates the manager, enables P2P
 * mode, records every event raised on the wlan interface, and points DCWPA_PEERS_FILE at a temp
 * file that tests rewrite with Peers. Work is started through Until or Last, which clear the
 * recorded events, run the call and block until an event of a wanted type arrives. P2PJobTests and
 * SupplicantMessageTests call Idle in their constructors, so each test starts outside any group
 * with no pending connection request.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Pritebex.DCWlan;
using Xunit;

// One adapter manager per process (the library allows no second), shared by the job tests, which
// run one after another on the wlanapi and supplicant stand-ins.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Collection fixture: xunit builds it once for the "radio" collection and hands the same instance
/// to every test class in it, so anything a test leaves behind (group, pending request, peer file)
/// is seen by the next test.
/// </summary>
public class Radio : IDisposable
{
    public readonly DCAdaptersManager manager;
    public readonly DCWlanVInterface wlan;
    public readonly DCP2PVInterface p2p;
    public readonly DCHostVInterface host;
    /// <summary>
    /// Guarded by its own lock and also used as the monitor for Wait and PulseAll; the handler can
    /// add to it from whatever thread raises the event.
    /// </summary>
    private readonly List<DCEventArgs> _events = new List<DCEventArgs>();
    /// <summary>
    /// GetTempFileName creates the empty file at once; Peers overwrites it and Dispose deletes it.
    /// </summary>
    private readonly string _peersFile = Path.GetTempFileName();

    public Radio()
    {
        // Set before the manager is created, so the path is already in place when the manager
        // starts; Peers later rewrites this same file.
        Environment.SetEnvironmentVariable("DCWPA_PEERS_FILE", _peersFile);
        manager = new DCAdaptersManager();
        // Takes the first adapter and throws if there is none; TheAdapterIsFoundWithItsInterface
        // checks that there is exactly one.
        wlan = manager.wlanAdapters[0].wlanInterface;
        // PulseAll wakes any Until that is blocked in Monitor.Wait, so it re-checks the list as
        // soon as an event arrives.
        wlan.ProcessEvent += (s, e) => { lock (_events) { _events.Add(e); Monitor.PulseAll(_events); } };
        p2p = wlan.EnableP2PMode(true, new DCP2PConfig { devName = "TestPC" });
        host = wlan.hostInterface;
    }

    /// <summary>The devices in radio range from now on.</summary>
    public void Peers(params string[] lines) { File.WriteAllLines(_peersFile, lines); }

    /// <summary>Runs the call and returns the events up to the first of the given types (5 s at most).</summary>
    public List<DCEventArgs> Until(Action call, params DCEventType[] types)
    {
        // Cleared before the call so that events from earlier calls cannot satisfy this wait;
        // events raised during the call itself are kept.
        lock (_events) _events.Clear();
        call();
        DateTime end = DateTime.Now.AddSeconds(5);
        lock (_events)
        {
            while (!_events.Any(e => types.Contains(e.type)) && DateTime.Now < end) Monitor.Wait(_events, 100);
            // Fails the test when no wanted event arrived within the 5 seconds.
            Assert.Contains(_events, e => types.Contains(e.type));
            // Returns a copy, because the handler keeps adding to the shared list after the lock
            // is released.
            return _events.ToList();
        }
    }

    /// <summary>
    /// Given several types, this returns the last event of any of them, so a caller can wait for
    /// success or failure and then assert which one came.
    /// </summary>
    public DCEventArgs Last(Action call, params DCEventType[] types) { return Until(call, types).Last(e => types.Contains(e.type)); }

    public DCP2PDevice Discover(string name)
    {
        // Until returns at the first Discovered event, which may come before the wanted peer has
        // been reported.
        Until(() => p2p.StartDiscovery(), DCEventType.DC_Event_P2P_Device_Discovered);
        // Gives the remaining peers in the file time to be reported after the first one.
        Thread.Sleep(200);
        // First throws when no peer has that name.
        return p2p.peers.First(d => d.name == name);
    }

    /// <summary>Leaves any group, so each test starts as a plain P2P device.</summary>
    public void Idle()
    {
        // Waits only when a group is active, because Until fails the test if GROUP_REMOVED does
        // not arrive within 5 s.
        if (host.p2pMode != DCMode.DC_P2P_InActive) Until(host.DisconnectNetwork, DCEventType.DC_Event_P2P_GROUP_REMOVED);
        ((WpaWlanAdapter)p2p).CancelPendingConntionRequest();
    }

    /// <summary>
    /// Deletes the peers file; the environment variable keeps pointing at the deleted path.
    /// </summary>
    public void Dispose() { File.Delete(_peersFile); }
}

/// <summary>
/// Ties the Radio fixture to the "radio" name; every class marked [Collection("radio")] gets this
/// one instance.
/// </summary>
[CollectionDefinition("radio")]
public class RadioCollection : ICollectionFixture<Radio> { }

[Collection("radio")]
public class AdapterAndProfileJobTests
{
    private readonly Radio r;
    public AdapterAndProfileJobTests(Radio radio) { r = radio; }

    [Fact]
    public void TheAdapterIsFoundWithItsInterface()
    {
        // Single fails unless the manager found exactly one adapter.
        DCAdapter a = r.manager.wlanAdapters.Single();
        Assert.Equal("Wireless LAN adapter", a.name);
        Assert.True(a.supportDC);
        Assert.Equal(DCMode.DC_Dual, a.type);
        // The interface reports the guid of the adapter it belongs to.
        Assert.Equal(a.guid, a.wlanInterface.dcAdapterGuid);
    }

    [Fact]
    public void HostProfileIsSavedReadBackAndDeleted()
    {
        DCHostProfile p = new DCHostProfile { profileName = "Host1", ssid = "MyHost", hostChannel = 11 };
        p.p2pSettings.devName = "Desk";
        p.p2pSettings.go_intent = 9;
        r.wlan.CreateProfile(p);
        DCHostProfile back = r.wlan.GetFirstHostProfile();
        Assert.Equal("MyHost", back.ssid);
        Assert.Equal(11u, back.hostChannel);
        Assert.Equal("Desk", back.p2pSettings.devName);
        Assert.Equal(9, back.p2pSettings.go_intent);

        // After the delete nothing is read back, and a second delete of the same name throws
        // DCException.
        r.wlan.DeleteProfile("Host1");
        Assert.Null(r.wlan.GetFirstHostProfile());
        Assert.Throws<DCException>(() => r.wlan.DeleteProfile("Host1"));

        // without a profile name, as P2PUIMain and WiFiDirectApplication save their default: what reads back replaces it
        r.wlan.CreateProfile(new DCHostProfile { ssid = "OldHost" });
        // The read-back profile carries whatever profile name the library assigned on save, so
        // saving it again replaces the entry instead of adding one; that name is then used for
        // deletion.
        back = r.wlan.GetFirstHostProfile();
        back.ssid = "NewHost";
        r.wlan.CreateProfile(back);
        Assert.Equal("NewHost", r.wlan.GetFirstHostProfile().ssid);
        r.wlan.DeleteProfile(back.profileName);
        Assert.Null(r.wlan.GetFirstHostProfile());
    }

    [Fact]
    public void ScanEndsInScanComplete()
    {
        // No extra assertion is needed: Until itself fails when the scan-complete event does not
        // come.
        r.Until(r.wlan.ScanNetwork, DCEventType.DC_Event_Auto_Scan_Complete);
    }
}

[Collection("radio")]
public class P2PJobTests
{
    /// <summary>
    /// Each constant is one line of the peers file: semicolon-separated key=value fields describing
    /// one device in range.
    /// </summary>
    const string Tv = "name=Living Room TV; addr=02:11:22:33:44:55; type=7-0050F204-1; pin=12345670; intent=3; model=TV-1";
    const string Printer = "name=Printer; addr=02:66:77:88:99:aa; type=3-0050F204-1; go=yes; methods=pbc";
    const string Phone = "name=Phone; addr=02:bb:cc:dd:ee:01; type=10-0050F204-5; intent=12";
    private readonly Radio r;

    public P2PJobTests(Radio radio)
    {
        r = radio;
        // xunit creates a new instance for every test, so this runs before each test.
        r.Idle();
    }

    [Fact]
    public void P2PIsEnabledWithItsHostInterface()
    {
        Assert.NotNull(r.p2p);
        Assert.NotNull(r.host);
        Assert.Equal(DCMode.DC_P2P_InActive, r.host.p2pMode);
        // Twelve characters is six address bytes written as hex digits without separators, the
        // same form as bssidStr below.
        Assert.Equal(12, r.host.GetVirtualMacAddress().Length); // the P2P device is configured
    }

    [Fact]
    public void DiscoveryFindsTheListedPeers()
    {
        r.Peers(Tv, Printer);
        r.Until(() => r.p2p.StartDiscovery(300, DCP2PVInterface.P2PDiscoveryType.Full), DCEventType.DC_Event_P2P_Device_Discovered);
        Thread.Sleep(200);
        // Sorted, so the order in which peers were reported doesn't matter.
        Assert.Equal(new[] { "Living Room TV", "Printer" }, r.p2p.peers.Select(d => d.name).OrderBy(n => n));
        DCP2PDevice tv = r.p2p.peers.First(d => d.name == "Living Room TV"), printer = r.p2p.peers.First(d => d.name == "Printer");
        Assert.Equal(DCDeviceType.DC_Display, tv.type);
        Assert.Equal("TV-1", tv.model);
        Assert.False(tv.isNetworkHost);
        Assert.True(printer.isNetworkHost);
        Assert.True(printer.configMethodSupportPBC && !printer.configMethodSupportEnterPin);

        r.Peers(Printer); // the TV went away: a new discovery forgets it
        r.Discover("Printer");
        // After the second discovery the peer list holds only the printer.
        Assert.Single(r.p2p.peers);
    }

    [Fact]
    public void PushButtonConnectGivesTheRoleByGoIntent()
    {
        r.Peers(Tv, Phone);
        // Discover runs inside the outer call, so its own Until clears the event list again; the
        // outer wait then sees only events from that discovery onwards, ending at the
        // authentication of the TV.
        r.Last(() => r.p2p.ConnectPeer(r.Discover("Living Room TV")), DCEventType.DC_Event_DeviceAuthenticated);
        Assert.Equal(DCMode.DC_P2P_GO, r.host.p2pMode); // our intent 7 over its 3
        // The group SSID has the DIRECT- prefix and the passphrase is 8 characters.
        Assert.StartsWith("DIRECT-", r.host.p2pProfile.ssid);
        Assert.Equal(8, r.host.p2pProfile.wpapsk.Length);
        Assert.Equal("Living Room TV", r.host.neighbors.Single().friendlyName);

        r.Idle();
        // The client group-started event carries the group as a P2PProfile.
        P2PProfile g = (P2PProfile)r.Last(() => r.p2p.ConnectPeer(r.Discover("Phone")), DCEventType.DC_Event_P2P_GROUP_STARTED_Client).eventObj;
        Assert.False(g.goMode); // its intent 12 over our 7
        Assert.Equal(DCMode.DC_P2P_Client, r.host.p2pMode);
        // The group's bssidStr is the phone's address from the peers line, in uppercase hex
        // without colons.
        Assert.Equal("02BBCCDDEE01", g.bssidStr);
    }

    [Fact]
    public void ConnectWithThePeersPin()
    {
        r.Peers(Tv);
        DCP2PDevice tv = r.Discover("Living Room TV");
        // The peer's own PIN from the peers file forms a group with us as owner.
        r.Last(() => r.p2p.ConnectPeerUsingPeerPin(tv, "12345670"), DCEventType.DC_Event_P2P_GROUP_STARTED_GO);

        r.Idle();
        // Waiting for either type returns at once on a wrong success, so the next assertion can
        // fail clearly instead of timing out.
        DCEventArgs e = r.Last(() => r.p2p.ConnectPeerUsingPeerPin(tv, "11111111"), DCEventType.DC_Event_P2P_Connection_FAILURE, DCEventType.DC_Event_P2P_GROUP_STARTED_GO);
        Assert.Equal(DCEventType.DC_Event_P2P_Connection_FAILURE, e.type);
        // A PIN this short is refused by the call itself with a DCException, before any event.
        Assert.Throws<DCException>(() => r.p2p.ConnectPeerUsingPeerPin(tv, "123"));
    }

    [Fact]
    public void APeerThatRefusesEndsInTheFailureEvent()
    {
        // The Busy peer lists no configuration methods.
        r.Peers("name=Busy; addr=02:00:00:00:00:09; methods=none", Printer);
        DCEventArgs e = r.Last(() => r.p2p.ConnectPeer(r.Discover("Busy")), DCEventType.DC_Event_P2P_Connection_FAILURE);
        Assert.Equal(DCP2PVInterface.P2PConnectionResult.UserRejected, e.eventObj);

        // a keypad PIN to a push-button-only peer: incompatible provisioning
        DCP2PDevice printer = r.Discover("Printer");
        e = r.Last(() => r.p2p.ConnectPeerUsingPeerPin(printer, "12345670"), DCEventType.DC_Event_P2P_Connection_FAILURE);
        Assert.Equal(DCP2PVInterface.P2PConnectionResult.IncompatibleProvision, e.eventObj);
        // No group is left active after the failed attempt.
        Assert.Equal(DCMode.DC_P2P_InActive, r.host.p2pMode);
        // and a keypad provision discovery request to it fails
        e = r.Last(() => r.p2p.SendP2PDiscProvRequest(printer.Address, WPSMethod.WPS_PIN_KEYPAD), DCEventType.DCEVENT_TYPE_P2P_PROV_DISC_FAILURE);
        // The failure event's description is the printer's address as 12 uppercase hex digits.
        Assert.Equal("0266778899AA", e.description);
    }

    [Fact]
    public void JoiningTheGroupOfAGroupOwner()
    {
        r.Peers(Printer, Tv);
        P2PProfile g = (P2PProfile)r.Last(() => r.p2p.JoinPeerGroup(r.Discover("Printer")), DCEventType.DC_Event_P2P_GROUP_STARTED_Client).eventObj;
        Assert.Equal("DIRECT-aa-Printer", g.ssid);

        // Unlike the printer, the TV's peers line has no go=yes field.
        r.Idle(); // a device that owns no group has none to join
        r.Last(() => r.p2p.JoinPeerGroup(r.Discover("Living Room TV")), DCEventType.DC_Event_P2P_Connection_FAILURE);
    }

    [Fact]
    public void DisconnectRemovesTheGroup()
    {
        r.Peers(Tv);
        r.Last(() => r.p2p.ConnectPeer(r.Discover("Living Room TV")), DCEventType.DC_Event_DeviceAuthenticated);
        // Until returns every event up to GROUP_REMOVED, so the DeviceLeft check covers only
        // events raised by this disconnect.
        List<DCEventArgs> ev = r.Until(r.host.DisconnectNetwork, DCEventType.DC_Event_P2P_GROUP_REMOVED);
        Assert.Contains(ev, e => e.type == DCEventType.DC_Event_DeviceLeft);
        Assert.Equal(DCMode.DC_P2P_InActive, r.host.p2pMode);
        // The neighbor list is emptied along with the group.
        Assert.Empty(r.host.neighbors);
    }

    [Fact]
    public void NewGroupAndWpsPushButtonForTheRequestingPeer()
    {
        // A peer whose line has request=pbc sends its own connection request once discovery runs.
        r.Peers("name=Tablet; addr=02:00:00:00:00:07; request=pbc");
        DCEventArgs req = r.Last(() => r.p2p.StartDiscovery(), DCEventType.DC_Event_P2P_Connection_Request);
        Assert.Equal(DCP2PDevicePasswordType.PBC, ((DCP2PConnectionRequest)req.eventObj).connMethod);
        // GetPeerInfo looks the request's device address up among the discovered peers.
        Assert.Equal("Tablet", r.p2p.GetPeerInfo(((DCP2PConnectionRequest)req.eventObj).deviceAddr).name);

        r.Last(() => r.p2p.StartNewGroup(false), DCEventType.DC_Event_P2P_GROUP_STARTED_GO);
        // A new group starts without members until a WPS exchange adds one.
        Assert.Empty(r.host.neighbors);
        // The requesting tablet joins by push button and shows up as the only neighbor.
        r.Last(r.host.StartWPSPushButtonMode, DCEventType.DC_Event_DeviceAuthenticated);
        Assert.Equal("Tablet", r.host.neighbors.Single().friendlyName);
        // nobody else presses a button
        r.Last(r.host.StartWPSPushButtonMode, DCEventType.DC_Event_WPS_Timeout);
    }

    [Fact]
    public void PersistedGroupIsSavedAndReconnectable()
    {
        r.Peers(Tv);
        DCP2PDevice tv = r.Discover("Living Room TV");
        r.Last(() => r.p2p.ConnectPeer(tv), DCEventType.DC_Event_DeviceAuthenticated);
        string ssid = r.host.p2pProfile.ssid;
        // Clears any saved entry first, so the Null check holds no matter what is already on disk.
        r.p2p.RemoveReconnectable(tv); // saved by an earlier run
        Assert.Null(r.p2p.IsReconnectable(tv));
        // Saving the neighbor's network makes IsReconnectable return the SSID of the group it was
        // in.
        Assert.True(r.host.SaveDeviceNetworkInfo(r.host.neighbors.Single()));
        Assert.Equal(ssid, r.p2p.IsReconnectable(tv));

        r.Idle();
        // Assigned inside the lambda, since Until only returns the events and not the call's
        // result.
        P2PProfile again = default(P2PProfile);
        // Until rather than Last, because both the invitation result and the group-started event
        // are checked below.
        List<DCEventArgs> ev = r.Until(() => again = r.p2p.Reconnect(tv), DCEventType.DC_Event_P2P_GROUP_STARTED_GO);
        Assert.Equal(ssid, again.ssid);
        Assert.Equal(DCP2PVInterface.P2PInvitationResult.InvitationAccepted, ev.First(e => e.type == DCEventType.DC_Event_P2P_INVITATION_RESULT).eventObj);
        Assert.Equal(ssid, ((P2PProfile)ev.Last(e => e.type == DCEventType.DC_Event_P2P_GROUP_STARTED_GO).eventObj).ssid);
        // Returns true because the entry saved above still exists; this also leaves no saved group
        // for later tests.
        Assert.True(r.p2p.RemoveReconnectable(tv));
    }

    [Fact]
    public void ReloadedGroupIsKnownToItsInvitingPeer()
    {
        r.Peers("name=Inviter; addr=02:00:00:00:00:37; request=invite");
        DCHostProfile g = new DCHostProfile { profileName = "DIRECT-37", ssid = "DIRECT-37", wpapsk = "grouppass" };
        // The saved group's bssid equals the inviting peer's address from its peers line.
        g.bssid = PhysicalAddress.Parse("02-00-00-00-00-37");
        WpaWlanAdapter a = (WpaWlanAdapter)r.p2p;
        a.SaveP2pNetwork(g, new List<DCDevice>());
        // Calls the private _LoadP2pProfiles by reflection so the group saved just before is
        // loaded; if the method is renamed, GetMethod returns null and Invoke throws
        // NullReferenceException.
        typeof(WpaWlanAdapter).GetMethod("_LoadP2pProfiles", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(a, null);
        // Both types end the wait, but only the persisted-group type passes, so a plain invitation
        // fails the test at once instead of after 5 s.
        Assert.Equal(DCEventType.DC_Event_P2P_Invite_PersistedGroup, r.Last(() => r.p2p.StartDiscovery(), DCEventType.DC_Event_P2P_Invite_PersistedGroup, DCEventType.DC_Event_P2P_INVITATION_RECEIVED).type);
    }

    [Fact]
    public void P2PStartsWithoutConfigOnItsOwnAdapter()
    {
        // A separate adapter with a random guid, not the fixture's one; passing null as
        // configuration still lets P2P start.
        WpaWlanAdapter a = new WpaWlanAdapter(Guid.NewGuid());
        Assert.True(a.UsingP2PInterface(true, null));
        a.Dispose();
    }

    [Fact]
    public void HostedNetworkEventWithoutOwnerAndAThrowingHandler()
    {
        // Private static field read by reflection; its value is restored in finally so later tests
        // see the original owner again.
        FieldInfo owner = typeof(NativeWifi).GetField("m_hostedNetworkPhyId", BindingFlags.NonPublic | BindingFlags.Static);
        object id = owner.GetValue(null);
        owner.SetValue(null, null);
        // With the owner cleared, raising HostUp must not throw; an exception here would fail the
        // test.
        try { NativeWifi.RaiseDCEvent(Guid.Empty, DCEventType.DC_Event_HostUp, null); }
        finally { owner.SetValue(null, id); }

        // A handler that always throws; the exception reaches the caller of RaiseDCEvent.
        DCEventHandler bad = (s, e) => { throw new InvalidOperationException(); };
        r.wlan.ProcessEvent += bad;
        // Removed in finally so later tests on the shared fixture don't hit the throwing handler.
        try { Assert.Throws<InvalidOperationException>(() => NativeWifi.RaiseDCEvent(r.wlan.dcAdapterGuid, DCEventType.DC_Event_SignalChange, null)); }
        finally { r.wlan.ProcessEvent -= bad; }
        // the event lock is free for other threads again
        Assert.True(Task.Run(() => NativeWifi.RegisterWlanEvents(r.manager)).Wait(2000));
    }
}

/// <summary>The supplicant message handler's parsing, on messages given to it directly.</summary>
[Collection("radio")]
public class SupplicantMessageTests
{
    private readonly Radio r;
    private readonly WpaWlanAdapter a;

    public SupplicantMessageTests(Radio radio)
    {
        r = radio;
        r.Idle();
        // The P2P interface is the WpaWlanAdapter itself, so supplicant messages can be handed to
        // OnWpaCtlEvent directly without a supplicant.
        a = (WpaWlanAdapter)r.p2p;
    }

    [Fact]
    public void GroupStartedKeepsQuotedValuesWithSpaces()
    {
        // Quoted values with spaces are kept whole; this message has a bracketed prefix and the
        // removal message below has none.
        P2PProfile p = (P2PProfile)r.Last(() => a.OnWpaCtlEvent("<3>P2P-GROUP-STARTED wi1 client ssid=\"DIRECT-ab-My Room\" freq=2437 passphrase=\"pa ss word\" go_dev_addr=02:11:22:33:44:55"),
            DCEventType.DC_Event_P2P_GROUP_STARTED_Client).eventObj;
        Assert.Equal("DIRECT-ab-My Room", p.ssid);
        Assert.Equal("pa ss word", p.psk);
        // go_dev_addr becomes bssidStr without colons.
        Assert.Equal("021122334455", p.bssidStr);
        // Removes the group again so later tests start idle.
        r.Last(() => a.OnWpaCtlEvent("P2P-GROUP-REMOVED wi1 client reason=REQUESTED"), DCEventType.DC_Event_P2P_GROUP_REMOVED);
    }

    [Fact]
    public void FailureStatusesMapToConnectionResults()
    {
        // Each message is fed on its own and Last returns the eventObj of its failure event; a
        // formation failure without a status maps to UnknownError.
        Assert.Equal(DCP2PVInterface.P2PConnectionResult.UnableToConnect, r.Last(() => a.OnWpaCtlEvent("P2P-GO-NEG-FAILURE status=5"), DCEventType.DC_Event_P2P_Connection_FAILURE).eventObj);
        Assert.Equal(DCP2PVInterface.P2PConnectionResult.GOIntentConflict, r.Last(() => a.OnWpaCtlEvent("P2P-GO-NEG-FAILURE status=9"), DCEventType.DC_Event_P2P_Connection_FAILURE).eventObj);
        Assert.Equal(DCP2PVInterface.P2PConnectionResult.UnknownError, r.Last(() => a.OnWpaCtlEvent("P2P-GROUP-FORMATION-FAILURE"), DCEventType.DC_Event_P2P_Connection_FAILURE).eventObj);
    }

    [Fact]
    public void RequestsAndInvitationsWhileOneIsPending()
    {
        // An invitation with persistent=0 is reported as a persisted-group invitation whose
        // description is the sa address.
        DCEventArgs inv = r.Last(() => a.OnWpaCtlEvent("P2P-INVITATION-RECEIVED sa=02:00:00:00:00:05 persistent=0"), DCEventType.DC_Event_P2P_Invite_PersistedGroup);
        Assert.Equal("020000000005", inv.description);
        // Clears the pending invitation, so the next one is treated as new and raised as
        // INVITATION_RECEIVED.
        a.CancelPendingConntionRequest();
        r.Last(() => a.OnWpaCtlEvent("P2P-INVITATION-RECEIVED sa=02:00:00:00:00:05 go_dev_addr=02:00:00:00:00:05"), DCEventType.DC_Event_P2P_INVITATION_RECEIVED);

        // with multiple requests blocked, a second one waits until the first is answered
        WpaWlanAdapter.BlockMultipleConnecReq(true);
        try
        {
            // The three messages are fed in one call; the wait ends at WPS_Success, so any request
            // or PIN event raised before it is in the list.
            List<DCEventArgs> ev = r.Until(() =>
            {
                a.OnWpaCtlEvent("P2P-GO-NEG-REQUEST 02:00:00:00:00:06 dev_passwd_id=5");
                a.OnWpaCtlEvent("P2P-PROV-DISC-SHOW-PIN 02:00:00:00:00:06 12345670");
                a.OnWpaCtlEvent("WPS-SUCCESS");
            }, DCEventType.DC_Event_WPS_Success);
            // The invitation received above is still pending, so with multiple requests blocked
            // neither the negotiation request nor the PIN display is passed on.
            Assert.DoesNotContain(ev, e => e.type == DCEventType.DC_Event_P2P_Connection_Request || e.type == DCEventType.DC_Event_P2P_PROV_DISC_SHOW_PIN);

            // Once the pending request is cleared, the same PIN message is raised and carries the
            // PIN.
            a.CancelPendingConntionRequest();
            DCEventArgs pin = r.Last(() => a.OnWpaCtlEvent("P2P-PROV-DISC-SHOW-PIN 02:00:00:00:00:06 12345670"), DCEventType.DC_Event_P2P_PROV_DISC_SHOW_PIN);
            Assert.Equal("12345670", ((DCP2PProvDiscRequest)pin.eventObj)._pin);
        }
        finally { WpaWlanAdapter.BlockMultipleConnecReq(false); }
    }

    [Fact]
    public void StationAndServiceMessages()
    {
        // A registrar success is reported as DeviceEnrolled, with the enrollee's address without
        // colons as description.
        Assert.Equal("021122334455", r.Last(() => a.OnWpaCtlEvent("WPS-REG-SUCCESS 02:11:22:33:44:55 6b2d0c4e-0000-0000-0000-000000000000"), DCEventType.DC_Event_WPS_DeviceEnrolled).description);
        // UPnP response TLV: length 7, protocol 2, transaction 1, status 0, version 0x10, "abc"
        DCP2PServiceDiscResp s = (DCP2PServiceDiscResp)r.Last(() => a.OnWpaCtlEvent("P2P-SERV-DISC-RESP 02:11:22:33:44:55 1 070002010010616263"), DCEventType.DC_Event_P2P_Service_Discovered).eventObj;
        // The response's TLV is read as a UPnP service, and its text becomes the description.
        Assert.Equal(DCP2PVInterface.P2PServiceType.Service_Upnp, s.serviceType);
        Assert.Equal("abc", s.serviceDesc);
        // a malformed address raises nothing
        List<DCEventArgs> ev = r.Until(() => { a.OnWpaCtlEvent("AP-STA-CONNECTED zz:11"); a.OnWpaCtlEvent("WPS-TIMEOUT"); }, DCEventType.DC_Event_WPS_Timeout);
        Assert.DoesNotContain(ev, e => e.type == DCEventType.DC_Event_DeviceAuthenticated);
    }
}
