/*
 * Declares the callbacks and enums of the simple connect wizard: how the wizard was started, which
 * connection method was chosen and which result state its page shows. One callback reports success
 * or failure, and the other reports which close button ended the wizard.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using Pritebex.DCWlan;
using Pritebex.DirectClient;

using Pritebex.P2PUIMain.Utils;
using Pritebex.P2PUIMain.DevProperties;
using Pritebex.P2PUIMain.ObjLib;

using System.Windows.Interop;
using Pritebex.Trace;

namespace SimpleConnectWizard
{
    public delegate void WizardResult(WzMainWindow wizard, bool success);
    public delegate void WizardClosed(WzMainWindow wizard, string closeButtonName);


    #region SimpleConnectWizard related enums
    /// <summary>
    /// Values are explicit and not contiguous: 1 and 6 to 9 name no member, so casting a stored
    /// number can yield an unnamed value.
    /// </summary>
    public enum ConnectionTypes
    {
        LegacyDevice = 5,
        QuickConnect = 4,
        UseTheirPin = 3,
        UseMyPin = 2,
        Unknown = 0,
        ReConnect = 10,
        AcceptReConnect = 11,
    }
    public enum WizardUsage
    {
        UserStarted = 0,
        ForConnectRequest = 1,
        ForJoinRequest = 2,
        ForInviteRequest = 3
    }
    #endregion
}//SimpleConnectWizard
