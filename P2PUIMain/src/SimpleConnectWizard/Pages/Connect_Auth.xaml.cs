using System;
using System.Windows.Controls;
using System.Diagnostics;
using System.Windows.Shell;
using System.Windows;
using System.Windows.Input;
using Pritebex.P2PUIMain.ObjLib;
using Pritebex.Trace;
using Pritebex.P2PUIMain.UILib;
using Pritebex.DCWlan;

namespace SimpleConnectWizard.Pages
{
    /// <summary>
    /// Interaction logic for Connect_Auth.xaml
    /// </summary>
    public partial class Connect_Auth : WizardPageBase
    {
        public Connect_Auth()
        {
            PageTitle       = Pritebex.P2PUIMain.UILib.StrRes.strWizardTitleNormalConnect;
            PageGlyph       = "Images\\Shield.png";
            PageInstruction = Pritebex.P2PUIMain.UILib.StrRes.strWizardInstrnConnMethod;
            
            // This page picks the next page itself through the link handlers, so the default Next
            // step and the Next button are turned off.
            BlockDefaultNextPage = true;

            ShowNextButton       = false;
            this.DataContext     = this;
            InitializeComponent();
        }

        public Connect_Auth(WzMainWindow mw) : this()
        {
            ParentMainWindow = mw;
        }

        //=============================================
        // Trace related code
        //=============================================
        void Connect_Auth_Loaded(object sender, RoutedEventArgs e)
        {
            AthTrace.Debug("Wizard trace - Auth page loaded");
            Keyboard.Focus(LinkQuick.button);
        }

        //=============================================
        // Page event handlers
        //=============================================
        void HandleNextPage(Object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Runs each time the page is shown. It clears the earlier choice and decides which auth
        /// options the selected device allows.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            OnPropertyChanged("SelectedDevice");
            LinkQuick.IsCheck  = false;
            LinkMyPin.IsCheck  = false;
            LinkTheir.IsCheck  = false;

            WzMainWindow parent = GetParentMainWindow();
            // Their PIN is made visible again on every reset, because an earlier host device may
            // have collapsed it.
            LinkTheir.Visibility = Visibility.Visible;
            if (parent != null)
            {
                parent.BackButtonEnabledByUi = true;

                if (parent.SelectedDevice != null && parent.SelectedDevice.isNetworkHost)
                {
                    // Client device already connected or invited device already connected to SoftAP
                    // For Quick Connect, we DO NOT need sync credential. 
                    // For User PIN only, we hide Their PIN option for below reasons:
                    // 1: For user doesn't know whether need to sync credential or no, so make things simple, don't show Their PIN option.
                    // 2: It's a bit hard to know when enterring PIN session (We have GetDeviceChild IHV API we can use, but not clear for its capability).
                    LinkTheir.Visibility = Visibility.Collapsed;
                }else
                {
                    // For a device added by hand, the My PIN option is hidden. It is shown again
                    // when the device came from the list.
                    LinkMyPin.Visibility = (parent.ManualConnect) ? Visibility.Collapsed : Visibility.Visible;
                }
            }
            
            // Like the block above, traced only with a parent window.
            if (parent != null)
                AthTrace.Debug("Wizard trace - Auth page, Reset function, BackButton = " + parent.BackButtonEnabledByUi + "NextBtn = " + parent.NextBtn);
        }

        void LinkQuick_Click(object sender, RoutedEventArgs e)
        {
            AthTrace.Debug("Wizard trace - Quick Connect selected as auth method");
            WzMainWindow parent = this.GetParentMainWindow();
            if (parent != null)
            {
                parent.ConnectMethod = ConnectionTypes.QuickConnect;
                // Quick connect and My PIN go straight to the result page. Only Their PIN needs
                // the PIN entry page first.
                parent.GoToPage("Connect_Result_Page");
            }
        }

        void LinkMyPin_Click(object sender, RoutedEventArgs e)
        {
            AthTrace.Debug("Wizard trace - MY PIN method selected as auth method");
            WzMainWindow parent = this.GetParentMainWindow();
            if (parent != null)
            {
                parent.ConnectMethod = ConnectionTypes.UseMyPin;
                parent.GoToPage("Connect_Result_Page");
            }
        }


        void LinkTheir_Click(object sender, RoutedEventArgs e)
        {
            AthTrace.Debug("Wizard trace - Their PIN selected as auth method");
            WzMainWindow parent = this.GetParentMainWindow();
            if (parent != null)
            {
                parent.ConnectMethod = ConnectionTypes.UseTheirPin;
                parent.GoToPage("Connect_Pin_Page");
            }
        }
    }
}
