/*
 * Base of the per-category device icons: it holds the device, builds the device's context menu
 * from the items a category adds, and offers the shared actions (properties window, removal of an
 * offline device). DeviceFactory picks the category class for a device.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using Pritebex.DCWlan;
using Pritebex.P2PUIMain.ObjLib;

namespace Pritebex.P2PUIMain.DevProperties
{
    /// <summary>
    /// Each category subclass adds its entries to _menuItemProp and then calls InitContextMenu.
    /// GetContextMenu returns null until that has been done.
    /// </summary>
    public class DeviceIcon
    {
        /// <summary>The properties tab of a category: its name, caption and the device's services.</summary>
        public class PropertiesPage
        {
            public string MyName;
            public string Text;
            public ReadOnlyObservableCollection<DCDeviceProperties> Properties;

            public void FillDevicePropertyList(ReadOnlyObservableCollection<DCDeviceProperties> properties)
            {
                Properties = properties;
            }
        }

        /// <summary>
        /// Items are added to the context menu in the order they appear in this list.
        /// </summary>
        protected List<MenuItemProperty> _menuItemProp = new List<MenuItemProperty>();
        protected PropertiesPage _propertiesPage = new PropertiesPage();
        ContextMenu _contextMenu;

        public DeviceIcon(DCDevice device, string category)
        {
            Device = device;
            CategoryName = category;
        }

        public DCDevice Device { get; private set; }
        public string CategoryName { get; private set; }
        /// <summary>
        /// Returns the device's own collection, so changes to it show here. A null Device makes
        /// this getter throw a NullReferenceException.
        /// </summary>
        public ReadOnlyObservableCollection<DCDeviceProperties> Properties { get { return Device.properties; } }

        /// <summary>A device is online while it has an address.</summary>
        public bool Online(DCDevice dev)
        {
            return dev != null && dev.ipAddress != null && !dev.ipAddress.Equals(IPAddress.Any);
        }

        protected void InitContextMenu()
        {
            // Each call builds a new menu from the list as it is now, so entries added later
            // appear only after another call.
            _contextMenu = new ContextMenu();
            foreach (MenuItemProperty prop in _menuItemProp)
            {
                MenuItem item = new MenuItem { Header = prop.MenuCaption, IsEnabled = prop.Enabled };
                // The default action is marked by bold text only; no code here runs it on
                // double-click.
                if (prop.DefaultAction)
                    item.FontWeight = FontWeights.Bold;
                item.Click += prop.ClickHandler;
                _contextMenu.Items.Add(item);
            }
        }

        public ContextMenu GetContextMenu()
        {
            return _contextMenu;
        }

        public void OnRemoveOfflineDevMenu(object sender, RoutedEventArgs e)
        {
            DCMainObj.Instance.RemoveReconnectable(Device);
        }

        public void ShowProperties(DeviceIcon icon)
        {
            // Opens a new window for the icon passed in, which need not be this one.
            new WinProperties(icon).Show();
        }
    }

    /// <summary>
    /// Chooses the DeviceIcon subclass for a device: first by the categories of its services, then
    /// by its device type.
    /// </summary>
    public class DeviceFactory
    {
        static readonly DeviceFactory _instance = new DeviceFactory();
        public static DeviceFactory Instance { get { return _instance; } }

        public DeviceIcon GetDevice(DCDevice device)
        {
            // A null device gets no icon.
            if (device == null)
                return null;
            // Fax and home devices have no device type of their own: a discovered service names
            // their category.
            foreach (DCDeviceProperties prop in device.properties)
            {
                // A null category is treated as empty so IndexOf can run; the matching is
                // substring-based and ignores case.
                string category = prop.category ?? "";
                // The first property that matches wins, and within one property FAX is checked
                // before the two home categories. For example, a printer with a "Fax" service gets
                // FAXDeviceIcon, not MFPDeviceIcon.
                if (category.IndexOf("FAX", StringComparison.OrdinalIgnoreCase) >= 0)
                    return new FAXDeviceIcon(device);
                if (category.IndexOf("HomeAutomation", StringComparison.OrdinalIgnoreCase) >= 0)
                    return new HomeAutomationDeviceIcon(device);
                if (category.IndexOf("HomeSecurity", StringComparison.OrdinalIgnoreCase) >= 0)
                    return new HomeSecurityDeviceIcon(device);
            }
            // Used only when no service category matched; any type not listed here falls to
            // OtherDeviceIcon.
            switch (device.type)
            {
                case DCDeviceType.DC_Display:
                case DCDeviceType.DC_DirectDisplay:
                    return new DisplaysDeviceIcon(device);
                case DCDeviceType.DC_MFD:
                case DCDeviceType.DC_Printer:
                    return new MFPDeviceIcon(device);
                case DCDeviceType.DC_GameConsole:
                    return new GamingDeviceIcon(device);
                case DCDeviceType.DC_NetworkInfrastructure:
                    return new NwInfrastructureDeviceIcon(device);
                case DCDeviceType.DC_Storage:
                    return new StorageDeviceIcon(device);
                default:
                    return new OtherDeviceIcon(device);
            }
        }
    }
}
