/*
 * Builds the context menu and properties tab for a "FAX" category device. The menu depends on the
 * online state: an online device gets an entry that runs WFS.exe, and an offline device gets a
 * removal entry. Both get Properties. The page tab is then named and filled from the device's
 * properties.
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
    public class FAXDeviceIcon : DeviceIcon
    {
        const string _category = "FAX";

        public string Category
        {
            get { return _category; }
        }

        public FAXDeviceIcon(DCDevice device)
            : base(device, _category)
        {
            this.InitDeviceContextMenu();
            this.InitDevicepropertyPage();
        }

        void InitDeviceContextMenu()
        {
            // Example: online gives [fax-and-scan (default), Properties]; offline gives [remove,
            // Properties (default)].
            if (this.Online(this.Device) == true)
            {            
                this._menuItemProp.Add(new MenuItemProperty(StrRes.strOpenFaxAndScan, OnFaxAndScan, true));
            }

            if (this.Online(this.Device) == false)
            {
                this._menuItemProp.Add(new MenuItemProperty(StrRes.strRemoveOfflineDevice, OnRemoveOfflineDevMenu));
            }

            // The default flag is the negation of the online state, so Properties is the default
            // entry only when the fax-and-scan entry was not added.
            this._menuItemProp.Add(new MenuItemProperty(StrRes.strProperties, OnShowProperties, (!this.Online(this.Device))));

            // Runs after all three checks so the base sees the complete list.
            this.InitContextMenu();
        }

        void InitDevicepropertyPage()
        {
            this._propertiesPage.MyName = "tabPageFAX";
            this._propertiesPage.Text = _category;
            this._propertiesPage.FillDevicePropertyList(this.Properties);
        }

        public void OnFaxAndScan(object sender, EventArgs e)
        {
            // Starts WFS.exe through the shell helper with an empty argument string.
            CommonUtility.RunShellExecuteCommand("WFS.exe", "");
        }

        public void OnShowProperties(object sender, EventArgs e)
        {
            ShowProperties(this);
        }
    }
}
