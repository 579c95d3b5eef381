using System.Windows.Controls;

namespace Pritebex.P2PUIMain.SendTo
{
    /// <summary>Base of the SendTo wizard's pages: a page that knows its wizard window.</summary>
    public class SendToWizardPage : Page
    {
        public SendToMain ParentMainWindow { get; set; }
    }
}
