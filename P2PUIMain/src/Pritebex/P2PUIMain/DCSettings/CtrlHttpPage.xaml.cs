/*
 * Edits the HTTP sharing settings of the shared network configuration. The upload folder box,
 * upload button and maximum file size box are enabled only while both the HTTP and upload boxes
 * are checked, recomputed at construction and on each HTTP checkbox click. The port box accepts
 * typed digits and editing keys only, with paste blocked. The two folder buttons store a chosen
 * existing folder in the configuration.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Forms;

namespace Pritebex.P2PUIMain.DCSettings
{
    /// <summary>
    /// Interaction logic for CtrlHttpPage.xaml
    /// </summary>
    public partial class CtrlHttpPage : AdvSettingControlBase
    {
        public CtrlHttpPage()
            :base()
        {
            InitializeComponent();
            this.DataContext = ConfigurationManager.Instance.NetworkConfigurationManager;

            EnableUploadControls();

            // hook up to the paste event, we don't want users to sneak invalid ports.
            System.Windows.DataObject.AddPastingHandler(txtPort, OnPasting);
        }

        /// <summary>
        /// Every paste into the port box is cancelled whatever its content, so text there comes
        /// only through the key filter.
        /// </summary>
        void OnPasting(object sender, DataObjectPastingEventArgs e)
        {
            // we don't want users to sneak invalid ports.
            e.CancelCommand();
        }
        private void checkEnableHttp_Click(object sender, RoutedEventArgs e)
        {
            EnableUploadControls();
        }

        private void EnableUploadControls()
        {
            // IsChecked is a nullable bool, so an indeterminate checkbox counts as unchecked.
            if (checkEnableHttp.IsChecked == true && checkEnableUpload.IsChecked == true)
            {
                txtUploadFolder.IsEnabled = true;
                btnUploadFolder.IsEnabled = true;
                txtMaxFileSize.IsEnabled = true;
            }
            else
            {
                txtUploadFolder.IsEnabled = false;
                btnUploadFolder.IsEnabled = false;
                txtMaxFileSize.IsEnabled = false;
            }
        }

        private void btnSearchPath_Click(object sender, RoutedEventArgs e)
        {
            FolderBrowserDialog fsb = new FolderBrowserDialog();
            fsb.ShowNewFolderButton = true;

            fsb.Description = TryFindResource("ShareFolderDialogTitleString") as string;

            // PageParent is passed as the owner, keeping the dialog above the settings window;
            // cancelling, or picking a folder that no longer exists, leaves the setting unchanged.
            DialogResult dr = fsb.ShowDialog(PageParent);

            if (DialogResult.OK == dr)
            {
                if (System.IO.Directory.Exists(fsb.SelectedPath))
                {
                    ConfigurationManager.Instance.NetworkConfigurationManager.HttpDownloadFullPath = fsb.SelectedPath;
                    System.Windows.Data.BindingExpression be = txtFullPath.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty);
                    be.UpdateSource();
                }
            }
        }


        /// <summary>
        /// Follows the same steps as btnSearchPath_Click, but stores HttpUploadPath.
        /// </summary>
        private void btnUploadFolder_Click(object sender, RoutedEventArgs e)
        {
            FolderBrowserDialog fsb = new FolderBrowserDialog();
            fsb.ShowNewFolderButton = true;
            fsb.Description = TryFindResource("UploadFolderDialogTitleString") as string;

            DialogResult dr = fsb.ShowDialog(PageParent);

            if (DialogResult.OK == dr)
            {
                if (System.IO.Directory.Exists(fsb.SelectedPath))
                {
                    ConfigurationManager.Instance.NetworkConfigurationManager.HttpUploadPath = fsb.SelectedPath;
                    System.Windows.Data.BindingExpression be = txtUploadFolder.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty);
                    be.UpdateSource();
                }
            }
            
        }

        /// <summary>
        /// Top-row digits pass unless Shift is the modifier, since Shift+D1 would type a symbol,
        /// and numpad digits pass. Of the other keys only Back, Delete, Tab, Left, Right, Home, End
        /// and Insert pass; anything else is marked handled so the box ignores it.
        /// </summary>
        private void txtPort_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key < Key.D0 || e.Key > Key.D9)
            {
                if (e.Key < Key.NumPad0 || e.Key > Key.NumPad9)
                {
                    if (e.Key != Key.Back && e.Key != Key.Delete && e.Key != Key.Tab && e.Key != Key.Left
                        && e.Key != Key.Right && e.Key != Key.Home && e.Key != Key.End && e.Key != Key.Insert)
                    {
                        e.Handled = true;
                        return;
                    }
                }
            }
            else
            {
                if (e.KeyboardDevice.Modifiers == ModifierKeys.Shift)
                {
                    e.Handled = true;
                }
            }

        }
    }// end class

}
