/*
 * Shows a list of devices bound to the shared tray window and builds a right-click menu for the
 * chosen device. The list's items come from the DevicelistAsDataSource setter. On a right-click,
 * the current selection, or the last one remembered, decides the menu. A DCDevice gets the menu
 * from its DeviceIcon, and any other item gets none.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using Pritebex.P2PUIMain.UILib;
using Pritebex.P2PUIMain.DevProperties;

namespace Pritebex.P2PUIMain
{
    /// <summary>
    /// Interaction logic for CtrlDCDeviceList.xaml
    /// </summary>
    public partial class CtrlDCDeviceList : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Last non-null selection seen on a right-click, so a right-click with nothing selected
        /// still uses the earlier item.
        /// </summary>
        private object _selItem;

        public CtrlDCDeviceList()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // The binding context is the shared tray window instance, assigned on every load
            // rather than in the constructor.
            this.DataContext = DCTrayWindow.Instance;
        }

       

        private void UserControl_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            CtrlDevBox.BackToStander();
        }

        public object DevicelistAsDataSource
        {
            // Write-only: a value that is not IEnumerable becomes null through the cast, leaving
            // the list with no source.
            set { DevList.ItemsSource = value as System.Collections.IEnumerable; }
        }

        private void DeviceMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            object selectedItem = DevList.SelectedItem;
            //if not null not flip to the last one. Only flip once in rightbutton down event.
            if (selectedItem != null)
            {
                _selItem = selectedItem;
            }

            // if still null, null in the object
            if (_selItem == null)
            {
                return;
            }

            if (_selItem is Pritebex.DCWlan.DCDevice)
            {
                //won't cache the DeviceIcon, no performance issues.
                DeviceIcon di = DeviceFactory.Instance.GetDevice(_selItem as Pritebex.DCWlan.DCDevice);
                // If the factory returns no icon, the ContextMenu set earlier is left in place.
                if (di != null)
                {
                    DevList.ContextMenu = di.GetContextMenu();
                }
            }
            else
            {
                // Items that are not a DCDevice get no menu.
                DevList.ContextMenu = null;
            }
        }


        private void DevList_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            DevList.ContextMenu = null;
        }

        private void DevList_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
        }


        private void AddNewDev_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Opens the wizard with no preset device and an unknown connection type.
            DCTrayWindow.Instance.ShowNewDevConnectionWizard(null, SimpleConnectWizard.ConnectionTypes.Unknown);
        }

    }
}
