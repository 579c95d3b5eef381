/*
 * An About window whose OK button closes it and whose version grid drops the plug-in row when
 * DCTrayWindow reports no plug-in.
 */
using System.Windows;
using Pritebex.Trace;

namespace Pritebex.P2PUIMain
{
    /// <summary>
    /// Interaction logic for winAbout.xaml
    /// </summary>
    public partial class AboutWindow : Window
    {
        public AboutWindow ()
        {
            InitializeComponent ();
            AthTrace.Debug("About box: create object");

            if (!DCTrayWindow.Instance.IsPlugInExist)
            {
                // Row 4 holds the plug-in label and name. Once that row is removed, WPF clamps
                // their Grid.Row to the last remaining row, so they are collapsed to keep them off
                // the supplicant row.
                this.VersionTable.RowDefinitions.RemoveAt(4);
                this.PlugInName.Visibility = Visibility.Collapsed;
                this.PlugInNameLabel.Visibility = Visibility.Collapsed;
            }
            
        }

        private void ButtonOk_Click (object sender, RoutedEventArgs e)
        {
            AthTrace.Debug("About box: User clicked OK");
            this.Close ();
        }

        private void Window_Loaded (object sender, RoutedEventArgs e)
        {
            AthTrace.Debug("About box: load window");
            DCVersion.Text = AboutWindowContent.ADCVersion;
            AppVersion.Text = AboutWindowContent.AppVersion;
            DriverVersion.Text = AboutWindowContent.DriverVersion;
            SuppVersion.Text = AboutWindowContent.SupplicantVersion;
            PlugInName.Text = AboutWindowContent.PlugInVersion;

        }
    }
}
