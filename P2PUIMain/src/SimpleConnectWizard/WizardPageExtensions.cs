/*
 * Gives every wizard page one call that returns its stored ParentMainWindow unchanged.
 */
using System.Windows;
using Pritebex.P2PUIMain.UILib;

namespace SimpleConnectWizard
{
    public static class WizardPageExtensions
    {
        public static WzMainWindow GetParentMainWindow(this WizardPageBase page)
        {
            return page.ParentMainWindow;
        }
    }
}
