// Drives DCWlan as the tray program and the Wi-Fi Direct worker do: adapters, host profile, P2P,
// discovery, push-button and PIN connect, the group's devices, a new group. See the README.
using System;
using System.Threading;
using Pritebex.DCWlan;

static class Program
{
    /// <summary>
    /// Set by OnEvent when an awaited event arrives. Being auto-reset, one Set releases exactly one
    /// WaitOne.
    /// </summary>
    static readonly AutoResetEvent done = new AutoResetEvent(false);
    /// <summary>
    /// The event types Await is waiting for. It starts empty, so no event is captured before the
    /// first Await.
    /// </summary>
    static DCEventType[] awaited = new DCEventType[0];
    /// <summary>
    /// The awaited event that OnEvent captured. It stays null when none arrives within the wait.
    /// </summary>
    static DCEventArgs last;

    static void OnEvent(object sender, DCEventArgs e)
    {
        Console.WriteLine("  event {0} {1}", e.type, e.description);
        // Events outside the awaited set are only printed. A second matching event overwrites last
        // before Await reads it.
        if (Array.IndexOf(awaited, e.type) >= 0) { last = e; done.Set(); }
    }

    /// <summary>Runs the call, then waits (5 s at most) for one of the events.</summary>
    static DCEventArgs Await(Action call, params DCEventType[] types)
    {
        // Clearing last and resetting done before the call stops an earlier result or signal from
        // ending this wait at once.
        last = null;
        // This is set before the call, because the event can be raised on another thread as soon
        // as the call starts.
        awaited = types;
        done.Reset();
        call();
        // A timeout is not checked here. last then stays null, which the callers print as "no
        // answer".
        done.WaitOne(5000);
        return last;
    }

    static void Leave(DCHostVInterface host)
    {
        // Disconnects only while a group is active, because otherwise no GROUP_REMOVED event comes
        // and the 5 s timeout would be spent waiting.
        if (host.p2pMode != DCMode.DC_P2P_InActive) Await(host.DisconnectNetwork, DCEventType.DC_Event_P2P_GROUP_REMOVED);
    }

    /// <summary>
    /// Any of these ends a connect or new-group attempt: we became owner, we became client, or it
    /// failed.
    /// </summary>
    static readonly DCEventType[] groupEvents = { DCEventType.DC_Event_P2P_GROUP_STARTED_GO, DCEventType.DC_Event_P2P_GROUP_STARTED_Client, DCEventType.DC_Event_P2P_Connection_FAILURE };

    static int Main(string[] args)
    {
        DCAdaptersManager manager = new DCAdaptersManager();
        foreach (DCAdapter a in manager.wlanAdapters) Console.WriteLine("adapter {0} {1} ({2})", a.name, a.guid, a.type);
        if (manager.wlanAdapters.Count == 0) return 1;
        DCWlanVInterface wlan = manager.wlanAdapters[0].wlanInterface;
        wlan.ProcessEvent += OnEvent;

        DCHostProfile profile = wlan.GetFirstHostProfile();
        if (profile == null)
        {
            profile = new DCHostProfile { profileName = "DirectConnect", ssid = Environment.MachineName, userType = DCProfileUserType.DC_Temp };
            wlan.CreateProfile(profile);
            // Reads the profile again so later lines use it as GetFirstHostProfile returns it,
            // including its p2pSettings.
            profile = wlan.GetFirstHostProfile();
        }
        Console.WriteLine("host profile {0}, P2P name {1}", profile.profileName, profile.p2pSettings.devName);

        DCP2PVInterface p2p = wlan.EnableP2PMode(true, profile.p2pSettings);
        if (p2p == null) { Console.WriteLine("P2P not available"); return 1; }
        DCHostVInterface host = wlan.hostInterface;

        // Discovery is asked for 30 s but stopped after 1 s. peers then holds what was found so
        // far.
        p2p.StartDiscovery(30, DCP2PVInterface.P2PDiscoveryType.Social);
        Thread.Sleep(1000);
        p2p.StopDiscovery();
        foreach (DCP2PDevice d in p2p.peers) Console.WriteLine("peer {0} {1} {2}{3}", d.name, d.p2pDeviceAddress, d.type, d.isNetworkHost ? " (group owner)" : "");
        if (p2p.peers.Count == 0) return 1;

        DCP2PDevice peer = p2p.peers[0];
        // The first argument picks a peer by name. With no match the first peer stays; when
        // several match, the last one wins.
        foreach (DCP2PDevice d in p2p.peers) if (args.Length > 0 && d.name == args[0]) peer = d;
        DCEventArgs r = Await(() => p2p.ConnectPeer(peer), groupEvents);
        Thread.Sleep(300); // the peer's station joins our group just after it starts
        Console.WriteLine("push-button connect to {0}: {1}, mode {2}, group {3}", peer.name, r == null ? "no answer" : r.type.ToString(), host.p2pMode, host.p2pProfile == null ? "" : host.p2pProfile.ssid);
        foreach (DCDevice d in host.neighbors) Console.WriteLine("  in group: {0} {1}", d.friendlyName, d.macAddress);
        Leave(host);

        // A second argument is the PIN for a PIN connect to the same peer.
        if (args.Length > 1)
        {
            r = Await(() => p2p.ConnectPeerUsingPeerPin(peer, args[1]), groupEvents);
            Console.WriteLine("PIN connect to {0}: {1}", peer.name, r == null ? "no answer" : r.type.ToString());
            Leave(host);
        }

        r = Await(() => p2p.StartNewGroup(false), groupEvents);
        Console.WriteLine("new group: {0} {1}", r == null ? "no answer" : r.type.ToString(), host.p2pProfile == null ? "" : host.p2pProfile.ssid);
        Leave(host);
        wlan.EnableP2PMode(false, profile.p2pSettings);
        // The host profile is deleted by name whether it was found or created above.
        wlan.DeleteProfile(profile.profileName);
        return 0;
    }
}
