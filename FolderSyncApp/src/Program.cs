/*
 * Starts the app from its command line, where five arguments in order give a connected flag, the
 * device's MAC address, its IP address, its name and a device-type number. Fewer than five
 * arguments end the program at once, and a malformed value makes the matching Parse call throw.
 * Logging is set up before anything is logged. Then the device's saved sync settings are loaded,
 * its engine is built on it, and both are handed to the form.
 */
using System;
using System.Windows.Forms;
using System.Net.NetworkInformation;
using System.Net;
using Pritebex.DCWlan;

namespace Pritebex.FolderSyncApp
{
	static class Program
	{
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
			if (args.Length < 5)
				return;
			bool connected = bool.Parse(args[0]);
			PhysicalAddress ariesMac = PhysicalAddress.Parse(args[1]);
			IPAddress ipaddr = IPAddress.Parse(args[2]);
			string ariesnm = args[3];
			DCDeviceType devType = (DCDeviceType)int.Parse(args[4]);


			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			AthTrace.Init();


			AthTrace.Debug("FolderSync opened:");
			AthTrace.Debug("            " + args[0]);
			AthTrace.Debug("            " + args[1]);
			AthTrace.Debug("            " + args[2]);
			AthTrace.Debug("            " + args[3]);
			AthTrace.Debug("            " + args[4]);

			UIDCDevice device = new UIDCDevice();
			device.APIMac = ariesMac;
			device.APIType = devType;
			device.APIIpAddress = ipaddr;
			device.APIName = ariesnm;
			// Settings are loaded before the engine is created from the device.
			device.LoadDevSyncSettings();

			device._syncEngine = new DCFileSyncEngine(device);

			FrmFileSync frmMain = new FrmFileSync(device, device._syncEngine);
			Application.Run(frmMain);
		}
	}
}
