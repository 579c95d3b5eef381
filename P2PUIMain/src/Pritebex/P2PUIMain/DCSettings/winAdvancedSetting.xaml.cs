/*
 * An advanced settings dialog over the profile held by
 * ConfigurationManager.Instance.NetworkConfigurationManager. The profile loads at construction and
 * again on Loaded. OK validates the HTTP text boxes and saves and closes only if they pass, while
 * Cancel reloads the profile before closing. The window also exposes its HWND as a Windows Forms
 * IWin32Window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using IWin32Window = System.Windows.Forms.IWin32Window;
using Pritebex.P2PUIMain.UILib;
using Pritebex.Trace;

namespace Pritebex.P2PUIMain.DCSettings
{
    /// <summary>
    /// Interaction logic for WinAdvSettings.xaml
    /// </summary>
    public partial class WinAdvSettings : Window, IWin32Window
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public WinAdvSettings()
        {
            this.InitializeComponent();
            this.PageGeneral.PageParent = this;
            ConfigurationManager.Instance.NetworkConfigurationManager.LoadProfile();
        }

        /// <summary>
        /// Save configuration
        /// </summary>
        public void SaveData()
        {
            ConfigurationManager.Instance.NetworkConfigurationManager.SaveProfile();
        }

        private void buttonOk_Click(object sender, RoutedEventArgs e)
        {
            AthTrace.Debug("User clicked OK on advanced settings");

            if (ValidateData())
            {
                AthTrace.Debug("Data validation on advanced settings Ok, now saving into the profile");
                SaveData();
                Close();
            }
        }

        private bool ValidateControl(FrameworkElement ctrl)
        {
            // A control with no binding on TextBox.Text has nothing to check and passes.
            BindingExpression expr = ctrl.GetBindingExpression(TextBox.TextProperty);
            if (expr != null)
            {
                if (expr.HasError)
                {
                    // This is always the HTTP tab, because every control ValidateData checks lives
                    // on PageHttp. Selecting it brings the bad field into view before the message
                    // box appears.
                    HttpTab.IsSelected = true;
                    MessageBox.Show(StrRes.strInvalidUserInput.ToString(), "",
                        MessageBoxButton.OK, MessageBoxImage.Error);
                    // Pushes the current text back through the binding so its validation runs
                    // again and the error stays marked.
                    expr.UpdateSource();
                    AthTrace.Debug("Validation on " + ctrl.Name + " control failed");
                    return false;
                }
            }
            return true;
        }

        private bool ValidateData()
        {
            AthTrace.Debug("Validating Data on Adv settings");
            // Fields are checked only while HTTP is enabled, in this order: port, full path and
            // folder name, then upload folder and maximum size when upload is enabled. The first
            // failure stops the check and leaves the dialog open.
            if (ConfigurationManager.Instance.NetworkConfigurationManager.HttpEnabled)
            {
                if (!ValidateControl(this.PageHttp.txtPort))
                {
                    return false;
                }
                if (!ValidateControl(this.PageHttp.txtFullPath))
                {
                    return false;
                }
                if (!ValidateControl(this.PageHttp.txtFolderName))
                {
                    return false;
                }
                if (ConfigurationManager.Instance.NetworkConfigurationManager.HttpUploadEnabled)
                {
                    if (!ValidateControl(this.PageHttp.txtUploadFolder))
                    {
                        return false;
                    }
                    if (!ValidateControl(this.PageHttp.txtMaxFileSize))
                    {
                        return false;
                    }

                }
            }

            return true;
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            AthTrace.Debug("User closed Advanced Settings, his changes on Adv settings will not take effect");
            // Reloading drops the edits the pages made to the shared profile object, since nothing
            // was saved.
            ConfigurationManager.Instance.NetworkConfigurationManager.LoadProfile();
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ConfigurationManager.Instance.NetworkConfigurationManager.LoadProfile();
            Keyboard.Focus(this.buttonOk);
        }

        IntPtr IWin32Window.Handle
        {
            // Valid only once the window has an HWND source. Before the window is shown,
            // FromVisual returns null and this throws.
            get { return ((HwndSource)PresentationSource.FromVisual(this)).Handle; }
        }
    }
}
