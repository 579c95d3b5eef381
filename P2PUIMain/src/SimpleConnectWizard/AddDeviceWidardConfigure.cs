using Pritebex.P2PUIMain.ObjLib;
using System.Windows.Data;
namespace SimpleConnectWizard {
    /// <summary>
    /// Options and callbacks that the host sets before the wizard runs. The page code reads these
    /// flags and raises the events through the Fire methods.
    /// </summary>
    public class AddDeviceWidardConfigure {
        public WizardUsage Usage;
        public event FilterEventHandler           OnFilterEventHandler;
        public event WizardClosed                 OnWizardClosed;
        public event WizardResult                 OnWizardResult;
        public bool                               IsStartByUser { get { return (Usage == WizardUsage.UserStarted); } }

        public bool CreateNewWindow;
        public bool AllowManuallyAddDevice = true;
        public bool AllowAddMoreDevice = true;
        public bool AllowSaveConnection = true;

        /// <summary>
        /// Passes a device-list filter request on to the host. With no subscriber the list stays as
        /// it is.
        /// </summary>
        public void FireEventDeviceFilterHandler(object sender, FilterEventArgs e) {
            if (OnFilterEventHandler != null) {
                OnFilterEventHandler(sender, e);
            }
        }

        /// <summary>
        /// Tells the host which close button ended the wizard. Does nothing when no handler is
        /// attached.
        /// </summary>
        public void FireWizardClosed(WzMainWindow wizard, string closeButtonName) {
            if (OnWizardClosed != null) {
                OnWizardClosed(wizard, closeButtonName);
            }
        }

        public void FireWizardResulte(WzMainWindow wizard, bool success)
        {
            if (OnWizardResult != null)
            {
                OnWizardResult(wizard, success);
            }
        }
    }
}
