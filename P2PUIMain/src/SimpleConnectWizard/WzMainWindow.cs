/*
 * The connect-new-device wizard window: it holds the six connect pages and the choices the user
 * makes on them (device, method, PIN, invite), which the pages read and write.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Controls;
using Microsoft.SDK.Samples.VistaBridge.Controls;
using Pritebex.DCWlan;
using SimpleConnectWizard.Pages;

namespace SimpleConnectWizard
{
    public class WzMainWindow : AeroWizard
    {
        public DCP2PDevice SelectedDevice { get; set; }
        public ConnectionTypes ConnectMethod { get; set; }
        public string Pin { get; set; }
        /// <summary>The device was typed in by hand rather than picked from the list.</summary>
        public bool ManualConnect { get; set; }
        /// <summary>This computer already owns the group and invites the device into it.</summary>
        public bool IsInvite { get; set; }
        /// <summary>The connection answers a join request from the device.</summary>
        public bool IsInviteReq { get; set; }
        public bool IsClosed { get; private set; }
        public AddDeviceWidardConfigure Configuration { get; private set; }

        public WzMainWindow(AddDeviceWidardConfigure configuration)
        {
            Configuration = configuration;
            // Pin is followed by Result, the step NextPage takes once a PIN is entered.
            SetPages(this, new List<Page> { new Connect_Begin(this), new Connect_Manual(this), new Connect_InviteOrConnect(this),
                new Connect_Auth(this), new Connect_Pin(this), new Connect_Result(this) });
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            if (!e.Cancel)
                IsClosed = true;
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            Configuration.FireWizardClosed(this, CancelButtonCopy);
        }
    }
}
