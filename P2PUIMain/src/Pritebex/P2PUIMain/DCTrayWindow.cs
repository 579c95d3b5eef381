/*
 * The tray side of the program: the notification-area icon with its menu, and the windows only it
 * opens (connect wizard, advanced settings, device explorer, about box, help, connection request
 * popups). It also keeps what the plug-in server hands it: the plug-in's sink, UI and version.
 */
using System;
using System.Windows;
using System.Windows.Navigation;
using Pritebex.DCWlan;
using Pritebex.DirectClient;
using Pritebex.P2PUIMain.DCSettings;
using Pritebex.P2PUIMain.ObjLib;
using Pritebex.P2PUIMain.Utils;
using Pritebex.Trace;
using SimpleConnectWizard;
using Forms = System.Windows.Forms;

namespace Pritebex.P2PUIMain
{
    /// <summary>
    /// One instance serves the whole program: the constructor stores itself in the static field, so
    /// Instance is null until a DCTrayWindow has been built, and a second construction would
    /// replace the first. The plug-in server writes PluginSink, PluginUI and PluginVersion through
    /// Instance.
    /// </summary>
    public class DCTrayWindow
    {
        static DCTrayWindow _instance;
        Forms.NotifyIcon _notifyIcon;
        WzMainWindow _wizard;
        /// <summary>
        /// Holds the window that hosts _popup; ClosePopup clears the two fields together.
        /// </summary>
        Window _popupWindow;
        ConnectionRequestPopup _popup;
        /// <summary>
        /// These three windows are reused while still loaded; ShowWindow decides whether a new one
        /// is needed.
        /// </summary>
        Window _settings;
        Window _explorer;
        Window _about;

        public static DCTrayWindow Instance { get { return _instance; } }

        public DCTrayWindow()
        {
            _instance = this;
            // Requests are shown from the start; only code that sets this to false blocks them.
            AcceptConnectionReq = true;
        }

        /// <summary>Requests from devices pop up only while this is true.</summary>
        public bool AcceptConnectionReq { get; set; }
        public IDCDeviceNotificationSink PluginSink { get; set; }
        public IDirectClientUI PluginUI { get; set; }
        public string PluginVersion { get; set; }
        /// <summary>
        /// A version on its own does not count, since it is set before the plug-in's Initialize
        /// runs.
        /// </summary>
        public bool IsPlugInExist { get { return PluginSink != null || PluginUI != null; } }
        /// <summary>
        /// _wizard keeps pointing at a closed wizard after CloseWizard, so IsClosed and not null is
        /// what tells whether one is open.
        /// </summary>
        public bool IsConnectionWizardActive { get { return _wizard != null && !_wizard.IsClosed; } }

        public void InitializeWindow()
        {
            // The Tools flags are read once here, so changing them later does not add or remove
            // menu items.
            Forms.ContextMenu menu = new Forms.ContextMenu();
            menu.MenuItems.Add("Connect New Device", (s, e) => ShowNewDevConnectionWizard());
            if (Tools.DCMTrayIconEnableMainWin)
                menu.MenuItems.Add("Devices", (s, e) => _explorer = ShowWindow(_explorer, () => new DCDevicesExplorer()));
            // The settings window is both the advanced settings and the preferences of this program.
            if (Tools.DCMTrayIconMenuEnableAdvancedSettings && Tools.DCMTrayIconMenuEnablePreferences)
                menu.MenuItems.Add("Advanced Settings", (s, e) => _settings = ShowWindow(_settings, () => new WinAdvSettings()));
            if (Tools.DCMTrayIconMenuEnableDisconnect)
                menu.MenuItems.Add("Disconnect", (s, e) => DCMainObj.Instance.P2PDisconnect());
            // A WinForms menu item with the text "-" is drawn as a separator line.
            menu.MenuItems.Add("-");
            menu.MenuItems.Add("Help", (s, e) => ShowHelpFile());
            menu.MenuItems.Add("About", (s, e) => _about = ShowWindow(_about, () => new AboutWindow()));
            menu.MenuItems.Add("Exit", (s, e) => DCMainObj.Instance.TerminateApp());

            // The icon shows as soon as it is built, using the system's generic application icon.
            _notifyIcon = new Forms.NotifyIcon { Icon = System.Drawing.SystemIcons.Application, Text = "Direct Connect", ContextMenu = menu, Visible = true };
            _notifyIcon.DoubleClick += (s, e) => ShowNewDevConnectionWizard();
            // Disposing the icon at exit takes it out of the notification area instead of leaving
            // it there until the pointer passes over it.
            Application.Current.Exit += (s, e) => _notifyIcon.Dispose();
        }

        /// <summary>
        /// A window that has not been loaded or has been closed gets a fresh instance from create.
        /// The caller has to store the returned window, or the next call cannot reuse it.
        /// </summary>
        static Window ShowWindow(Window window, Func<Window> create)
        {
            if (window == null || !window.IsLoaded)
                window = create();
            window.Show();
            window.Activate();
            return window;
        }

        public void ShowNewDevConnectionWizard()
        {
            // With no device ShowWizard starts at the device list page, whatever the method is.
            ShowNewDevConnectionWizard(null, ConnectionTypes.Unknown);
        }

        public void ShowNewDevConnectionWizard(DCP2PDevice device, ConnectionTypes method)
        {
            ShowWizard(device, method, WizardUsage.UserStarted, false);
        }

        /// <summary>
        /// Opens the wizard at the first page the given facts leave: the device list without a
        /// device, the method choice without a method, else the result page that connects.
        /// </summary>
        void ShowWizard(DCP2PDevice device, ConnectionTypes method, WizardUsage usage, bool inviteReq)
        {
            // Only one wizard runs at a time. A second request only brings the open one forward,
            // and its device, method and usage are dropped.
            if (IsConnectionWizardActive)
            {
                _wizard.Activate();
                return;
            }
            _wizard = new WzMainWindow(new AddDeviceWidardConfigure { Usage = usage });
            _wizard.SelectedDevice = device;
            _wizard.ConnectMethod = method;
            _wizard.IsInviteReq = inviteReq;
            // For example, a device given with ConnectionTypes.Unknown opens Connect_Auth_Page;
            // the same device with a known method opens Connect_Result_Page.
            _wizard.RestartSessionAtPage(device == null ? "Connect_Begin_Page" : method == ConnectionTypes.Unknown ? "Connect_Auth_Page" : "Connect_Result_Page");
            _wizard.Show();
        }

        public void CloseWizard()
        {
            if (_wizard != null)
                _wizard.Close();
        }

        public void CloseAllWindows()
        {
            CloseWizard();
            ClosePopup();
            // Fields that never got a window are null and are skipped.
            foreach (Window w in new Window[] { _settings, _explorer, _about })
            {
                if (w != null)
                    w.Close();
            }
        }

        /// <summary>Shows a device's request to connect, unless requests are blocked or the device was just denied.</summary>
        public void OnConnectionRequestEvent(object request, ConnectionRequestPopup.ConnectionRequestType type)
        {
            DCP2PConnectionRequest req = request as DCP2PConnectionRequest;
            // Anything that is not a DCP2PConnectionRequest, and any request that arrives while
            // requests are blocked, is only logged.
            if (req == null || !AcceptConnectionReq)
            {
                AthTrace.Information("Connection request not shown: " + type);
                return;
            }
            // A new request replaces the open popup, and the old popup's adapter handler is
            // removed first.
            ClosePopup();
            ConnectionRequestPopup popup = new ConnectionRequestPopup(req, type);
            // When the popup ends up without a request nothing is shown, even though the previous
            // popup is already closed.
            if (popup.request == null)
                return;
            _popup = popup;
            // The popup gets adapter events until ClosePopup removes this handler.
            DCMainObj.Instance.AddAdapterEventHandler(popup.OnAdapterEvent);
            Rect area = SystemParameters.WorkArea;
            _popupWindow = new Window { Content = popup, SizeToContent = SizeToContent.WidthAndHeight, WindowStyle = WindowStyle.ToolWindow, Topmost = true, ShowInTaskbar = false, Title = "Direct Connect" };
            // The window's size is known only after layout, so it is placed on Loaded, in the
            // bottom-right corner of the work area. For example, a right edge of 1920 and a width
            // of 300 give Left = 1620.
            _popupWindow.Loaded += (s, e) => { _popupWindow.Left = area.Right - _popupWindow.ActualWidth; _popupWindow.Top = area.Bottom - _popupWindow.ActualHeight; };
            _popupWindow.Show();
        }

        /// <summary>Closes the request popup; an accepted request goes on in the connect wizard.</summary>
        public void ClosePopupWindow()
        {
            // The popup is kept aside first because ClosePopup clears _popup.
            ConnectionRequestPopup popup = _popup;
            ClosePopup();
            // A rejected request, or no popup at all, ends here with nothing opened.
            if (popup == null || !popup.requestAccepted)
                return;
            ConnectionRequestPopup.ConnectionRequest req = popup.request;
            DCMainObj main = DCMainObj.Instance;
            switch (req.ConnRequestType)
            {
                case ConnectionRequestPopup.ConnectionRequestType.P2P_Connect:
                    main.OnUserAcceptedConnectionReq();
                    // Each accepted type first tells DCMainObj and then reopens the wizard with
                    // its own usage. Only a join request passes true for inviteReq.
                    ShowWizard(req.device, req.ConnectionTypes, WizardUsage.ForConnectRequest, false);
                    break;
                case ConnectionRequestPopup.ConnectionRequestType.P2P_Join:
                    main.OnUserAcceptedJoinRequest();
                    ShowWizard(req.device, req.ConnectionTypes, WizardUsage.ForJoinRequest, true);
                    break;
                case ConnectionRequestPopup.ConnectionRequestType.P2P_Invite:
                    main.OnUserAcceptedInvitation();
                    ShowWizard(req.device, req.ConnectionTypes, WizardUsage.ForInviteRequest, false);
                    break;
                case ConnectionRequestPopup.ConnectionRequestType.P2P_Invite_PersistedGroup:
                    main.OnUserAcceptedReconnectRequest();
                    // A reconnect to a persisted group ignores the request's method and always
                    // uses AcceptReConnect.
                    ShowWizard(req.device, ConnectionTypes.AcceptReConnect, WizardUsage.ForInviteRequest, false);
                    break;
                case ConnectionRequestPopup.ConnectionRequestType.P2P_ProvShowPin:
                    // Showing a PIN does not notify DCMainObj; it only opens the wizard on
                    // UseMyPin. A type with no case here opens nothing.
                    ShowWizard(req.device, ConnectionTypes.UseMyPin, WizardUsage.ForConnectRequest, false);
                    break;
            }
        }

        void ClosePopup()
        {
            if (_popup != null)
                DCMainObj.Instance.DelAdapterEventHandler(_popup.OnAdapterEvent);
            if (_popupWindow != null)
                _popupWindow.Close();
            // The fields are cleared even when nothing was open, so later calls see no popup.
            _popup = null;
            _popupWindow = null;
        }

        public void ShowDirectDisplayPlugInUI()
        {
            // Without a registered plug-in UI the call is only logged.
            if (PluginUI != null)
                PluginUI.ShowUI(true);
            else
                AthTrace.Information("No plug-in UI registered");
        }

        public void ShowHelpFile()
        {
            // Each call opens a new help window; nothing keeps track of earlier ones.
            NavigationWindow navWin = new NavigationWindow();
            navWin.Navigate(new HelpWindow());
            navWin.Show();
        }
    }
}
