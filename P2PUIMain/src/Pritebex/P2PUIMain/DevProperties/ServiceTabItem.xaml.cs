/*
 * Shows one service entry of a device inside a tab. The constructor loads the XAML, then copies
 * the service's friendly name, model, manufacturer and uuid into text fields. A link is revealed
 * only when the service has a URI. Clicking the link opens the address in Internet Explorer.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using Pritebex.DCWlan;
using Pritebex.Trace;
namespace Pritebex.P2PUIMain.DevProperties
{
    /// <summary>
    /// Interaction logic for ServiceTabItem.xaml
    /// </summary>
    public partial class ServiceTabItem : UserControl
    {
        public ServiceTabItem(DCDeviceProperties prop)
        {
            InitializeComponent();
            // Must follow InitializeComponent, which creates the named text elements that
            // SetUIData writes to.
            SetUIData(prop);
        }

        void SetUIData(DCDeviceProperties prop)
        {
            // A null argument leaves every field with its XAML content.
            if (prop != null)
            {
                friendlyNameTxt.Text = prop.friendlyName;
                ModelTxt.Text = prop.deviceModel;
                ManufacturerTxt.Text = prop.manufacturer;
                UuidTxt.Text = prop.uuid;

                // AlsoVisitTxtBlk is made visible only here. Without a URI it keeps the visibility
                // set in XAML.
                if (prop.deviceUri != null)
                {
                    AlsoVisitTxtBlk.Visibility = System.Windows.Visibility.Visible;
                    visitLink.Text = prop.deviceUri.ToString();
                }
            }
        }

        private void Link_MouseUp(object sender, MouseButtonEventArgs e)
        {
            TextBlock link = sender as TextBlock;
            AthTrace.Debug("User clicked on the URI = " + link.Text);
            try
            {
                Uri uri;
                // Only an absolute http or https address is passed on. Relative text or any other
                // scheme is silently ignored.
                if (Uri.TryCreate(link.Text, UriKind.Absolute, out uri) &&
                    (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
                {
                    System.Diagnostics.Process.Start("IEXPLORE.EXE", uri.AbsoluteUri);
                }
            }
            catch
            {
                // A failure to start the process is logged as a warning and not rethrown, so the
                // click never surfaces an error.
                AthTrace.Warning(string.Format("Failed to lauch internet explorer to navigate to device uri - {0}", link.Text));
            }
        }
    }
}
