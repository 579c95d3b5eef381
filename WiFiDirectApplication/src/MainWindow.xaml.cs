/*
 * Runs a hidden WPF window that acts as a message-driven front end for Wi-Fi Direct operations.
 * Other processes post custom window messages, and WndProc maps each one to a private method. That
 * method reads its inputs (peer name, PIN, group-owner value) through m_clRegisterManager and
 * calls m_clPritebexWLANController. Results go back as messages posted through m_clMessageManager,
 * such as connection-status or PIN-ready notices. The constructor admits a single instance,
 * Windows_Loaded builds the helpers and installs the hook last, and a one-shot DispatcherTimer
 * judges the outcome of a WSCIE search. Hook handlers and timer ticks all run on the window's
 * dispatcher thread, so they never overlap each other.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Threading;
using System.Net.Sockets;
using System.Net.NetworkInformation;

namespace WiFiDirectApplication
{
    /// <summary>
    /// MainWindow.xaml 的互动逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        //windows message defination
        private const int WM_USER = 0x400; 
        /// <summary>
        /// Message numbers are offsets from WM_USER (0x400 = 1024), so this one is 1024 + 128 =
        /// 1152. Any process that sends or receives these must use the same numbers, and gaps in
        /// the sequence are values this window does not define.
        /// </summary>
        private const int WM_WFD_START_SEARCH_DEVICES = WM_USER + 128; 
        private const int WM_WFD_DIRECT_CONNECT_REQUEST = (WM_USER + 129); 
        private const int WM_WFD_WITH_MYPIN_CONNECT_REQUEST = (WM_USER + 130); 
        private const int WM_WFD_DISCONNECT_ALL_DEVICES = (WM_USER + 131); 
        private const int WM_WFD_CHECK_DEVICE_GO_OR_NOT = (WM_USER + 133); 
        /// <summary>
        /// This message is sent out, not received. It is posted to the log window once a generated
        /// PIN has been stored, and WndProc has no case for it.
        /// </summary>
        private const int WM_WFD_GENERATE_MY_PIN_SUCCESSFUL = (WM_USER + 136); 
        private const int WM_WFD_WITH_OTHERPIN_CONNECT_REQUEST = (WM_USER + 137);
        private const int WM_WFD_USE_DIRECT_MODE_CONNECT = (WM_USER + 145);
        private const int WM_WFD_USE_JOIN_DIRECT_MODE_CONNECT = (WM_USER + 146);
        private const int WM_WFD_USE_WITHPIN_MODE_CONNECT = (WM_USER + 147);
        private const int WM_WFD_USE_WITHPIN_JOIN_MODE_CONNECT = (WM_USER + 148);
        private const int WM_WFD_JOIN_DIRECT_REQUEST = (WM_USER + 149);
        private const int WM_WFD_JOIN_WITHPIN_REQUEST = (WM_USER + 150);
        private const int WM_WFD_CHANGE_LOCAL_GO_VALUE = (WM_USER + 151);
        private const int WM_WFD_MANUAL_SSID_KEY = (WM_USER + 152);
        private const int WM_WFD_START_DISCOVERY_MODE = (WM_USER + 153);
        private const int WM_WFD_SHOW_CURRENT_CONNECTION_DEV = (WM_USER + 259);
        private const int WM_WFD_SET_NO_CONNECTION_REQUEST = (WM_USER + 260);
        private const int WM_WFD_CANCEL_CURRENT_CONNECTING = (WM_USER + 261);
        private const int WM_WFD_STOP_DISCOVERY_MODE = (WM_USER + 262);
        private const int WM_WFD_CHECK_DEVICE_CONNECT_STATUS = (WM_USER + 263);
        /// <summary>
        /// ON and OFF are the two possible replies to WM_WFD_CHECK_DEVICE_CONNECT_STATUS. WndProc
        /// only posts them and never handles them.
        /// </summary>
        private const int WM_WFD_CONNECT_STATUS_ON = (WM_USER + 264);
        private const int WM_WFD_CONNECT_STATUS_OFF = (WM_USER + 265);
        private const int WM_WFD_DESTROY_DLALOG = (WM_USER + 272);
        /// <summary>
        /// ENABLE_SETTINGUI is posted once the window has loaded. DISABLE_SETTINGUI is posted just
        /// before the application shuts down on WM_WFD_DESTROY_DLALOG.
        /// </summary>
        private const int WM_WFD_ENABLE_SETTINGUI = (WM_USER + 273);
        private const int WM_WFD_DISABLE_SETTINGUI = (WM_USER + 274);
        private const int WM_WFD_START_LISTEN = (WM_USER + 275);
        private const int WM_WFD_SET_FOR_STA_CONNECT_REQUSET = (WM_USER + 280);
        /// <summary>
        /// Posted when the WSCIE search timer fires and the search has not succeeded.
        /// </summary>
        private const int WM_WFD_WSCIE_CONNECT_FAILED =(WM_USER+291);
        private const int WM_WFD_SET_WSCIE_CONNECT_FLAG_MSG = (WM_USER + 292);
        private const int WM_WFD_WSCIE_SEARCH_MSG = (WM_USER + 293);
        private const int WM_WFD_WPS_PUSH_BTN_CONNECT_MSG = (WM_USER + 296);
        private const int WM_WFD_WPS_USE_OTHER_PIN_CONNECT_MSG = (WM_USER + 297);
        private const int WM_WFD_CHECK_MYOWNER_ISORNOT_CLIENT_MSG = (WM_USER + 304);
        /// <summary>
        /// These two are the replies to WM_WFD_CHECK_MYOWNER_ISORNOT_CLIENT_MSG;
        /// JudgeMyOwnIsOrNotClient chooses which one is sent.
        /// </summary>
        private const int WM_WFD_MYOWNER_IS_CLIENT_MSG=(WM_USER+305);
        private const int WM_WFD_MYOWNER_ISNOT_CLIENT_MSG=(WM_USER+306);
        private const int WM_WFD_SET_HAS_CONNECT_REQUEST = (WM_USER + 307);
        private const int WM_WFD_SET_CONNECT_STATUS_IS_WPS = (WM_USER + 308);
        private const int WM_WFD_SET_CONNECT_STATUS_ISNOT_WPS = (WM_USER + 309);

        /// <summary>
        /// WM_POWERBROADCAST is the standard Windows power-event message, and its wParam carries
        /// the event code. PBT_APMSUSPEND (4) is the only code WndProc acts on.
        /// </summary>
        private const int WM_POWERBROADCAST = 0x0218;
        private const int PBT_APMSUSPEND = 4;
        private const int PBT_APMRESUMEAUTOMATIC = 18;
        
        private CRegisterManager m_clRegisterManager = null;
        private CPritebexWLANController m_clPritebexWLANController = null;
        /// <summary>
        /// Holds the last peer name read. Each connect or join handler overwrites it before use,
        /// but when m_clRegisterManager is null the name from an earlier request is reused.
        /// </summary>
        private string m_strConnectDeviceName = null;
        private CMessageManager m_clMessageManager = null;
        /// <summary>
        /// Created lazily by SetUpWSCIESearchTimer and reused for every later WSCIE search.
        /// </summary>
        private DispatcherTimer m_tWSCIESearchTimer = null;
        /// <summary>
        /// Kept in a field so the named mutex stays referenced while the window exists, rather than
        /// becoming collectable once the constructor returns.
        /// </summary>
        private Mutex m_InstallMutex = null;

        public MainWindow()
        {
            //one instance principle
            bool bIsFirstInstance;
            String strMutexName = "WiFiDirectApplication";
            // Creates a system-wide named mutex and asks for initial ownership. bIsFirstInstance
            // comes back false when another process has already created a mutex of this name,
            // which is how a second copy detects the first.
            m_InstallMutex = new Mutex(true, strMutexName, out bIsFirstInstance);
            if (!bIsFirstInstance)//application has lunched as a process except current one
            {
                App.Current.Shutdown();
            }
        }
        #region window event
        private void Windows_Loaded(object sender, RoutedEventArgs e)
        {
            // The window is hidden, kept out of the taskbar and minimized because its only job is
            // receiving messages. Its window handle still exists, and the hook installed below
            // needs that handle.
            Hide();
            ShowInTaskbar = false;
            InitializeComponent();
            WindowState = WindowState.Minimized;

            // Any exception from creating or starting the controller is swallowed, so the window
            // keeps running. If the constructor threw, m_clPritebexWLANController stays null,
            // which is why most handlers below check it before use.
            try
            {
                m_clPritebexWLANController = new CPritebexWLANController();
                if (m_clPritebexWLANController != null)
                {
                    // Run is called before StartListen, and both are skipped if construction
                    // failed.
                    m_clPritebexWLANController.Run();
                    m_clPritebexWLANController.StartListen();
                }
            }
            catch (Exception)
            {

            }			

            m_clRegisterManager = new CRegisterManager();

            //postmessage to application to enable setting ui
            m_clMessageManager = new CMessageManager();
            if (m_clMessageManager != null)
            {
                // Tells the log window that this process is up, so it can enable its setting
                // controls.
                m_clMessageManager.PostMessageToLogWindow(WM_WFD_ENABLE_SETTINGUI);
            }

            //add message hook
            HwndSource myWindow = PresentationSource.FromVisual(this) as HwndSource;
            // The hook is added last, after all three helpers have been assigned, so no handler
            // finds m_clRegisterManager or m_clMessageManager unset. Messages that arrive before
            // this point never reach WndProc.
            myWindow.AddHook(WndProc);
        }
        /// <summary>
        /// WndProc event, handle all message function came from c# appliation process.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int iMessage, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            //need to handle message 0x400 and more
            bool bIsConnect = false;

            // Each known message calls one handler, and unknown numbers fall to default. The
            // method always returns zero and never sets handled, so WPF continues its own
            // processing of every message, these included.
            switch (iMessage)
            {
                case WM_WFD_START_SEARCH_DEVICES:
                    StartDiscovery();
                    break;
                case WM_WFD_DIRECT_CONNECT_REQUEST:
                    // false means this side starts the connection to the peer named in
                    // m_clRegisterManager. WM_WFD_USE_DIRECT_MODE_CONNECT passes true instead, to
                    // answer a request from a peer.
                    ConnectDeviceDirect(false);
                    break;
                case WM_WFD_WITH_MYPIN_CONNECT_REQUEST:
                    ConnectDeviceWithMyPin();
                    break;
                case WM_WFD_WITH_OTHERPIN_CONNECT_REQUEST:
                    ConnectPeerUsingPeerPin(false);
                    break;
                case WM_WFD_DISCONNECT_ALL_DEVICES:
                    DisconnectAllDevices();
                    break;
                case WM_WFD_CHECK_DEVICE_GO_OR_NOT:
                    CheckDeviceGO();
                    break;
                case WM_WFD_USE_DIRECT_MODE_CONNECT:
                    ConnectDeviceDirect(true);
                    break;
                case WM_WFD_USE_JOIN_DIRECT_MODE_CONNECT:
                    StartWPSPushButtonMode();
                    break;
                case WM_WFD_USE_WITHPIN_MODE_CONNECT:
                    ConnectPeerUsingPeerPin(true);
                    break;
                case WM_WFD_USE_WITHPIN_JOIN_MODE_CONNECT:
                    StartWPSPinMode();
                    break;
                case WM_WFD_CHANGE_LOCAL_GO_VALUE:
                    ChangeLocalGOValue();
                    break;
                case WM_WFD_MANUAL_SSID_KEY:
                    StartNewGroup();
                    break;
                case WM_WFD_JOIN_DIRECT_REQUEST:
                    JoinGroupDirect();
                    break;
                case WM_WFD_JOIN_WITHPIN_REQUEST:
                    JoinGroupWithMyPin();
                    break;
                case WM_WFD_SHOW_CURRENT_CONNECTION_DEV:
                    GetCurrentConnectedDevices();
                    break;
                case WM_WFD_SET_NO_CONNECTION_REQUEST:
                    SetRequsetFlagStatus(false);
                    break;
                case WM_WFD_STOP_DISCOVERY_MODE:
                    StopDiscovery();
                    break;
                case WM_WFD_CANCEL_CURRENT_CONNECTING:
                    CancelCurrentConnecting();
                    break;
                case WM_WFD_CHECK_DEVICE_CONNECT_STATUS:
                    // The answer goes back as a posted ON or OFF message to the log window, not
                    // through the return value.
                    bIsConnect = JudgeDeviceConnectionStatus();
                    if(bIsConnect)
                    {
                        m_clMessageManager.PostMessageToLogWindow(WM_WFD_CONNECT_STATUS_ON);
                    }
                    else
                    {
                        m_clMessageManager.PostMessageToLogWindow(WM_WFD_CONNECT_STATUS_OFF);
                    }
                    break;
                case WM_WFD_DESTROY_DLALOG:
                    // Shutdown runs in a fixed order. The log window is first told to disable its
                    // settings, then the controller shuts down its side, and only then does the
                    // application exit.
                    if (m_clMessageManager != null)
                    {
                        m_clMessageManager.PostMessageToLogWindow(WM_WFD_DISABLE_SETTINGUI);
                    }
                    if (m_clPritebexWLANController != null)
                    {
                        m_clPritebexWLANController.ShutDownP2PApp();
                    }
                    App.Current.Shutdown();
                    break;
                // Despite its name, this message starts listening, not searching; searching comes
                // from WM_WFD_START_SEARCH_DEVICES.
                case WM_WFD_START_DISCOVERY_MODE:                    
                    StartListen();
                    break;
                case WM_WFD_SET_FOR_STA_CONNECT_REQUSET:
                    // This is the only call of SetForSTARequestStatus, so this path only ever sets
                    // the status to false.
                    SetForSTARequestStatus(false);
                    break;  
                case WM_POWERBROADCAST:                   
                    // Only suspend (4) calls SetPowerModule(true). Resume and every other power
                    // event pass through with no action.
                    if (PBT_APMSUSPEND == wParam.ToInt32())
                    {
                        if (m_clPritebexWLANController != null)
                        {
                            m_clPritebexWLANController.SetPowerModule(true);
                        }
                    }
                    break;
                case WM_WFD_SET_WSCIE_CONNECT_FLAG_MSG:
                    SetWSCIEConnectFlag(true);                    
                    break;
                case WM_WFD_WSCIE_SEARCH_MSG:                    
                    // A WSCIE search starts discovery and arms a 4-second one-shot timer.
                    // WSCIESearchTimer_Tick then reports failure if the search has not succeeded
                    // by that time.
                    StartDiscovery();
                    SetUpWSCIESearchTimer(4);
                    break;
                case WM_WFD_WPS_PUSH_BTN_CONNECT_MSG:
                    WPSPushButtonModeFunction();
                    break;
                case WM_WFD_WPS_USE_OTHER_PIN_CONNECT_MSG:
                    WPSUseOtherDevPinFunction();
                    break;
                case WM_WFD_CHECK_MYOWNER_ISORNOT_CLIENT_MSG:
                    // If m_clMessageManager is null, no reply is posted at all. Otherwise exactly
                    // one of the IS or ISNOT messages is posted.
                    if (m_clMessageManager != null)
                    {
                        if(JudgeMyOwnIsOrNotClient())
                        {
                            m_clMessageManager.PostMessageToLogWindow(WM_WFD_MYOWNER_IS_CLIENT_MSG);
                        }
                        else
                        {
                            m_clMessageManager.PostMessageToLogWindow(WM_WFD_MYOWNER_ISNOT_CLIENT_MSG);
                        }
                    }
                    break;
                case WM_WFD_SET_HAS_CONNECT_REQUEST:
                    // SET_HAS_CONNECT_REQUEST and SET_NO_CONNECTION_REQUEST drive the same flag,
                    // with true and false respectively.
                    SetRequsetFlagStatus(true);
                    break;
                case WM_WFD_SET_CONNECT_STATUS_IS_WPS:
                    SetWPSConnectFlag(true);
                    break;
                case WM_WFD_SET_CONNECT_STATUS_ISNOT_WPS:
                    SetWPSConnectFlag(false);
                    break;
                default:
                    break;
            }

            return IntPtr.Zero;
        }
        /// <summary>
        /// 1.start discovery.
        /// </summary>
        private void StartDiscovery()
        {
            if (m_clPritebexWLANController != null)
            {
                // Used both for a plain device search and as the first step of a WSCIE search.
                m_clPritebexWLANController.StartDiscovery();
            }
        }
        /// <summary>
        /// 2.connect device using direct mode.
        /// </summary>
        /// <param name="bReceiveRequset">set true: peer send request to you, you need to direct connect to it; set false: you send connect request to peer, you need to direct connect it.</param>
        private void ConnectDeviceDirect(bool bReceiveRequset)
        {
            // In the outgoing case, the peer name is read fresh from m_clRegisterManager. The
            // controller's boolean result only triggers an early return, so success and failure
            // end the same way.
            if (!bReceiveRequset)
            {
                if (m_clRegisterManager != null)
                {
                    m_strConnectDeviceName = m_clRegisterManager.GetConnectDeviceName();
                }
                if (!String.IsNullOrEmpty(m_strConnectDeviceName) && m_clPritebexWLANController != null)
                {
                    if (m_clPritebexWLANController.ConnectDeviceDirect(m_strConnectDeviceName))
                    {
                        return;
                    }
                }
            }
            else
            {
                // In the incoming case, the response is sent only when IsOrNotUseConnectFunc
                // reports true; otherwise the request gets no answer.
                if (m_clPritebexWLANController != null && m_clPritebexWLANController.IsOrNotUseConnectFunc())
                {                    
                    m_clPritebexWLANController.ResponseConnectDirect();
                }
            }
        }
        /// <summary>
        /// 6.join group direct to create a persistent group.
        /// </summary>
        private void JoinGroupDirect()
        {
            //get device name
            if (m_clRegisterManager != null)
            {
                m_strConnectDeviceName = m_clRegisterManager.GetConnectDeviceName();
            }
            //est connect peer
            if (!String.IsNullOrEmpty(m_strConnectDeviceName) && m_clPritebexWLANController != null)
            {
                // Nothing is joined when the stored name is null or empty.
                m_clPritebexWLANController.JoinGroupDirect(m_strConnectDeviceName);
            }
        }
        /// <summary>
        /// 7.get current connected peer device list.
        /// </summary>
        private void GetCurrentConnectedDevices()
        {
            if (m_clPritebexWLANController != null)
            {
                // This window posts no reply for this request.
                m_clPritebexWLANController.GetCurrentConnectedDevices();
            }
        }
        /// <summary>
        /// 3. connect device with my pin using in peer pin mode.
        /// </summary>
        private void ConnectDeviceWithMyPin()
        {
            //get device name
            if (m_clRegisterManager != null)
            {
                m_strConnectDeviceName = m_clRegisterManager.GetConnectDeviceName();
            }

            //est connect peer
            if (!string.IsNullOrEmpty(m_strConnectDeviceName) && m_clPritebexWLANController != null)
            {                
                // The controller generates the PIN for this peer. An empty result means no PIN,
                // and then nothing is stored or posted.
                string strMyPin = m_clPritebexWLANController.GenerateRamdomPinCode(m_strConnectDeviceName);
                // The PIN is written before the notice is posted, so it is already stored by the
                // time the log window handles WM_WFD_GENERATE_MY_PIN_SUCCESSFUL.
                if (!string.IsNullOrEmpty(strMyPin))
                {
                    //write pin to registry
                    m_clRegisterManager.WritePinCodeToReg(strMyPin);

                    //post message to logUI window to display my pin code.
                    m_clMessageManager.PostMessageToLogWindow(WM_WFD_GENERATE_MY_PIN_SUCCESSFUL);
                }
            }
        }
        /// <summary>
        /// 8.join group with my pin when group pin mode.
        /// </summary>
        private void JoinGroupWithMyPin()
        {
            //get device name
            if (m_clRegisterManager != null)
            {
                m_strConnectDeviceName = m_clRegisterManager.GetConnectDeviceName();
            }

            //est connect peer
            if (!string.IsNullOrEmpty(m_strConnectDeviceName) && m_clPritebexWLANController != null)
            {               
                // Same flow as ConnectDeviceWithMyPin, but with the group PIN generator. The
                // stored PIN and the PIN-ready notice are the same.
                string strMyPin = m_clPritebexWLANController.GenerateGroupRamdomPinCode(m_strConnectDeviceName);
                if(!string.IsNullOrEmpty(strMyPin))
                {
                    m_clRegisterManager.WritePinCodeToReg(strMyPin);
                    //post message to logUI window to display my pin code.
                    m_clMessageManager.PostMessageToLogWindow(WM_WFD_GENERATE_MY_PIN_SUCCESSFUL);
                }                
            }
        }
        /// <summary>
        /// 4.connect peer using peer pin,if has no pin to use will return false.
        /// </summary>
        /// <param name="bReceiveRequst">set true: peer send request to you, you need to direct connect to it; set false: you send connect request to peer, you need to direct connect it.</param>
        private void ConnectPeerUsingPeerPin(bool bReceiveRequst)
        {
            // The peer name comes from a different source in each direction. GetConnectDeviceName
            // is used when this side initiates, and GetRequsetDeviceName when answering a peer's
            // request.
            if (!bReceiveRequst)
            {
                if (m_clRegisterManager != null)
                {
                    m_strConnectDeviceName = m_clRegisterManager.GetConnectDeviceName();
                }			
            }
            else
            {
                if (m_clRegisterManager != null)
                {
                    m_strConnectDeviceName = m_clRegisterManager.GetRequsetDeviceName();
                }			
            }

            if (!string.IsNullOrEmpty(m_strConnectDeviceName) && m_clRegisterManager != null)
            {
                string strPeerPin = "";
                // The peer's PIN is read from m_clRegisterManager and passed on as read. The
                // connect call still needs IsOrNotUseConnectFunc to return true.
                strPeerPin = m_clRegisterManager.GetConnectPinCode();                

                if (m_clPritebexWLANController != null && m_clPritebexWLANController.IsOrNotUseConnectFunc())
                {
                    m_clPritebexWLANController.ConnectPeerUsingPeerPin(m_strConnectDeviceName, strPeerPin);
                }
            }			
        }               
        /// <summary>
        /// 5.disconnect all peer devices.
        /// </summary>
        private void DisconnectAllDevices()
        {
            if (m_clPritebexWLANController != null)
            {
                m_clPritebexWLANController.DisconnectAllDevices();
            }
        }
        /// <summary>
        /// called adapter do check device is already GO or not.
        /// </summary>
        private void CheckDeviceGO()
        {
            if (m_clRegisterManager != null)
            {
                // The group-owner check uses the name just read and runs only when that name is
                // non-empty.
                m_strConnectDeviceName = m_clRegisterManager.GetConnectDeviceName();
                if (!String.IsNullOrEmpty(m_strConnectDeviceName))
                {
                    m_clPritebexWLANController.CheckDeviceGO(m_strConnectDeviceName);
                }                
            }
        }
        /// <summary>
        /// use wps push button mode connect and join peer
        /// </summary>
        private void StartWPSPushButtonMode()
        {
            if (m_clPritebexWLANController != null)
            {
                m_clPritebexWLANController.StartWPSPushButtonMode();
            }
        }
        /// <summary>
        /// use wps pin mode connect and join peer
        /// </summary>
        private void StartWPSPinMode()
        {
            if (m_clRegisterManager != null)
            {
                string strConnectPin = m_clRegisterManager.GetConnectPinCode();

                // A missing or empty stored PIN skips the call entirely.
                if (!String.IsNullOrEmpty(strConnectPin))
                {
                    m_clPritebexWLANController.StartWPSPinMode(strConnectPin);
                }
            }
        }
        /// <summary>
        /// switch lightly connected status to local to determine of GO.
        /// </summary>
        private void ChangeLocalGOValue()
        {
            if (m_clRegisterManager != null)
            {
                // The group-owner value is read as an integer from m_clRegisterManager and handed
                // straight to ChangeGOValue.
                int iGO = m_clRegisterManager.GetGOValue();
                if (!String.IsNullOrEmpty(iGO.ToString()) && m_clPritebexWLANController != null)
                {
                    m_clPritebexWLANController.ChangeGOValue(iGO);
                }
            }
        }
        /// <summary>
        /// start a new group for a manual pin key
        /// </summary>
        private void StartNewGroup()
        {
            if (m_clPritebexWLANController != null)
            {
                // Reached through WM_WFD_MANUAL_SSID_KEY.
                m_clPritebexWLANController.StartNewGroup();
            }
        }
        /// <summary>
        /// add start listen request for peer to find current device when has to join existing group if using wps mode
        /// </summary>
        private void StartListen()
        {
            if (m_clPritebexWLANController != null)
            {
                m_clPritebexWLANController.StartListen();
            }
        }
        /// <summary>
        /// set connect request flag
        /// </summary>
        private void SetRequsetFlagStatus(bool bHasConnectRequest)
        {
            if (m_clPritebexWLANController != null)
            {
                m_clPritebexWLANController.SetRequsetFlagStatus(bHasConnectRequest);
            }
        }
        /// <summary>
        /// stop search devices
        /// </summary>
        private void StopDiscovery()
        {
            if (m_clPritebexWLANController != null)
            {
                m_clPritebexWLANController.StopDiscovery();
            }
        }
        /// <summary>
        /// cancel current connecting behavior.
        /// </summary>
        private void CancelCurrentConnecting()
        {
            if (m_clPritebexWLANController != null)
            {
                m_clPritebexWLANController.CancelCurrentConnecting();

                // After cancelling, a pending WSCIE connection is recorded as CONNECTION_FAILURE
                // and its flag is cleared. Both steps need m_clRegisterManager; without it, the
                // flag stays set.
                if (m_clPritebexWLANController.GetWSCIEConnectFlag())
                {
                    if (m_clRegisterManager != null)
                    {
                        m_clPritebexWLANController.SetWSCIEConnectFlag(false);
                        m_clRegisterManager.SetWSCIEConnectStatus((int)CLogicManager.ConnectResult.CONNECTION_FAILURE);
                    }
                }
            }
        }
        /// <summary>
        /// Judge is device connected successful or not.
        /// </summary>
        /// <returns>is connected return, otherwise false</returns>
        private bool JudgeDeviceConnectionStatus()
        {
            // Defaults to false, so a missing controller reads as not connected and WndProc posts
            // WM_WFD_CONNECT_STATUS_OFF.
            bool bIsConnected = false;
            if (m_clPritebexWLANController != null)
            {
                if (m_clPritebexWLANController.JudgeIsConnected())
                {
                    bIsConnected = true;
                }
                else
                {
                    bIsConnected = false;
                }
            }

            return bIsConnected;
        }
        /// <summary>
        /// access for applicaiton to call 
        /// </summary>
        private void SetForSTARequestStatus(bool bSTARequestStatus)
        {
            if (m_clPritebexWLANController != null)
            {
                m_clPritebexWLANController.SetSTARequestStatus(bSTARequestStatus);
            }
        }

        /// <summary>
        /// set the  m_bWSCIEConnect flag to enable close main window logic
        /// </summary>
        private void SetWSCIEConnectFlag(bool bWSCIEConnect)
        {
            if (m_clPritebexWLANController != null)
            {
                // This path sets the flag true from WM_WFD_SET_WSCIE_CONNECT_FLAG_MSG.
                // CancelCurrentConnecting and the search timer clear it.
                m_clPritebexWLANController.SetWSCIEConnectFlag(bWSCIEConnect);
            }
        }
        /// <summary>
        /// Setup timer for connect search. 
        /// </summary>
        private void SetUpWSCIESearchTimer(int iTimeoutSec)
        {
            //setup system timer
            if (m_tWSCIESearchTimer == null)
            {
                // The timer and its Tick handler are created only once. Reusing them keeps
                // repeated searches from attaching the handler more than once.
                m_tWSCIESearchTimer = new DispatcherTimer(); 
                m_tWSCIESearchTimer.Tick += new EventHandler(WSCIESearchTimer_Tick); 
            }
            // The interval is reset on each call. The WSCIE search passes 4, which gives
            // TimeSpan(0, 0, 4), or four seconds.
            m_tWSCIESearchTimer.Interval = new TimeSpan(0, 0, iTimeoutSec); 
            m_tWSCIESearchTimer.Start();
        }
        private void WSCIESearchTimer_Tick(object sender, EventArgs e)
        {
            if (m_clPritebexWLANController != null && m_tWSCIESearchTimer != null)
            {
                // When GetWSCIESearchStatus is false, the WSCIE flag is cleared. The failure
                // message and the CONNECTION_FAILURE status follow only when both managers exist.
                if (!m_clPritebexWLANController.GetWSCIESearchStatus())
                {
                    m_clPritebexWLANController.SetWSCIEConnectFlag(false);
                    //clean ie information
                    if (m_clMessageManager != null && m_clRegisterManager != null)
                    {
                        m_clMessageManager.PostMessageToLogWindow(WM_WFD_WSCIE_CONNECT_FAILED);
                        m_clRegisterManager.SetWSCIEConnectStatus((int)CLogicManager.ConnectResult.CONNECTION_FAILURE);
                    }                   
                }
                // Stopping on the first tick makes the timer one-shot, whatever the search result.
                // The next WM_WFD_WSCIE_SEARCH_MSG starts it again.
                m_tWSCIESearchTimer.Stop();
            }
        }
        /// <summary>
        /// wps push button function
        /// </summary>
        private void WPSPushButtonModeFunction()
        {
            if (m_clPritebexWLANController != null)
            {
                m_clPritebexWLANController.WPSPushButtonModeFunction();
            }
        }
        /// <summary>
        /// wps dev pin function
        /// </summary>
        private void WPSUseOtherDevPinFunction()
        {
            if (m_clPritebexWLANController != null)
            {
                if (m_clRegisterManager != null)
                {
                    // Needs the controller, m_clRegisterManager and a non-empty stored PIN. If any
                    // is missing, nothing happens.
                    string strPinCode = m_clRegisterManager.GetConnectPinCode();
                    if (!String.IsNullOrEmpty(strPinCode))
                    {
                        m_clPritebexWLANController.WPSUseOtherDevPinFunction(strPinCode);
                    }
                }
                
            }
        }
        /// <summary>
        /// Judge current device isornot a client    
        /// </summary>
        private bool JudgeMyOwnIsOrNotClient()
        {
            // Returns false when the controller is missing, which WndProc reports as
            // WM_WFD_MYOWNER_ISNOT_CLIENT_MSG.
            bool bRet = false;

            if (m_clPritebexWLANController != null)
            {
                bRet = m_clPritebexWLANController.JudgeMyOwnIsOrNotClient();
            }

            return bRet;
        }
        /// <summary>
        /// set connect status isornot is wps 
        /// </summary>
        private void SetWPSConnectFlag(bool bWPSConnectFlag)
        {
            if (m_clPritebexWLANController != null)
            {
                // The IS_WPS message sets this true and the ISNOT_WPS message sets it false.
                m_clPritebexWLANController.SetWPSConnectFlag(bWPSConnectFlag);
            }
        }
        #endregion window event
    }
}
