/*
 * The program's strings, read from StrRes.resx (embedded as Pritebex.P2PUIMain.UILib.StrRes.resources).
 */
using System.Resources;
using System.Runtime.CompilerServices;

namespace Pritebex.P2PUIMain.UILib
{
    /// <summary>
    /// Each property returns the localized text stored under a resource key that equals the
    /// property's own name, looked up again on every read.
    /// </summary>
    internal static class StrRes
    {
        /// <summary>
        /// The base name must match the embedded resource name without its .resources suffix.
        /// ResourceManager picks resources for the current UI culture at each lookup and falls back
        /// to the neutral resources.
        /// </summary>
        static readonly ResourceManager _resources = new ResourceManager("Pritebex.P2PUIMain.UILib.StrRes", typeof(StrRes).Assembly);

        /// <summary>
        /// CallerMemberName makes the compiler pass the calling property's name, so the strCancel
        /// getter looks up the key strCancel. Renaming a property changes the key it reads. If the
        /// key is missing, GetString returns null rather than throwing.
        /// </summary>
        static string Get([CallerMemberName] string name = null) { return _resources.GetString(name); }

        /// <summary>
        /// Every getter below has this same body, so adding a string only needs a property whose
        /// name matches an existing key in the resources.
        /// </summary>
        public static string strAndString { get { return Get(); } }
        public static string strAppMustExit { get { return Get(); } }
        public static string strCancel { get { return Get(); } }
        public static string strClose { get { return Get(); } }
        /// <summary>
        /// Only codes 3, 5, 7, 9 and 10 have their own connection-failure text in this class.
        /// </summary>
        public static string strConnectionFailedCode10 { get { return Get(); } }
        public static string strConnectionFailedCode3 { get { return Get(); } }
        public static string strConnectionFailedCode5 { get { return Get(); } }
        public static string strConnectionFailedCode7 { get { return Get(); } }
        public static string strConnectionFailedCode9 { get { return Get(); } }
        public static string strDcwlanVerNA { get { return Get(); } }
        public static string strDevNameNotAvailable { get { return Get(); } }
        public static string strDriverVerNA { get { return Get(); } }
        public static string strErrNotSupport { get { return Get(); } }
        public static string strErrorTitle { get { return Get(); } }
        public static string strErrorUnk { get { return Get(); } }
        public static string strFailedToSendConnReq { get { return Get(); } }
        public static string strFinish { get { return Get(); } }
        public static string strInitializing { get { return Get(); } }
        public static string strInvalidIPAddress { get { return Get(); } }
        public static string strInvalidUserInput { get { return Get(); } }
        public static string strNotInited { get { return Get(); } }
        public static string strOpenFaxAndScan { get { return Get(); } }
        public static string strP2PConnectedGo { get { return Get(); } }
        public static string strP2PConnectedSta { get { return Get(); } }
        public static string strP2PConnecting { get { return Get(); } }
        public static string strP2PDisabled { get { return Get(); } }
        public static string strP2PEnabled { get { return Get(); } }
        public static string strP2PWaitingDeviceConnect { get { return Get(); } }
        public static string strProperties { get { return Get(); } }
        public static string strRemoveOfflineDevice { get { return Get(); } }
        public static string strResult { get { return Get(); } }
        public static string strRetry { get { return Get(); } }
        public static string strSupplicantVerNA { get { return Get(); } }
        public static string strWizardInstrnConnMethod { get { return Get(); } }
        public static string strWizardInstrnConnType { get { return Get(); } }
        public static string strWizardInstrnConnectingToDev { get { return Get(); } }
        public static string strWizardInstrnDevConnFailed { get { return Get(); } }
        public static string strWizardInstrnDevConnSuccess { get { return Get(); } }
        public static string strWizardInstrnDevConnTimeout { get { return Get(); } }
        public static string strWizardInstrnDevToConn { get { return Get(); } }
        public static string strWizardInstrnEnterPin { get { return Get(); } }
        public static string strWizardInstrnWaitDevToConn { get { return Get(); } }
        public static string strWizardTitleConnDevFail { get { return Get(); } }
        public static string strWizardTitleConnDevResult { get { return Get(); } }
        public static string strWizardTitleConnDevSuccess { get { return Get(); } }
        public static string strWizardTitleConnectingDevTimeout { get { return Get(); } }
        public static string strWizardTitleManualConnect { get { return Get(); } }
        public static string strWizardTitleNormalConnect { get { return Get(); } }
    }
}
