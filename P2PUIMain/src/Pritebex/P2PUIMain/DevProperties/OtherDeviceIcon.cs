/*
 * Builds the context menu and properties tab for a device in the "Other" category. The base class
 * receives the device and this category. The constructor then fills the menu list and the
 * properties page from inherited state.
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
    public class OtherDeviceIcon : DeviceIcon
    {
        const string _category = "Other";

        public string Category
        {
            get { return _category; }
        }

        public OtherDeviceIcon(DCDevice device)
            : base(device, _category)
        {
            // Both steps run after the base constructor, whose inherited fields they read and
            // fill.
            this.InitDeviceContextMenu();
            this.InitDevicepropertyPage();
        }

        void InitDeviceContextMenu()
        {
            // The removal entry is added only for an offline device. Online devices show just
            // Properties.
            if (this.Online(this.Device) == false)
            {
                this._menuItemProp.Add(new MenuItemProperty(StrRes.strRemoveOfflineDevice, OnRemoveOfflineDevMenu));
            }

            // Properties is always added, and the true argument makes it the DefaultAction entry.
            this._menuItemProp.Add(new MenuItemProperty(StrRes.strProperties, OnDefaultActionMenu, true));

            // Runs once _menuItemProp holds all entries this class adds.
            this.InitContextMenu();
        }

        void InitDevicepropertyPage()
        {
            this._propertiesPage.MyName = "tabPageOther";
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
