/*
 * A PIN entry page that drives the parent window's Next step through its NextPageCalled event.
 * When Reset runs on the visible page, it clears the input and subscribes HandleNextPage. It also
 * shows the instruction text that matches ConnectMethod. For UseTheirPin, it asks DCMainObj to
 * send a display-PIN provisioning request for the selected device. When Reset runs on a hidden
 * page, it removes that subscription instead. HandleNextPage checks the entered PIN. It only
 * stores the PIN in the parent's Pin and calls NextPage when the check passes. Any edit to the box
 * turns the parent's NextBtn on.
 */
using System.Diagnostics;
using System.Windows;
using Pritebex.Trace;
using Pritebex.P2PUIMain.Utils;
using Pritebex.P2PUIMain.UILib;
using Pritebex.P2PUIMain.ObjLib;
using System.Windows.Controls;

namespace SimpleConnectWizard.Pages
{
    /// <summary>
    /// Interaction logic for Connect_Pin.xaml
    /// </summary>
    public partial class Connect_Pin
    {
        public Connect_Pin()
        {
            PageTitle = StrRes.strWizardTitleManualConnect;
            PageGlyph = @"Images\Shield.png";
            PageInstruction = StrRes.strWizardInstrnEnterPin;
            BlockDefaultNextPage = true;
            InitializeComponent();
        }

        public Connect_Pin(WzMainWindow mw) : this()
        {
            ParentMainWindow = mw;
        }

        #region Event Handlers

        private void Connect_Pin_Loaded(object sender, RoutedEventArgs e)
        {
            AthTrace.Debug("Wizard trace - PIN page Loaded");
            PinEntryTextBox.Focus();
        }


        private void HandleNextPage(object sender, RoutedEventArgs e)
        {
            var parentMainWindow = this.GetParentMainWindow();
            if (parentMainWindow == null)
            {
                return;
            }

            // On a failed check, the error panel stays visible and the parent's Pin keeps its old
            // value, so the wizard does not advance.
            if (!ValidatePin())
            {
                ErrorPanel.Visibility = Visibility.Visible;
                PinEntryTextBox.Focus();

                return;
            }

            // The PIN is stored on the parent before NextPage is called, so it is already in place
            // when the next step runs.
            parentMainWindow.Pin = PinEntryTextBox.Text;

            parentMainWindow.NextPage();
        }

        public override void Reset()
        {
            // The subscription follows visibility. Each Reset on the visible page adds
            // HandleNextPage once, and each Reset on a hidden page removes it once.
            if (Visibility != Visibility.Visible)
            {
                var mw = this.GetParentMainWindow();
                if (mw != null)
                {
                    mw.NextPageCalled -= HandleNextPage;
                }
            }
            else
            {
                base.Reset();
                OnPropertyChanged("SelectedDevice");
                // When the box held text, assigning an empty string raises TextChanged, which sets
                // the parent's NextBtn to true.
                PinEntryTextBox.Text = string.Empty;
                PinEntryTextBox.IsEnabled = true;
                ErrorPanel.Visibility = Visibility.Collapsed;
                var parentMainWindow = this.GetParentMainWindow();
                if (parentMainWindow != null)
                {
                    parentMainWindow.BackButtonEnabledByUi = true;
                    parentMainWindow.NextPageCalled += HandleNextPage;
                    // At most one of the two instruction blocks is shown. For any other method,
                    // such as LegacyDevice, both are collapsed.
                    MyPinTextBlock.Visibility = ConnectionTypes.UseMyPin == parentMainWindow.ConnectMethod
                        ? Visibility.Visible : Visibility.Collapsed;
                    TheirPinTextBlock.Visibility = ConnectionTypes.UseTheirPin == parentMainWindow.ConnectMethod
                        ? Visibility.Visible : Visibility.Collapsed;
                    AthTrace.Debug("Wizard trace - PIN page, Reset function, BackButton = "
                        + parentMainWindow.BackButtonEnabledByUi + "NextBtn = " + parentMainWindow.NextBtn);

                    if (ConnectionTypes.UseTheirPin == parentMainWindow.ConnectMethod)
                    {
                        // The provisioning request is sent only for UseTheirPin with a non-null
                        // selected device. Otherwise nothing is sent.
                        if (parentMainWindow.SelectedDevice != null)
                        {
                            DCMainObj.Instance.SendDisplayPinProvRequest(parentMainWindow.SelectedDevice);
                        }
                    }
                }
            }
        }

        #endregion

        private void PinEntryTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            var parentMainWindow = this.GetParentMainWindow();
            if (parentMainWindow != null)
            {
                // NextBtn is enabled on every change, even when the box becomes empty. The length
                // check happens only in HandleNextPage.
                parentMainWindow.NextBtn = true;
            }
        }

        private bool ValidatePin()
        {
            var pin = PinEntryTextBox.Text;
            // A length-4 entry such as "1234" passes without calling CommonUtility. A length-8
            // entry passes only if CommonUtility.ValidatePin returns true. Any other length, such
            // as 5 characters, fails.
            return ((pin.Length == 4) || ((pin.Length == 8) && (CommonUtility.ValidatePin(pin))));
        }
    }
}
