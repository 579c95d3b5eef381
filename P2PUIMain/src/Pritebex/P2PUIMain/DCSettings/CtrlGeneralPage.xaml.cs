/*
 * Binds the general settings page to the shared network configuration and keeps the channel combo
 * boxes, group-owner intent slider and IP fields in step with it. StringIntPair items pair a shown
 * name with a channel number. On load, the items matching the stored channels are selected, and
 * each selection change writes the chosen number back.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Pritebex.P2PUIMain;
using Pritebex.P2PUIMain.UILib;

namespace Pritebex.P2PUIMain.DCSettings
{
    /// <summary>
    /// Dependency properties let XAML declare and bind these pairs; Name defaults to empty and
    /// Value to 0.
    /// </summary>
    public class StringIntPair : DependencyObject
    {
        public static readonly DependencyProperty NameProperty =
            DependencyProperty.Register("Name", typeof(string), typeof(StringIntPair),
            new UIPropertyMetadata(string.Empty));

        public static readonly DependencyProperty ValueProperty =
               DependencyProperty.Register("Value", typeof(int), typeof(StringIntPair),
               new UIPropertyMetadata(0));


        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        public int Value
        {
            get { return (int)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }
    }


    /// <summary>
    /// Interaction logic for CtrlGeneralPage.xaml
    /// </summary>
    public partial class CtrlGeneralPage : AdvSettingControlBase
    {
        public CtrlGeneralPage()
            :base()
        {
            InitializeComponent();
            this.DataContext = ConfigurationManager.Instance.NetworkConfigurationManager;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Neither loop breaks, so when several items share the stored value the last one is
            // selected, and if none matches the selection is left as it is. Setting SelectedItem
            // fires SelectionChanged, which writes the same value back to the configuration.
            NetworkConfigurationManager cfgMgr = ConfigurationManager.Instance.NetworkConfigurationManager;
            // iterate throu all items in listen combo box.
            foreach (Object item in ListenSelector.Items)
            {
                StringIntPair li = item as StringIntPair;
                if (li != null && cfgMgr.ListenChannel == li.Value)
                {
                    ListenSelector.SelectedItem = li;
                } 
            }

            foreach (Object item in OperationSelector.Items)
            {
                StringIntPair li = item as StringIntPair;
                if (li != null && cfgMgr.OperationChannel == li.Value)
                {
                    OperationSelector.SelectedItem = li;
                } 
            }


            if (cfgMgr.CheckAutoIPAddress)
            {
                IPA.EnableIPControl(CtrlIPAddressBox.Fields.AddressClass);
            }
            else
            {
                IPA.EnableIPControl(CtrlIPAddressBox.Fields.IP1);
            }


           
        }

        private void IntentSelector_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        
        }

        private void IntentSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The IsLoaded guard keeps value changes raised while the page is being built from
            // overwriting the stored level; the cast truncates, so 7.8 becomes 7.
            if (this.IsLoaded)
            {
                ConfigurationManager.Instance.NetworkConfigurationManager.GOIntentionLevel = (int)IntentSlider.Value;
            }
        }

        private void ListenSelector_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            StringIntPair li = ListenSelector.SelectedItem as StringIntPair;
            // A cleared selection, or an item that is not a StringIntPair, writes channel 0.
            int val = li == null ? 0 : li.Value;

            ConfigurationManager.Instance.NetworkConfigurationManager.ListenChannel = val;
        }

        private void OperationSelector_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            StringIntPair oi = OperationSelector.SelectedItem as StringIntPair;
            int val = oi == null ? 0 : oi.Value;

            ConfigurationManager.Instance.NetworkConfigurationManager.OperationChannel = val;
        }

        /// <summary>
        /// Driven by the checkbox's IsEnabled change, not its checked state: enabled selects the
        /// IP1 field, disabled the address class field.
        /// </summary>
        private void checkAutoIP_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            bool newValue = (bool)e.NewValue;
            if (newValue)
            {
                IPA.EnableIPControl(CtrlIPAddressBox.Fields.IP1);
            }
            else
            {
                IPA.EnableIPControl(CtrlIPAddressBox.Fields.AddressClass);
            }
        }

    }
}
