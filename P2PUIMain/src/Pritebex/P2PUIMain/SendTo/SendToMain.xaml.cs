/*
 * Send-to wizard window that binds to itself, registers a device-selection page and the completion
 * page, each given this window so they can change its buttons and text, and starts the session at
 * the device-selection page.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Pritebex.P2PUIMain.SendTo
{
    /// <summary>
    /// Send to main UI
    /// </summary>
    public partial class SendToMain : Microsoft.SDK.Samples.VistaBridge.Controls.AeroWizard
    {
        public SendToMain()
        {
            this.DataContext = this; //For dynamic text data binding
            // Both pages get this window before InitializeComponent runs, and they adjust its
            // properties as they are shown.
            List<Page> pages = new List<Page> { new Pages.SendToDevSel(this), new Pages.SendToComplete(this) };
            Microsoft.SDK.Samples.VistaBridge.Controls.AeroWizard.SetPages(this, pages);

            NextBtnVisible = true;
            
            RestartSessionAtPage("SendTo_DevSel_Page");

            this.InitializeComponent();

            this.ContentArea.Focusable = false;
        }
    }
}
