/*
 * Builds the context menu and properties tab for an "MFP" category device. The device and the
 * category go to the base constructor. The menu entries and the properties page are then set up
 * from that inherited state.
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
    public class MFPDeviceIcon : DeviceIcon
    {
        const string _category = "MFP";

        public string Category
        {
            get { return _category; }
        }

        public MFPDeviceIcon(DCDevice device)
            : base(device, _category)
        {
            // Both steps use state from DeviceIcon, so they run only after the base constructor.
            this.InitDeviceContextMenu();
            this.InitDevicepropertyPage();
        }

        void InitDeviceContextMenu()
        {
            // A removal entry appears only when the device is offline. An online device shows
            // Properties alone.
            if (this.Online(this.Device) == false)
            {
                this._menuItemProp.Add(new MenuItemProperty(StrRes.strRemoveOfflineDevice, OnRemoveOfflineDevMenu));
            }

            // Properties is added unconditionally and flagged as the DefaultAction entry.
            this._menuItemProp.Add(new MenuItemProperty(StrRes.strProperties, OnDefaultActionMenu, true));

            // Invoked last, once _menuItemProp is complete for this class.
            this.InitContextMenu();
        }

        void InitDevicepropertyPage()
        {
            this._propertiesPage.MyName = "tabPageMFP";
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
