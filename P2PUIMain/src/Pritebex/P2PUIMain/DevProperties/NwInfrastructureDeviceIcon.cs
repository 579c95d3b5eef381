/*
 * Builds the context menu and properties tab for a device in the "NetworkInfrastructure" category.
 * The base constructor takes the device and this category. Menu entries and the properties page
 * are then built from inherited state; the tab name uses the shorter "NwInfrastructure" spelling.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using Pritebex.DCWlan;
using Pritebex.P2PUIMain.UILib;
using Pritebex.P2PUIMain.Utils;

namespace Pritebex.P2PUIMain.DevProperties
{
    public class NwInfrastructureDeviceIcon : DeviceIcon
    {
        const string _category = "NetworkInfrastructure";

        public string Category
        {
            get { return _category; }
        }

        public NwInfrastructureDeviceIcon(DCDevice device)
            : base(device, _category)
        {
            // Both steps depend on Device, Properties, _menuItemProp and _propertiesPage set up by
            // DeviceIcon.
            this.InitDeviceContextMenu();
            this.InitDevicepropertyPage();
        }

        void InitDeviceContextMenu()
        {
            // An offline device gets a removal entry before Properties. An online device gets
            // Properties only.
            if (this.Online(this.Device) == false)
            {
                this._menuItemProp.Add(new MenuItemProperty(StrRes.strRemoveOfflineDevice, OnRemoveOfflineDevMenu));
            }

            // Properties is added in both cases and marked as the DefaultAction entry.
            this._menuItemProp.Add(new MenuItemProperty(StrRes.strProperties, OnDefaultActionMenu, true));

            // Called after every entry this class adds has been appended.
            this.InitContextMenu();
        }

        void InitDevicepropertyPage()
        {
            this._propertiesPage.MyName = "tabPageNwInfrastructure";
            this._propertiesPage.Text = _category;
            this._propertiesPage.FillDevicePropertyList(this.Properties);
        }

        /// <summary>
        /// Send to action Menu event handler
        /// </summary>
        public void OnDefaultActionMenu(object sender, EventArgs e)
        {
            ShowProperties(this);
        }
    }
}
