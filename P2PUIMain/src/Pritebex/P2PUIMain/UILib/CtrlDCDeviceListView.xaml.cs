/*
 * A WPF user control that shows a device collection through the "srcCollectionView"
 * CollectionViewSource resource, lets the user switch between icon, tile and details layouts, and
 * re-raises selection, double-click and pointer-target events to its host. The host supplies the
 * data through DevicelistAsDataSource, along with column header text, filter handlers and a
 * grouping property name. When the control loads it applies DefaultView; after that, menu clicks
 * and slider moves call SetCurrentView. SetCurrentView rebuilds the grouping, syncs the check
 * marks, the slider value and the menu icon, and then swaps the ListView's view resource. The
 * grouping name is read on every view change, so a new value only takes effect on the next switch.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Pritebex.DCWlan;
using Pritebex.Trace;

namespace Pritebex.P2PUIMain.UILib
{
    /// <summary>
    /// Interaction logic for CtrlDCDeviceListView.xaml
    /// </summary>
    public partial class CtrlDCDeviceListView : UserControl
    {
        #region View type string const
        /// <summary>
        /// These strings are compared against menu item Tag values in SetCurrentView, and the
        /// matched tag is also used as the resource key for the ListView's view.
        /// </summary>
        const String viewStrExtraLarge = "ExtraLargeIconsView";
        const String viewStrLarge = "LargeIconsView";
        const String viewStrMedium = "MediumIconsView";
        const String viewStrSmall = "SmallIconsView";
        const String viewStrDetails = "DetailsView";
        const String viewStrTiles = "TilesView";
        #endregion

        /// <summary>
        /// Cached in the constructor so the header setters can rename its columns without looking
        /// up the resource again.
        /// </summary>
        private GridView detailView;

        #region Event Handling
        public event SelectionChangedEventHandler SelectionChangedEvent;
        public event MouseTagartChanged MouseTagartChangedEvent;
        public event DeviceDoubleClick DeviceDoubleClickEvent;
        #endregion 

        #region Parameters
        /// <summary>
        /// Read only in UserControl_Loaded, so setting DefaultView after the control has loaded
        /// changes nothing until Loaded fires again.
        /// </summary>
        private string _defaultView = viewStrDetails;
        /// <summary>
        /// The property path given to the PropertyGroupDescription on every view change.
        /// </summary>
        private string _propertyNameForGroupping = "type";
        #endregion

        #region Constructor
        public CtrlDCDeviceListView()
        {
            InitializeComponent();
            DeviceList.Tag = this;

            // FindResource throws if the key is missing, and the cast throws if the resource is
            // not a GridView, so the XAML must define both resources.
            detailView = (GridView)this.FindResource(viewStrDetails);
            // This menu is restored onto DeviceList on every mouse down, and SetCurrentView walks
            // its items to update check marks.
            AthContextMenuForView = (ContextMenu)this.FindResource("DevViewContextMenu");
        }
        public ContextMenu AthContextMenuForView;
        #endregion

        #region Properties
        public object SelectedDevice
        {
            get 
            { 
                // Returns null when nothing is selected.
                return DeviceList.SelectedItem; 
            }
        }
        public void ResetDeviceSelection()
        {
            DeviceList.SelectedIndex = -1;
        }
        public object DevicelistAsDataSource
        {
            set
            {
                // Assigning Source makes the view regenerate; any filter handlers already attached
                // run against the new items.
                CollectionViewSource viewSource = (CollectionViewSource)FindResource("srcCollectionView");
                viewSource.Source = value;
            }
        }
        public string DevNameHeader
        {
            set 
            {
                // The header setters assume the details GridView has at least three columns, in
                // the order name, MAC, type; with fewer columns, indexing throws
                // ArgumentOutOfRangeException.
                detailView.Columns[0].Header = value;
            }
        }
        public string DevMacHeader
        {
            set
            {
                detailView.Columns[1].Header = value;
            }
        }
        public string DevTypeHeader
        {
            set
            {
                detailView.Columns[2].Header = value;
            }
        }
        /// <summary>
        /// The setter only ever uses Collapsed or Visible, so the getter's Collapsed test fully
        /// reflects what was set.
        /// </summary>
        public bool HideMenuBar
        {
            get
            {
                return MainMenuBar.Visibility == Visibility.Collapsed;
            }
            set
            {
                if (value)
                {
                    MainMenuBar.Visibility = Visibility.Collapsed;
                }
                else
                {
                    MainMenuBar.Visibility = Visibility.Visible;
                }
            }
        }
        public string DefaultView
        {
            get
            {
                return _defaultView;
            }
            set
            {
                _defaultView = value;
            }
        }

        public string PropertyNameForGroupping
        {
            set 
            {
                _propertyNameForGroupping = value;
            }
        }
        #endregion 

        #region Other Handling
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Items whose Tag is not a string are ignored.
            String tag = ((MenuItem)sender).Tag as string;
            if (tag == null)
            {
                return;
            }
            SetCurrentView(tag);
        }

        public void AddDeviceFilterEventHandler(FilterEventHandler hdl)
        {
            CollectionViewSource viewSource = (CollectionViewSource)FindResource("srcCollectionView");
            // Each call adds one more handler, so every Add should be paired with a Del call
            // passing the same handler, otherwise the filter keeps running on each refresh.
            viewSource.Filter += new FilterEventHandler(hdl);
        }
        public void DelDeviceFilterEventHandler(FilterEventHandler hdl)
        {
            CollectionViewSource viewSource = (CollectionViewSource)FindResource("srcCollectionView");
            viewSource.Filter -= new FilterEventHandler(hdl);
        }
        private void SetCurrentView(String view)
        {
            CollectionViewSource viewSource = (CollectionViewSource)FindResource("srcCollectionView");
            // Clearing before adding keeps exactly one group description, so repeated view
            // switches do not stack nested groupings.
            viewSource.GroupDescriptions.Clear();
            PropertyGroupDescription pgd = new PropertyGroupDescription(_propertyNameForGroupping);
            viewSource.GroupDescriptions.Add(pgd);

            //1. Adjust level one menu
            foreach (MenuItem submenu in AthContextMenuForView.Items)
            {
                // Every item in the context menu and its submenus must be a MenuItem, because the
                // foreach casts each one. An item is checked only when its Tag equals the
                // requested view.
                submenu.IsChecked = false;
                if ((string)submenu.Tag == view)
                    submenu.IsChecked = true;
                //2. Adjust level two menu
                foreach (MenuItem menuItem in submenu.Items)
                {
                    menuItem.IsChecked = false;
                    if ((string)menuItem.Tag == view)
                        menuItem.IsChecked = true;
                }
            }

            //2. Adjust Sildermenuitem
            {
                // If no slider item's Tag matches, the icon and DeviceList.View stay unchanged.
                // Grouping and menu checks were still reset: for example, SetCurrentView("Foo")
                // clears every check mark but leaves the current layout.
                MenuItem itemSelected = null;
                foreach (MenuItem menuItem in mySliderMenuItem.Items)
                {
                    menuItem.IsChecked = false;
                    menuItem.IsChecked = false;
                    if ((string)menuItem.Tag == view)
                    {
                        // Moves the slider to the position stored on the matching item, so the
                        // slider follows selections made from the menu.
                        mySliderMenuItem.Value = (double)menuItem.GetValue(SliderMenuItem.ValueProperty);
                        itemSelected = menuItem;
                    }
                }
                if(itemSelected != null)
                {
                    // A missing icon resource is only logged, so the view swap below still
                    // happens.
                    try
                    {
                        // A tag outside the six constants leaves the icon unchanged.
                        switch ((string)itemSelected.Tag)
                        {
                            case viewStrExtraLarge:
                                ViewMenu.Icon = FindResource("viewExtra16");
                                break;
                            case viewStrLarge:
                                ViewMenu.Icon = FindResource("viewLarge16");
                                break;
                            case viewStrMedium:
                                ViewMenu.Icon = FindResource("viewMediu16");
                                break;
                            case viewStrSmall:
                                ViewMenu.Icon = FindResource("viewSmall16");
                                break;
                            case viewStrDetails:
                                ViewMenu.Icon = FindResource("viewDetai16");
                                break;
                            case viewStrTiles:
                                ViewMenu.Icon = FindResource("viewTiles16");
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        // The view swap after this block is outside the try, so a missing view
                        // resource throws.
                        AthTrace.Error("Failed to find resource:" + (string)itemSelected.Tag +
                            " exception:" + ex.Message);
                    }

                    //3. change device view     
                    DeviceList.View = (ViewBase)FindResource(view);
                }
            }
        }

        private void mySliderMenuItem_SliderMoved(object sender, RoutedEventArgs e)
        {
            String tag = ((MenuItem)sender).Tag as string;
            SetCurrentView(tag);
        }

        private void MenuItem_Click_AddNewDev(object sender, RoutedEventArgs e)
        {
            AthTrace.Debug("User clicked on 'Connect New Device' of Device list");
            // Delegates to the tray window singleton, passing no device and the Unknown connection
            // type.
            DCTrayWindow.Instance.ShowNewDevConnectionWizard(null, SimpleConnectWizard.ConnectionTypes.Unknown);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Applies "DetailsView" unless the host set DefaultView before loading.
            SetCurrentView(_defaultView);
        }
        #endregion

        #region ContextMenu Handling
        private void DeviceList_MouseDown(object sender, MouseButtonEventArgs e)
        {
            AthTrace.Debug("MouseDown for view reset...");
            // Any mouse down on the list restores the view menu, replacing a menu the host set
            // through AthListViewContextMenu, and then reports the pointer as off any item.
            DeviceList.ContextMenu = AthContextMenuForView;
            if (MouseTagartChangedEvent != null)
                MouseTagartChangedEvent(MousePosion.OffItem);
        }
        /// <summary>
        /// Lets the host swap the list's context menu; the next mouse down on the list puts the
        /// view menu back.
        /// </summary>
        public ContextMenu AthListViewContextMenu
        {
            get
            {
                return DeviceList.ContextMenu;
            }
            set
            {
                DeviceList.ContextMenu = value;
            }
        }
        private void StackPanel_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            AthTrace.Debug("StackPanel_MouseRightButtonDown ...:");
            if (MouseTagartChangedEvent != null)
                MouseTagartChangedEvent(MousePosion.OnItem);
        }
        #region Event Handling
        private void SelectionCangedHandler(object sender, SelectionChangedEventArgs e)
        {
            if (SelectionChangedEvent != null)
            {
                // Forwards the original sender and arguments unchanged.
                SelectionChangedEvent(sender, e);
            }
        }
        private void StackPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            const int DoubleClick = 2;
            // ClickCount is 2 only on the second click of a double click; a third rapid click
            // gives 3 and does not raise the event. The current selection is passed, not the
            // clicked element's data.
            if (e.ClickCount == DoubleClick)
            {
                if (DeviceDoubleClickEvent != null)
                    DeviceDoubleClickEvent(DeviceList.SelectedItem);
            }
        }
        private void MenuItem_Click_Help(object sender, RoutedEventArgs e)
        {
            DCTrayWindow.Instance.ShowHelpFile();
        }
        private void DeviceList_KeyDown(object sender, KeyEventArgs e)
        {
            // Key.Apps is the keyboard context-menu key; it is reported as OnItem, the same as a
            // right-click on an item.
            if (e.Key == Key.Apps)
            {
                AthTrace.Debug("DeviceList_KeyDown MenuKey ...:");
                if (MouseTagartChangedEvent != null)
                    MouseTagartChangedEvent(MousePosion.OnItem);
            }
        }
        #endregion
        #endregion
    }
}
