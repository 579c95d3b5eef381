/*
 * Hosts the device list control in a window and keeps its context menu in step with the selected
 * neighbouring device. When the selection changes, the menu is built through the device factory
 * and cached. It is handed to the list only when the mouse reports it is over an item, so the list
 * keeps its previous menu elsewhere. Loading binds the neighbour collection, and each activation
 * refreshes device properties.
 */
using System.Windows;
using System.Windows.Controls;
using System;

using Pritebex.DCWlan;

using Pritebex.P2PUIMain.ObjLib;
using Pritebex.P2PUIMain.UILib;
using Pritebex.P2PUIMain.DevProperties;

using Pritebex.P2PUIMain.Utils;

namespace Pritebex.P2PUIMain
{
    public partial class DCDevicesExplorer : Window
    {
        /// <summary>
        /// Stays null until a DCDevice is selected, so hovering an item before any selection clears
        /// the list's menu.
        /// </summary>
        private ContextMenu _curItemContextMenu = null;
        public DCDevicesExplorer()
        {
            InitializeComponent();

            ThisListView.SelectionChangedEvent += new SelectionChangedEventHandler(DeviceSelectionChanged);
            ThisListView.MouseTagartChangedEvent += new MouseTagartChanged(MouseTargeChanged);
        }
        private void DeviceSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            object o = this.ThisListView.SelectedDevice;

            if (o == null) return;

            // A selection of any other type returns early and leaves the previous device's menu
            // cached.
            if (!Pritebex.P2PUIMain.Utils.Tools.IsTypeCostable(o.GetType(), typeof(DCDevice))) return;

            DeviceIcon devicon = DeviceFactory.Instance.GetDevice((DCDevice)o);

            this._curItemContextMenu = devicon.GetContextMenu();
        }
        private void MouseTargeChanged(MousePosion pos)
        {
            if (pos == MousePosion.OnItem)
            {
                ThisListView.AthListViewContextMenu = this._curItemContextMenu;
            }
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ThisListView.DevicelistAsDataSource = DCMainObj.Instance.neighbors;
        }
        private void Window_Activated(object sender, EventArgs e)
        {
            Pritebex.P2PUIMain.ObjLib.DCMainObj.Instance.RefreshDeviceProperties();
        }
    }
}
