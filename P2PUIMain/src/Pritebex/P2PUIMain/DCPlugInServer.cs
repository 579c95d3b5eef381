/*
 * Serves the DirectClient plug-in API: it loads each plug-in assembly from the PlugIns folder
 * beside the program, starts every IDirectClient class in it, and hands each registration a
 * DCPlugin over this program's connection manager. The tray keeps the plug-in's sink, UI and
 * version.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows;
using Pritebex.DirectClient;
using Pritebex.P2PUIMain.ObjLib;
using Pritebex.Trace;

namespace Pritebex.P2PUIMain
{
    public class DCPlugInServer : IDirectConnectPlugInMgr
    {
        readonly List<IDirectClient> _clients = new List<IDirectClient>();
        readonly List<DCPlugin> _plugins = new List<DCPlugin>();

        public DCPlugInServer()
        {
            string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PlugIns");
            if (!Directory.Exists(dir))
                return;
            foreach (string file in Directory.GetFiles(dir, "*.dll"))
            {
                try
                {
                    Assembly asm = Assembly.LoadFrom(file);
                    foreach (Type t in asm.GetTypes())
                    {
                        if (!t.IsClass || t.IsAbstract || !typeof(IDirectClient).IsAssignableFrom(t))
                            continue;
                        IDirectClient client = (IDirectClient)Activator.CreateInstance(t);
                        DCTrayWindow.Instance.PluginVersion = asm.GetName().Version.ToString();
                        if (client.Initialize(this))
                            _clients.Add(client);
                        AthTrace.Information("Plug-in loaded: " + t.FullName);
                    }
                }
                catch (Exception e)
                {
                    AthTrace.Error("Failed to load plug-in " + file, e);
                }
            }
        }

        public IDirectConnect Register(IDCDeviceNotificationSink dcClient, ServiceType service)
        {
            DCPlugin plugin = new DCPlugin((DCApp)Application.Current, service, dcClient);
            _plugins.Add(plugin);
            // The tray tells the plug-in of a disconnect through the DCPlugin, which passes it on.
            DCTrayWindow.Instance.PluginSink = plugin;
            return plugin;
        }

        public bool Unregister(IDCDeviceNotificationSink dcClient, ServiceType service)
        {
            DCPlugin plugin = _plugins.Find(p => p.DeviceNotificationSink == dcClient && p.Service == service);
            if (plugin == null)
                return false;
            _plugins.Remove(plugin);
            if (DCTrayWindow.Instance.PluginSink == plugin)
                DCTrayWindow.Instance.PluginSink = null;
            return true;
        }

        public bool RegisterUI(IDirectClientUI win, string cmd)
        {
            DCTrayWindow.Instance.PluginUI = win;
            return true;
        }
    }
}
