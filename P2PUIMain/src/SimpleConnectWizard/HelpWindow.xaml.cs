/*
 * Help and troubleshooting page that loads its XAML content and writes a debug trace entry each
 * time an instance is created.
 */
using System.Windows;
using System.Windows.Controls;

namespace SimpleConnectWizard
{
    /// <summary>
    /// Help and troubleshooting page
    /// </summary>
    public partial class HelpWindow : System.Windows.Controls.Page
    {
        public HelpWindow()
        {
            InitializeComponent();
            Pritebex.Trace.AthTrace.Debug("Launching help and troubleshooting window");
        }
    }
}
