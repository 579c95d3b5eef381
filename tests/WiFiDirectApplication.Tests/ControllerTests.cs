/*
 * These tests drive one controller shared by all of them, built in the static constructor after
 * environment variables point the native library at a post log and a peers file seeded with two
 * peers. Each test starts a controller call and then polls the post log, the shared memory or the
 * registry for up to five seconds. The tests share the peers file, the post log and the
 * controller's connection state, so each one disconnects what it connects and restores any peers
 * it adds.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Microsoft.Win32;
using WiFiDirectApplication;
using Xunit;

// The library allows one adapter manager per process, so the jobs run in order on one controller.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// CPritebexWLANController as MainWindow drives it, on the DCWlan device stand-ins, with the UI
/// program's window "VSN LogicUIWnd" present for the user32 stand-in, which logs what is posted.
/// </summary>
public class ControllerTests
{
    const int WM_USER = 0x400;
    const string KeyPath = "SOFTWARE\\Sony Corporation\\PELVOVAN Smart Network\\WiFiDirect";
    /// <summary>
    /// Both temporary files are created once, when the type initializes, and every test reuses
    /// them.
    /// </summary>
    static readonly string PostLog = Path.GetTempFileName();
    static readonly string Peers = Path.GetTempFileName();
    static readonly CPritebexWLANController controller;

    static ControllerTests()
    {
        // These are set before the controller is constructed and started, so they are already in
        // place for everything it does.
        Environment.SetEnvironmentVariable("WIN32NATIVE_WINDOWS", "VSN LogicUIWnd");
        Environment.SetEnvironmentVariable("WIN32NATIVE_POSTLOG", PostLog);
        Environment.SetEnvironmentVariable("DCWPA_PEERS_FILE", Peers);
        File.WriteAllLines(Peers, new[] {
            "name=Living Room TV;addr=02:11:22:33:44:55;intent=15",
            "name=Camera;addr=02:66:77:88:99:aa;intent=0" });
        // Passing false avoids an exception when the key is absent; the delete clears values left
        // by earlier runs so that Reg returns null until a connection writes them.
        Registry.CurrentUser.DeleteSubKeyTree(KeyPath, false);
        controller = new CPritebexWLANController();
        controller.Run();
        controller.StartListen();
    }

    [DllImport("libwin32native.so")]
    static extern IntPtr OpenFileMapping(int access, bool inherit, string name);
    [DllImport("libwin32native.so")]
    static extern IntPtr MapViewOfFile(IntPtr mapping, uint access, uint high, uint low, uint bytes);

    /// <summary>Runs the call and waits (5 s at most) until the message is posted to the UI.</summary>
    static void Posted(Action call, int message)
    {
        // Emptying the log first means a line posted by an earlier call cannot satisfy this wait.
        File.WriteAllText(PostLog, "");
        call();
        // The log names the window and then the number; message 0x84, for example, is logged as
        // 0x400 + 0x84 = 1156.
        string line = "VSN LogicUIWnd " + (WM_USER + message);
        // There are 50 tries 100 ms apart, five seconds in all; the Assert then fails the test if
        // the line never appeared.
        for (int i = 0; i < 50 && !File.ReadAllLines(PostLog).Contains(line); i++)
            Thread.Sleep(100);
        Assert.Contains(line, File.ReadAllLines(PostLog));
    }

    /// <summary>The handler posts before it sets its flags: waits (5 s at most) for the condition.</summary>
    static bool Eventually(Func<bool> condition)
    {
        for (int i = 0; i < 50 && !condition(); i++)
            Thread.Sleep(100);
        // Checking once more after the loop returns the state after the final sleep.
        return condition();
    }

    static string Reg(string name)
    {
        // This yields null when the key is missing or the value is not a string.
        using (RegistryKey key = Registry.CurrentUser.OpenSubKey(KeyPath))
            return key == null ? null : key.GetValue(name) as string;
    }

    /// <summary>The peer names that the controller published to the shared memory.</summary>
    static string SharedNames()
    {
        byte[] view = new byte[1024];
        // The access arguments are passed as they stand, and 1024 bytes are copied out of the
        // mapped view.
        Marshal.Copy(MapViewOfFile(OpenFileMapping(6, false, "SHAREDMEM"), 2, 0, 0, 1024), view, 0, view.Length);
        // In UTF-16, 1024 bytes hold 512 characters, and the text ends at the first NUL.
        return Encoding.Unicode.GetString(view).Split('\0')[0];
    }

    /// <summary>Starts the search and waits (5 s at most) until both peers are published.</summary>
    static string Discover()
    {
        Posted(() => Assert.True(controller.StartDiscovery()), 0x84);
        // Each published name ends in a comma, so two commas mean both seeded peers are present.
        for (int i = 0; i < 50 && SharedNames().Count(c => c == ',') < 2; i++)
            Thread.Sleep(100);
        return SharedNames();
    }

    [Fact]
    public void SearchWritesThePeerNamesToSharedMemory()
    {
        string names = Discover();
        Assert.Contains("Camera,", names);
        Assert.Contains("Living Room TV,", names);
        // Requiring exactly two commas also rules out a peer being listed twice.
        Assert.Equal(2, names.Count(c => c == ','));
    }

    [Fact]
    public void PushButtonConnectAsClientThenAsGroupOwnerWritesTheGroupsSsidAndKey()
    {
        Discover();
        Posted(() => Assert.True(controller.ConnectDeviceDirect("Living Room TV")), 0x100);
        Assert.True(Eventually(() => controller.JudgeIsConnected() && controller.JudgeMyOwnIsOrNotClient()));
        // Joining as a client leaves the SSID value unwritten.
        Assert.Null(Reg("strSSID"));
        // Disconnecting resets the connection so the second half can start its own search.
        Posted(controller.DisconnectAllDevices, 0x121);

        Discover();
        Posted(() => Assert.True(controller.ConnectDeviceDirect("Camera")), 0x115);
        Assert.StartsWith("DIRECT-", Reg("strSSID"));
        Assert.False(string.IsNullOrEmpty(Reg("strKey")));
        Assert.True(Eventually(() => controller.JudgeIsConnected() && !controller.JudgeMyOwnIsOrNotClient()));
        Posted(controller.DisconnectAllDevices, 0x121);
        Assert.False(controller.JudgeIsConnected());
    }

    [Fact]
    public void WpsPushButtonAsGroupOwnerPostsTheSuccessWhenTheStationEnrolls()
    {
        Discover();
        Posted(() => Assert.True(controller.ConnectDeviceDirect("Camera")), 0x115);
        // The peers are saved so that the finally block can restore the two seeded peers for the
        // other tests.
        string[] peers = File.ReadAllLines(Peers);
        File.AppendAllLines(Peers, new[] { "name=Tablet;addr=02:00:00:00:00:07;request=pbc" });
        try
        {
            Posted(controller.StartListen, 0x81);
            controller.SetWPSConnectFlag(true);
            Posted(controller.StartWPSPushButtonMode, 0x100);
            Posted(controller.DisconnectAllDevices, 0x121);
        }
        finally { File.WriteAllLines(Peers, peers); }
    }

    [Fact]
    public void ConnectToANameNoPeerHasStartsNothing()
    {
        Discover();
        Assert.False(controller.ConnectDeviceDirect("Nobody"));
    }

    [Fact]
    public void SharedMemoryOfTheControllersSizeReadsBackTheLastNameAndClears()
    {
        var memory = new CShareMemoryManager("SHAREDMEMTEST", WM_USER);
        memory.WriteToShareMemory("Living Room TV,Camera,");
        memory.WriteToShareMemory("Camera,");
        // The read equals exactly the second string, so the shorter write leaves nothing of the
        // longer first one behind.
        Assert.Equal("Camera,", memory.ReadFromShareMemory());
        memory.ClearShareMemory();
        // After clearing, the read gives an empty string rather than null.
        Assert.Equal("", memory.ReadFromShareMemory());
    }
}
