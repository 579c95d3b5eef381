/*
 * Wraps a single wireless adapter as a Component. Each constructor selects the adapter by default,
 * by interface description, by GUID or through a container. The adapter is built as a
 * WpaWlanAdapter or a WlanAdapter depending on the static wpaSupplicantEnabled switch, and
 * construction throws a DCException when no usable adapter results. Public members mostly forward
 * to m_pAdapter, translate native enums into DC types, and turn a nonzero native status into a
 * DCException carrying a StringWlanError. Soft AP, hosted network and P2P behaviour branch on the
 * _win7Support and _ihvExtension flags set while the adapter is acquired. Adapter events are
 * registered with NativeWifi on construction, unregistered in Dispose, and re-raised through
 * RaiseDCEvent on the constructing thread's dispatcher when it has one.
 */
using System;
using Microsoft.VisualC;
using System.Windows.Threading;
using System.Runtime.InteropServices;
using System.ComponentModel;
using Pritebex.DCWiFiDisplay;
using System.Security;

namespace Pritebex.DCWlan
{
    /// <summary>
    /// This is the main wlan interface class
    /// </summary>
    [ComSourceInterfaces("Pritebex.DCWlan.IWlanEvents, DCWlan")]
    public partial class DCWlanVInterface : Component, INotifyPropertyChanged
    { 		
        /// <summary>
        /// Child component container created in InitializeComponent and disposed first in Dispose.
        /// </summary>
        private System.ComponentModel.Container components;		
        /// <summary>
        /// The adapter almost every member forwards to. A constructor that returns normally has
        /// left it non-null, because each one throws when GetWlanAdapter clears it; many getters
        /// below use it without checking for null.
        /// </summary>
        private WlanAdapter m_pAdapter;
        /// <summary>
        /// Starts as DC_Client in every constructor; only EnableP2PMode changes it, and
        /// SoftAPRunning compares it with DC_Host when _win7Support is false.
        /// </summary>
        private DCMode _mode;
        /// <summary>
        /// Reset to false by each GetWlanAdapter overload before CheckIHVExtension runs; selects
        /// the vendor-command path in StopSoftAP.
        /// </summary>
        private bool _ihvExtension;
        /// <summary>
        /// Reset to false by each GetWlanAdapter overload before CheckIHVExtension runs; when true,
        /// StopSoftAP, SoftAPRunning, dcHostedAdapterGuid and Dispose use the hosted network calls
        /// instead of the older paths.
        /// </summary>
        private bool _win7Support;
        /// <summary>
        /// Radio cache rebuilt by GetRadioStates; a failed refresh leaves the previous array in
        /// place, and the radios getter substitutes a single default radio when it is still null.
        /// </summary>
        private DCRadio[] _radios;
        /// <summary>
        /// Read by Dispose: the hosted network is switched off there only when this is false and
        /// _win7Support is true.
        /// </summary>
        private bool _hostedNetworkAlreadyEnabled;

        /// <summary>
        /// Host interface built by EnableP2PMode when P2P is enabled; cleared by GetWlanAdapter and
        /// disposed in Dispose. It is not cleared when P2P is later disabled.
        /// </summary>
        private DCHostVInterfaceImpl _hostInterface;
        /// <summary>
        /// Holds the WpaWlanAdapter itself while P2P is enabled, otherwise null; returned by
        /// EnableP2PMode and p2pInterface.
        /// </summary>
        private DCP2PVInterface _p2pInterface;

        /// <summary>
        /// Dispatcher of the thread that ran the constructor, or null when that thread has none;
        /// RaiseDCEvent posts events to it.
        /// </summary>
        private Dispatcher _dispatcher;
        /// <summary>
        /// Static, so it is shared by every instance; it only affects adapters built after it is
        /// changed, and defaults to creating a WpaWlanAdapter.
        /// </summary>
        private static bool _enable_wpa_supplicant = true;

        /// <summary>
        /// Has the shape of _wlanIntfEventHandler so that method can be handed to
        /// Dispatcher.BeginInvoke with a single DCEventArgs argument.
        /// </summary>
        internal delegate void MyWpfEventHandler(DCEventArgs arg);     //just for WPF use

        /// <summary>
        /// Adds itself to the container before anything can fail, so disposing the container also
        /// disposes this instance; unlike the other constructors, a missing adapter raises a fixed
        /// message without the native status.
        /// </summary>
        internal DCWlanVInterface(System.ComponentModel.IContainer container)
        {
            _mode = DCMode.DC_Client;
            // Stays false until every step succeeds; the finally block uses it to clean up an
            // instance whose construction threw.
            bool constructed = false;
            try
            {
                container.Add(this);
                InitializeComponent();

                GetWlanAdapter();
                if (m_pAdapter == null)
                {
                    throw new DCException("System Error: Cannot open wlan interface");
                }
                NativeWifi.RegisterAdapterEvents(this);
                constructed = true;
            }
            finally
            {
                // Calls Component.Dispose(bool) directly rather than the override in this class,
                // so only the base cleanup runs for an instance whose construction failed.
                if (!constructed) base.Dispose(true);
            }
        }

        /// <summary>
        /// Opens the adapter whose description matches wlanInterfaceName; the returned status lets
        /// the error distinguish a native failure from an adapter that opened but was not ready.
        /// </summary>
        internal DCWlanVInterface(string wlanInterfaceName)
        {
            _mode = DCMode.DC_Client;
            bool constructed = false;
            try
            {
                InitializeComponent();
                uint intfStatus = GetWlanAdapter(wlanInterfaceName);
                if (m_pAdapter == null)
                {
                    // GetWlanAdapter clears m_pAdapter either on a nonzero status or on a zero
                    // status with the interface in the not-ready state, so a zero here means the
                    // adapter exists but is not ready.
                    if (intfStatus != 0)
                        throw new DCException(new StringWlanError(intfStatus));
                    else
                        throw new DCException("No Adapter found");
                }
                NativeWifi.RegisterAdapterEvents(this);
                constructed = true;
            }
            finally
            {
                if (!constructed) base.Dispose(true);
            }
        }

        /// <summary>
        /// Same sequence as the description overload, but the adapter is chosen by its interface
        /// GUID.
        /// </summary>
        internal DCWlanVInterface(Guid guidInterface)
        {
            _mode = DCMode.DC_Client;
            bool constructed = false;
            try
            {
                InitializeComponent();
                uint intfStatus = GetWlanAdapter(guidInterface);
                if (m_pAdapter == null)
                {
                    if (intfStatus != 0)
                        throw new DCException(new StringWlanError(intfStatus));
                    else
                        throw new DCException("No Adapter found");
                }
                NativeWifi.RegisterAdapterEvents(this);
                constructed = true;
            }
            finally
            {
                if (!constructed) base.Dispose(true);
            }
        }

        /// <summary>
        /// Default constructor
        /// </summary>
        internal DCWlanVInterface()
        {
            // Opens the adapter the parameterless WlanAdapter or WpaWlanAdapter constructor
            // selects; failure handling matches the other overloads.
            _mode = DCMode.DC_Client;		
            bool constructed = false;	
            try
            {
                InitializeComponent();
			
                uint intfStatus = GetWlanAdapter();	
                if (m_pAdapter == null)
                {
                    if (intfStatus != 0)
                        throw new DCException(new StringWlanError(intfStatus));
                    else
                        throw new DCException("No Adapter found");
                }
                NativeWifi.RegisterAdapterEvents(this);
                constructed = true;
            }
            finally
            {
                if (!constructed) base.Dispose(true);
            }				
        }	

        /// <summary>
        /// Managed teardown runs in this order: hosted network off (it needs the adapter), child
        /// components, host interface, adapter, event unregistration. The finally block runs the
        /// base cleanup even if an earlier step throws.
        /// </summary>
        unsafe protected override void Dispose(bool disposing)
        {						
            if( disposing )
            {
                try
                {
                    // Hosted network control is only attempted when the adapter supports it and
                    // _hostedNetworkAlreadyEnabled is false.
                    if(_win7Support && !_hostedNetworkAlreadyEnabled)
                    {
                        uint length;
                        byte* bytes;
                        uint ret = 0;
                        // A nonzero return means the hosted network call did not succeed, which
                        // leads to the vendor command below.
                        ret = m_pAdapter.EnableWlanHostedNetwork(false);
                        if(ret != 0)
                        {
                            //OID not supported, try ihv cmd
                            AthIhvCmd* structAthCmd;

                            // Builds a 28-byte zeroed AthIhvCmd buffer with fixed cmd, cmd_mode,
                            // cmd_type and cmd_data values and sends it through
                            // WlanConfigIHVSettings.
                            length = 28;
                            bytes = (byte*)Module1.@new(length);
                            Module1.memset(bytes, 0, length);
                            structAthCmd = (AthIhvCmd*)bytes;

                            structAthCmd->cmd = 0;
                            structAthCmd->cmd_mode = 5;
                            structAthCmd->cmd_type = 4; //UI msg
                            structAthCmd->cmd_data = 0;

                            // The result is only traced; Dispose continues whatever the command
                            // returns, and the buffer is freed right after.
                            ret = m_pAdapter.WlanConfigIHVSettings(bytes, length);
                            NativeWifi.traceSrc.TraceEvent(System.Diagnostics.TraceEventType.Stop, 0, "Disable WlanHostedNetwork failed, try using ihv cmd, ret = {0}", ret);
                            Module1.delete(bytes);
                        }
                    }

                    if (components != null) 
                    {
                        components.Dispose();
                    }
                    if (_hostInterface != null)
                    {
                        _hostInterface.Dispose();
                    }
                    if (m_pAdapter != null)
                    {
                        m_pAdapter.Dispose();
                    }
                    // Unregistered after the adapter is disposed, so no further NativeWifi events
                    // are routed to this instance.
                    NativeWifi.UnRegisterAdapterEvents(this);
                }
                finally
                {
                    // Runs Component's cleanup whether or not the steps above threw.
                    base.Dispose(true);
                }
            }
            else
            {
                // Finalizer path: only the base cleanup runs, and no managed members are touched.
                base.Dispose(false);
            }
        }	

        #region Component Designer generated code		

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            _dispatcher = Dispatcher.FromThread(System.Threading.Thread.CurrentThread);
        }

        /// <summary>
        /// Builds an adapter from an interface description and keeps it only if it reports no error
        /// and is not in the not-ready state. Returns the adapter's error code, so 0 with a null
        /// m_pAdapter means "found but not ready".
        /// </summary>
        private uint GetWlanAdapter(string descrip)
        {
            WlanAdapter pAdapter = null;
            uint dwResult = 0;
			
            // Cleared before CheckIHVExtension so flags from a previous adapter never carry over;
            // _hostInterface is dropped for the same reason.
            _ihvExtension = false;
            _win7Support = false;
            _hostInterface = null;

            // The static wpaSupplicantEnabled flag picks the subclass at construction time; later
            // changes do not affect this adapter.
            pAdapter = wpaSupplicantEnabled ? new WpaWlanAdapter(descrip) : new WlanAdapter(descrip);
            dwResult = pAdapter.GetWlanErrorCode();

            // Example: error code 0 with state connected accepts the adapter; error code 0 with
            // state not_ready, or any nonzero code, falls through to the else branch.
            if (dwResult == 0 && pAdapter.m_state != _WLAN_INTERFACE_STATE.wlan_interface_state_not_ready)
            {
                m_pAdapter = pAdapter;
                CheckIHVExtension();
            }
            else
            {
                // A rejected adapter is disposed here, so callers never own a half-usable adapter.
                pAdapter.Dispose();
                m_pAdapter = null;
            }
            return dwResult;
        }

        /// <summary>
        /// Same acceptance rule as the description overload, selecting the interface by GUID.
        /// </summary>
        private uint GetWlanAdapter(Guid guidIntf)
        {        	
            WlanAdapter pAdapter = null;		
            uint dwResult = 0;
			
            _ihvExtension = false;
            _win7Support = false;
            _hostInterface = null;
            
            pAdapter = wpaSupplicantEnabled ? new WpaWlanAdapter(guidIntf) : new WlanAdapter(guidIntf);
            dwResult = pAdapter.GetWlanErrorCode();

            if (dwResult == 0 && pAdapter.m_state != _WLAN_INTERFACE_STATE.wlan_interface_state_not_ready)
            {
                m_pAdapter = pAdapter;
                CheckIHVExtension();				
            }
            else
            {						
                pAdapter.Dispose();
                m_pAdapter = null;
            }
            return dwResult;
        }

        /// <summary>
        /// Same acceptance rule, using the adapter class's parameterless constructor to pick the
        /// interface.
        /// </summary>
        private uint GetWlanAdapter()
        {
            WlanAdapter pAdapter = null;
            uint dwResult = 0;

            _ihvExtension = false;
            _win7Support = false;
            _hostInterface = null;

            pAdapter = wpaSupplicantEnabled ? new WpaWlanAdapter() : new WlanAdapter();
            dwResult = pAdapter.GetWlanErrorCode();

            if (dwResult == 0 && pAdapter.m_state != _WLAN_INTERFACE_STATE.wlan_interface_state_not_ready)
            {
                m_pAdapter = pAdapter;
                CheckIHVExtension();				
            }
            else
            {
                pAdapter.Dispose();
                m_pAdapter = null;
            }
            return dwResult;
        }

        /// <summary>
        /// Refreshes _radios from the adapter. It throws when there is no adapter, and returns
        /// silently, keeping the old array, when either native query fails. The array is rebuilt
        /// only when the adapter reports at least one radio.
        /// </summary>
        private void GetRadioStates()
        {
            uint dwStatus = 0;

            if (m_pAdapter == null)
            {
                throw new DCException("Cannot open adapter interface");
            }
                
            // Radio states are read first; radio types are queried only after that succeeds,
            // because both feed the per-radio loop.
            if ((dwStatus = m_pAdapter.GetRadioStates()) == 0)
            {	
                int i;

                dwStatus = m_pAdapter.GetRadioTypes();
                if (0 != dwStatus)
                {
                    // cannot get radio types
                    return;
                }

                // Example: GetRadioNumber() returning 2 replaces _radios with a new two-element
                // array. A count of 0 keeps the previous array, so the radios getter may still
                // fall back to its default.
                if (m_pAdapter.GetRadioNumber() > 0)
                {
                    _radios = new DCRadio[m_pAdapter.GetRadioNumber()];

                    for (i = 0; i < _radios.Length; i++)
                    {
                        _radios[i] = new DCRadio();
                        // Both DSSS PHY types map to 802.11b; OFDM maps to 802.11a, ERP to
                        // 802.11g, and every other PHY type to DC_DOT11_Unknown.
                        switch (m_pAdapter.GetRadioPhyType((uint)i))
                        {
                            case _DOT11_PHY_TYPE.dot11_phy_type_dsss:
                            case _DOT11_PHY_TYPE.dot11_phy_type_hrdsss:
                                _radios[i].type = DCWirelessBand.DC_DOT11B;
                                break;
                            case _DOT11_PHY_TYPE.dot11_phy_type_ofdm:
                                _radios[i].type = DCWirelessBand.DC_DOT11A;
                                break;
                            case _DOT11_PHY_TYPE.dot11_phy_type_erp:
                                _radios[i].type = DCWirelessBand.DC_DOT11G;
                                break;
                            default:
                                _radios[i].type = DCWirelessBand.DC_DOT11_Unknown;
                                break;
                        }

                        // Software radio state per index; any value other than on or off becomes
                        // DC_Radio_Unknown.
                        switch (m_pAdapter.GetSoftwareRadio((uint)i))
                        {
                            case _DOT11_RADIO_STATE.dot11_radio_state_on:
                                _radios[i].state = DCRadioState.DC_Radio_On;
                                break;
                            case _DOT11_RADIO_STATE.dot11_radio_state_off:
                                _radios[i].state = DCRadioState.DC_Radio_Off;
                                break;
                            default:
                                _radios[i].state = DCRadioState.DC_Radio_Unknown;
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Global switch read by the GetWlanAdapter overloads, EnableP2PMode and EnableDisplay.
        /// Setting it affects only instances created afterwards and the P2P and display checks made
        /// after the change.
        /// </summary>
        public static bool wpaSupplicantEnabled { get { return _enable_wpa_supplicant; } set { _enable_wpa_supplicant = value; } }

        #endregion

        #region public methods
        /// <summary>
        /// Turns P2P on or off through the WPA supplicant adapter. When wpaSupplicantEnabled is
        /// false, nothing is changed and the current _p2pInterface is returned.
        /// </summary>
        public DCP2PVInterface EnableP2PMode(bool bP2PEnable, DCP2PConfig config)
        {
            WpaWlanAdapter pWpaAdapter = null;

            NativeWifi.traceSrc.TraceInformation("Pritebex::DCWlan::DCWlanVInterface::EnableP2PMode:  {0}  {1} ", bP2PEnable, config);

            if(wpaSupplicantEnabled)
            {
                try
                {
                    // The cast throws when m_pAdapter is a plain WlanAdapter. The catch below logs
                    // it and leaves _p2pInterface and _mode unchanged; a null adapter yields null
                    // and skips the block.
                    pWpaAdapter = (WpaWlanAdapter)m_pAdapter;
                    if (pWpaAdapter != null)
                    {
                        // Multiple connection requests are blocked only when a config is supplied
                        // and its block_multi_conn_req flag is set; a null config clears the
                        // setting.
                        WpaWlanAdapter.BlockMultipleConnecReq(config != null && config.block_multi_conn_req);                        
                        // On success, enabling stores the adapter as the P2P interface, wraps it
                        // in a new DCHostVInterfaceImpl, and takes _mode from it. Disabling clears
                        // _p2pInterface but keeps _hostInterface and _mode.
                        if (pWpaAdapter.UsingP2PInterface(bP2PEnable, config))
                        {
                            _p2pInterface = bP2PEnable ? pWpaAdapter : null;
                            if(bP2PEnable)
                            {
                                _hostInterface = new DCHostVInterfaceImpl(_p2pInterface);
                                _mode = _hostInterface.p2pMode;
                            }
                        }
                        else
                        {
                            // When the adapter refuses the P2P switch, whether enabling or
                            // disabling, the mode becomes DC_P2P_InActive.
                            _p2pInterface = null;
                            _mode = DCMode.DC_P2P_InActive;
                        }
                    }
                }
                catch (System.Exception exp)
                {
                    // Any exception from the cast or the P2P calls is traced as a warning instead
                    // of being thrown to the caller.
                    NativeWifi.traceSrc.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, "Wpa supplicant not running {0}", exp.Message);
                }
            }
            return _p2pInterface;
        }

        /// <summary>
        /// Returns a Wi-Fi Display interface, or null when bEnable is false. No display teardown is
        /// done here.
        /// </summary>
        public DCWFDInterface EnableDisplay(bool bEnable)
        {
            DCWFDInterface pWfdIntf = null;
            WpaWlanAdapter pWpaAdapter = null;

            NativeWifi.traceSrc.TraceInformation("Pritebex::DCWlan::DCWlanVInterface::EnableDisplay:  {0} ", bEnable);

            pWfdIntf = null;
            if (wpaSupplicantEnabled)
            {
                if (bEnable)
                {
                    try
                    {
                        // With the supplicant, the adapter itself serves as the display interface.
                        // A failed cast is traced, and null is returned.
                        pWpaAdapter = (WpaWlanAdapter)m_pAdapter;
                        if (pWpaAdapter != null)
                        {                            
                            pWfdIntf = pWpaAdapter;                            
                        }
                    }
                    catch (System.Exception exp)
                    {
                        NativeWifi.traceSrc.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, "Wpa supplicant not running {0}", exp.Message);
                    }
                }
            }
            else
            {
                // Without the supplicant, each enabling call creates a new NativeWFDAdapter around
                // the current adapter.
                if(bEnable)
                    pWfdIntf = new NativeWFDAdapter(m_pAdapter);
            }

            return pWfdIntf;
        }

        /// <summary>
        /// Gets the mode of current wlan connection 
        /// </summary>
        public DCMode mode
        {
            get
            {
                return _mode;
            }
        }

        /// <summary>
        /// Description or Name of the Adapter
        /// </summary>
        public string dcAdapterName
        {
            get
            {
                // An empty string, not null, is returned when there is no adapter.
                if (m_pAdapter != null)
                    return m_pAdapter.m_intfDesc;
                else
                    return "";
            }
        }

        /// <summary>
        /// GUID of the Adapter device
        /// </summary>
        public Guid dcAdapterGuid
        {
            get
            {
                // default(Guid) is Guid.Empty, returned when there is no adapter.
                Guid guid = default(Guid);
                if (m_pAdapter != null)
                    return m_pAdapter.m_intfGuid;
                else
                    return guid;
            }
        }

        /// <summary>
        /// GUID of the interface hosting the soft AP. With hosted network support it is the
        /// adapter's hosted network interface id, or Guid.Empty when that call returns null;
        /// otherwise the physical adapter's GUID.
        /// </summary>
        public Guid dcHostedAdapterGuid 
        {
            get
            {
                // Declared as ValueType so a null result from GetHostedNetworkInterfaceId can be
                // tested before the boxed value is unboxed to Guid on return.
                ValueType guid;
                ValueType virtGuid;

                guid = default(Guid);
                if(_win7Support)
                {
                    virtGuid = m_pAdapter.GetHostedNetworkInterfaceId();
                    if(virtGuid != null)
                        guid = virtGuid;                        
                }
                else
                {
                    guid = m_pAdapter.m_intfGuid;
                }

                return (Guid)guid;
            }
        }

        /// <summary>
        /// Connection Status 
        /// </summary>
        public DCConnectionStatus connectionStatus
        {
            get
            {
                DCConnectionStatus status = DCConnectionStatus.DC_UnknownStatus;
            
                // GetState refreshes m_pAdapter.m_state; a nonzero result leaves the status as
                // DC_UnknownStatus.
                uint dwResult = m_pAdapter.GetState();
                if ( dwResult == 0 )
                {
                    // Only four interface states are mapped. Any other state, such as
                    // wlan_interface_state_not_ready, reports DC_UnknownStatus.
                    switch (m_pAdapter.m_state) 
                    {
                        case _WLAN_INTERFACE_STATE.wlan_interface_state_connected:
                            status = DCConnectionStatus.DC_Connected;
                            break;
                        case _WLAN_INTERFACE_STATE.wlan_interface_state_disconnected:
                            status = DCConnectionStatus.DC_Disconnected;
                            break;
                        case _WLAN_INTERFACE_STATE.wlan_interface_state_associating:                    
                            status = DCConnectionStatus.DC_Associating;
                            break;
                        case _WLAN_INTERFACE_STATE.wlan_interface_state_authenticating:                    
                            status = DCConnectionStatus.DC_Authenticating;
                            break;
                    }
                }
                return status;
            }
        }

        /// <summary>
        /// Current SSID 
        /// </summary>
        public string currentSSID
        {
            get
            {				
                return m_pAdapter.GetCurrentSsid();
            }
        }

        /// <summary>
        /// Current bssid
        /// </summary>
        public string currentBSSID
        {
            get
            {
                // Formats the first six bytes as lowercase hex joined by hyphens. Example: 0A 1B
                // 2C 3D 4E 5F gives "0a-1b-2c-3d-4e-5f". A null result or one shorter than 66
                // bytes gives "".
                string bssid = null;
                byte[] lpBytes;
                        
                lpBytes = m_pAdapter.GetCurrentBssid();

                bssid = "";
                if (lpBytes != null && lpBytes.Length >= 66)
                {
                    // MAC address occupy lpBytes[0]~lpBytes[5] with l.s.Byte first
                    bssid = string.Format("{0:x2}", lpBytes[0]);
                    // Byte 0 is written without a separator above; bytes 1 to 5 each add a hyphen
                    // first.
                    for (int i = 1; i < 6; i++)
                        bssid += string.Format("-{0:x2}", lpBytes[i]);
                }
             
                return bssid;               
            }
        }

        /// <summary>
        /// Active type of band
        /// </summary>
        public DCWirelessBand currentBand
        {
            get
            {
                // The PHY type reported for the current connection is converted with the same
                // static helper WlanAdapter exposes.
                return WlanAdapter.ConvertPhyTypeToBand(m_pAdapter.GetCurrentPhyType());
            }
        }

        /// <summary>
        /// actual channel number
        /// </summary>
        public uint currentChannel
        {
            get
            {
                return m_pAdapter.GetCurrentChannel();
            }
        }

        /// <summary>
        /// All radio on this card
        /// </summary>
        public DCRadio[] radios
        {
            get
            {
                // Refreshes the cache first; this throws a DCException when there is no adapter.
                GetRadioStates();
                // Fallback used only when no refresh has ever filled the cache: one radio,
                // reported as on and of unknown band.
                if (_radios == null)
                {
                    _radios = new DCRadio[1];
                    _radios[0] = new DCRadio();
                    _radios[0].state = DCRadioState.DC_Radio_On;
                    _radios[0].type = DCWirelessBand.DC_DOT11_Unknown;
                }
                return _radios;
            }
        }

        /// <summary>
        /// Get hardware radio state
        /// </summary>
        public DCRadioState radioHardware
        {
            get
            {
                // The refresh's own result is unused here; it is called for its side effects
                // before the hardware radio state is read.
                GetRadioStates();

                DCRadioState radioState = DCRadioState.DC_Radio_Unknown;
                // Hardware switch state: on and off map directly, and anything else maps to
                // DC_Radio_Unknown.
                switch (m_pAdapter.GetHardwareRadio())
                {
                    case _DOT11_RADIO_STATE.dot11_radio_state_on:
                        radioState = DCRadioState.DC_Radio_On;
                        break;
                    case _DOT11_RADIO_STATE.dot11_radio_state_off:
                        radioState = DCRadioState.DC_Radio_Off;
                        break;
                    default:
                        radioState = DCRadioState.DC_Radio_Unknown;
                        break;
                }

                return radioState;
            }            
        }

        /// <summary>
        /// Power setting, Debug only
        /// </summary>
        public DCPowerSetting power
        {	
            get
            {
                DCPowerSetting pwSet;
                _WLAN_POWER_SETTING ret;

                ret = m_pAdapter.GetPowerSetting();
                pwSet = DCPowerSetting.DC_Power_Saving_Unknown;
                switch (ret)
                {
                    case _WLAN_POWER_SETTING.wlan_power_setting_no_saving:
                        pwSet = DCPowerSetting.DC_Power_Saving_None;
                        break;
                    case _WLAN_POWER_SETTING.wlan_power_setting_low_saving:
                        pwSet = DCPowerSetting.DC_Power_Saving_Low;
                        break;
                    // Medium and maximum saving both read as DC_Power_Saving_High, so the getter
                    // cannot tell them apart.
                    case _WLAN_POWER_SETTING.wlan_power_setting_medium_saving:
                    case _WLAN_POWER_SETTING.wlan_power_setting_maximum_saving:
                        pwSet = DCPowerSetting.DC_Power_Saving_High;
                        break;
                    default:
                        break;
                }
                return pwSet;
            }

            set
            {
                // Values other than the three known settings are sent to the adapter as
                // wlan_power_setting_invalid.
                _WLAN_POWER_SETTING pwSet = _WLAN_POWER_SETTING.wlan_power_setting_invalid;
                switch (value)
                {
                    case DCPowerSetting.DC_Power_Saving_None:
                        pwSet = _WLAN_POWER_SETTING.wlan_power_setting_no_saving;
                        break;
                    case DCPowerSetting.DC_Power_Saving_Low:
                        pwSet = _WLAN_POWER_SETTING.wlan_power_setting_low_saving;
                        break;
                    // High is written as medium saving. A reading of maximum saving therefore
                    // becomes medium if it is written back unchanged.
                    case DCPowerSetting.DC_Power_Saving_High:
                        pwSet = _WLAN_POWER_SETTING.wlan_power_setting_medium_saving;
                        break;
                    default:
                        break;
                }
                m_pAdapter.SetPowerSetting(pwSet);
            }
        }

        /// <summary>
        /// Null until EnableP2PMode enables P2P, and reset to null when GetWlanAdapter acquires an
        /// adapter.
        /// </summary>
        public DCHostVInterface hostInterface
        {
            get
            {
                return _hostInterface;
            }
        }

        /// <summary>
        /// Same object EnableP2PMode returns; null while P2P is off.
        /// </summary>
        internal DCP2PVInterface p2pInterface
        {
            get
            {
                return _p2pInterface;
            }
        }

        /// <summary>
        /// Enable or disable software radio
        /// </summary>
        /// <param term='n'>
        /// index of requested radio
        /// </param>
        /// <param term='s'>
        /// status of specified state
        /// </param>
        public void SetSoftwareRadioState(uint n, DCRadioState s)
        {        
            // Only DC_Radio_On turns the radio on; DC_Radio_Off and DC_Radio_Unknown both switch
            // it off.
            bool bOn = (s == DCRadioState.DC_Radio_On) ? true : false;
            uint dwStatus;

            // n indexes the adapter's radios, as in the radios array; a nonzero status becomes a
            // DCException.
            dwStatus = m_pAdapter.EnableSoftRadio(n, bOn);
            if (dwStatus != 0)
            {
                throw new DCException(new StringWlanError(dwStatus));
            }
        }

        /// <summary>
        /// Get the current connected Profile name
        /// @returns current profile
        /// </summary>
        public string GetCurrentActiveProfile()
        {
            NativeWifi.traceSrc.TraceInformation("Pritebex::DCWlan::DCWlanVInterface::GetCurrentActiveProfile: ");

            // Profile and connection methods from here on share one pattern: throw "Cannot open
            // adapter interface" when m_pAdapter is null, otherwise forward, and throw on a
            // nonzero status where one is returned.
            if (m_pAdapter == null)
            {
                throw new DCException("Cannot open adapter interface");
            }

            return m_pAdapter.GetCurrentProfileName();
        }

        /// <summary>
        /// Create a new profile
        /// @param profile profile object to be created
        /// </summary>
        public void CreateProfile(DCProfile profile)
        {
            uint dwStatus = 0;

            NativeWifi.traceSrc.TraceInformation("Pritebex::DCWlan::DCWlanVInterface::CreateProfile:  {0} ", profile);

            if (m_pAdapter == null)
            {
                throw new DCException("Cannot open adapter interface");
            }

            // The profile object is passed unchanged to the adapter; any nonzero status is wrapped
            // in StringWlanError.
            dwStatus = m_pAdapter.CreateNewProfile(profile);
            if (0 != dwStatus)
            {
                throw new DCException(new StringWlanError(dwStatus));
            }
        }

        /// <summary>
        /// Retrieve a profile object by profile name
        /// @param profileName profile name 
        /// </summary>
        public DCProfile GetProfile(String profileName)
        {
            NativeWifi.traceSrc.TraceInformation("Pritebex::DCWlan::DCWlanVInterface::GetProfile:  {0} ", profileName);

            if (m_pAdapter == null)
            {
                throw new DCException("Cannot open adapter interface");
            }

            return m_pAdapter.GetProfile(profileName);
        }

        /// <summary>
        /// Retrieve the first host profile
        /// </summary>
        public DCHostProfile GetFirstHostProfile()
        {
            NativeWifi.traceSrc.TraceInformation("Pritebex::DCWlan::DCWlanVInterface::GetFirstHostProfile: ");

            // Forwards without the null-adapter check the other profile methods perform.
            return m_pAdapter.GetHostProfile();
        }

        /// <summary>
        /// Call Windows Native XP UI to edit profile 
        /// @param profileName profile name
        /// @param ptrOfHWND window handle to parent window of the dialog		 
        /// </summary>
        unsafe public void EditProfile(string profileName, IntPtr ptrOfHWND)
        {
            uint dwStatus = 0;

            NativeWifi.traceSrc.TraceInformation("Pritebex::DCWlan::DCWlanVInterface::EditProfile:  {0}  {1} ", profileName, ptrOfHWND);

            // The window handle is converted to a native HWND pointer before the adapter check, so
            // the dialog can be parented to the caller's window.
            HWND__* hWnd = (HWND__ *)ptrOfHWND.ToPointer();

            if (m_pAdapter == null)
            {
                throw new DCException("Cannot open adapter interface");
            }

            dwStatus = m_pAdapter.EditProfileUI(profileName, hWnd);
            if (0 != dwStatus)
            {
                throw new DCException(new StringWlanError(dwStatus));
            }
        }

        /// <summary>
        /// Delete profile
        /// @param profileName profile 
        /// </summary>
        public void DeleteProfile(string profileName)
        {
            uint dwStatus = 0;

            NativeWifi.traceSrc.TraceInformation("Pritebex::DCWlan::DCWlanVInterface::DeleteProfile:  {0} ", profileName);

            if (m_pAdapter == null)
            {
                throw new DCException("Cannot open adapter interface");
            }

            dwStatus = m_pAdapter.DeleteProfile(profileName);
            if (0 != dwStatus)
            {
                throw new DCException(new StringWlanError(dwStatus));
            }
        }
		
        /// <summary>
        /// Rename a profile
        /// @param oldName old profile name
        /// @param newName new profile name
        /// </summary>
        public void RenameProfile(string oldName, string newName)
        {
            uint dwStatus = 0;

            NativeWifi.traceSrc.TraceInformation("Pritebex::DCWlan::DCWlanVInterface::RenameProfile:  {0}  {1} ", oldName, newName);

            if (m_pAdapter == null)
            {
                throw new DCException("Cannot open adapter interface");
            }

            dwStatus = m_pAdapter.RenameProfile(oldName, newName);
            if (0 != dwStatus)
            {
                throw new DCException(new StringWlanError(dwStatus));
            }
        }		

        /// <summary>
        /// Set profile priority
        /// 1 --- highest
        /// @param profileName
        /// @param pos
        /// </summary>
        public void SetProfilePosition(string profileName, uint pos)
        {
            uint dwStatus = 0;

            NativeWifi.traceSrc.TraceInformation("Pritebex::DCWlan::DCWlanVInterface::SetProfilePosition:  {0}  {1} ", profileName, pos);

            if (m_pAdapter == null)
            {
                throw new DCException("Cannot open adapter interface");
            }

            // The priority is forwarded as given; the documented scale treats 1 as the highest.
            dwStatus = m_pAdapter.SetProfilePosition(profileName, pos);
            if (0 != dwStatus)
            {
                throw new DCException(new StringWlanError(dwStatus));
            }
        }		

        /// <summary>
        /// Export profile to XML format
        /// @param profileName
        /// </summary>
        public string ExportProfile(string profileName)
        {
            NativeWifi.traceSrc.TraceInformation("Pritebex::DCWlan::DCWlanVInterface::ExportProfile:  {0} ", profileName);

            if (m_pAdapter == null)
            {
                throw new DCException("Cannot open adapter interface");
            }

            // Returns the XML text the adapter produces; no status is checked here.
            return m_pAdapter.ExportProfile(profileName);
        }
		
        /// <summary>
        /// Import profile from XML format
        /// @param xmlProfile
        /// </summary>
        public void ImportProfile(string xmlProfile, bool overWrite)
        {
            uint dwStatus = 0;

            NativeWifi.traceSrc.TraceInformation("Pritebex::DCWlan::DCWlanVInterface::ImportProfile:  {0}  {1} ", xmlProfile, overWrite);

            if (m_pAdapter == null)
            {
                throw new DCException("Cannot open adapter interface");
            }

            // overWrite is passed through to the adapter; a nonzero status, including a refused
            // import, raises a DCException.
            dwStatus = m_pAdapter.ImportProfile(xmlProfile, overWrite);
            if (0 != dwStatus)
            {
                throw new DCException(new StringWlanError(dwStatus));
            }
        }

        /// <summary>
        /// Connect to a profile
        /// @param profileName
        /// </summary>
        public void ApplyProfile(string profileName)
        {
            uint dwStatus = 0;

            NativeWifi.traceSrc.TraceInformation("Pritebex::DCWlan::DCWlanVInterface::ApplyProfile:  {0} ", profileName);

            if (m_pAdapter == null)
            {
                throw new DCException("Cannot open adapter interface");
            }

            // Starts a connection using the named profile; the resulting state can later be read
            // through connectionStatus.
            dwStatus = m_pAdapter.ConnectProfile(profileName);
            if (0 != dwStatus)
            {
                throw new DCException(new StringWlanError(dwStatus));
            }
        }

        /// <summary>
        /// Get all network found in range
        /// @returns DCNetwork array
        /// </summary>
        public DCNetwork[] GetNetworkList()
        {		
            NativeWifi.traceSrc.TraceInformation("Pritebex::DCWlan::DCWlanVInterface::GetNetworkList: ");

            if (m_pAdapter == null)
            {
                throw new DCException("Cannot open adapter interface");
            }

            // Returns the adapter's current scan list. ScanNetwork requests a fresh scan, and this
            // method does not trigger one.
            return m_pAdapter.GetBSSScanList();
        }

        /// <summary>
        /// Disconnect from current SSID
        /// </summary>
        public void Disconnect()
        {
            NativeWifi.traceSrc.TraceInformation("Pritebex::DCWlan::DCWlanVInterface::Disconnect: ");

            uint dwStatus = 0;

            if (m_pAdapter == null)
            {
                throw new DCException("Cannot open adapter interface");
            }

            // Any nonzero status from the disconnect request raises a DCException.
            dwStatus = m_pAdapter.DisconnectNetwork();
            if (0 != dwStatus)
            {
                throw new DCException(new StringWlanError(dwStatus));
            }
        }

        /// <summary>
        /// Make a new scan in the air
        /// </summary>
        public void ScanNetwork()
        {
            NativeWifi.traceSrc.TraceInformation("Pritebex::DCWlan::DCWlanVInterface::ScanNetwork: ");

            uint dwStatus = 0;

            if (m_pAdapter == null)
            {
                throw new DCException("Cannot open adapter interface");
            }

            // Only requests a scan; the results are read afterwards through GetNetworkList.
            dwStatus = m_pAdapter.Scan();
            if (0 != dwStatus)
            {
                throw new DCException(new StringWlanError(dwStatus));
            }
        }

    /// <summary>
    /// stop soft AP and return to normal mode
    /// </summary>
    unsafe public bool StopSoftAP()
    {
        // Stops the soft AP through whichever path the adapter supports. Returns true on success
        // and false when there is no host profile or the legacy path fails; the hosted network and
        // vendor-command paths throw on a native error.
        byte* pByte = null;
        bool retVal;
        AthIhvCmd* structAthCmd;
        uint length;
        uint ret;
        _ATH_AP_CONFIG* stApc;
        uint len;
        DCHostProfile hprofile = null;
        NativeWifi.traceSrc.TraceInformation("Pritebex::DCWlan::DCWlanVInterface::StopSoftAP: ");

        retVal = false;

        // softAPSupport must be true before any stop path is tried.
        if (!softAPSupport)
        {
            throw new DCException("Operation mode not supported.");
        }      
        
        // With no host profile, nothing is stopped and false is returned.
        hprofile = GetFirstHostProfile();
        if (hprofile != null)
        {
            if (_win7Support)
            {          
                // With hosted network support, a successful stop returns true without
                // disconnecting.
                ret = m_pAdapter.StopWlanHostedNetwork();
                if (ret != 0)
                {
                    throw new DCException(new StringWlanError(ret));
                }

                retVal = true;
            }
            else if (_ihvExtension)
            {
                // Builds a 240-byte zeroed AthIhvCmd with fixed cmd_mode, cmd_type and cmd_data
                // values and sends it through WlanConfigIHVSettings.
                length = 240;
                pByte = (byte*)Module1.@new(length);

                Module1.memset(pByte, 0, length);
                structAthCmd = (AthIhvCmd*)pByte;
                structAthCmd->cmd_mode = 4;
                structAthCmd->cmd_type = 0;
                structAthCmd->cmd_data = 0;

                ret = m_pAdapter.WlanConfigIHVSettings(pByte, length);
                // The buffer is freed before throwing, so the error path does not leak it.
                if (ret != 0)
                {
                    Module1.delete(pByte);
                    throw new DCException(new StringWlanError(ret));
                }

                // After the vendor command succeeds, the result reflects whether disconnecting the
                // network also succeeded.
                retVal = (0 == m_pAdapter.DisconnectNetwork()) ? true : false;
                Module1.delete(pByte);
            }
            else
            {
                //binary format of ATH OID is different between Vista and XP
                len = 244;
                // Builds a 244-byte zeroed _ATH_AP_CONFIG with AP set to 1 and sends it through
                // WlanSetAthOid with a fixed OID code.
                stApc = (_ATH_AP_CONFIG*)Module1.@new(len);
                Module1.memset(stApc, 0, len);
                stApc->AP = 1;
                // If the OID call fails, no exception is raised: retVal stays false and the buffer
                // is still freed.
                if (m_pAdapter.WlanSetAthOid(0xFFA30001u, (byte*)stApc, len) == 0)
                {
                    retVal = (0 == m_pAdapter.DisconnectNetwork()) ? true : false;
                }
                Module1.delete(stApc);
            }
        }
        // Only the hosted network path and successful disconnects return true.
        return retVal;
    }

    /// <summary>
    /// Get current allowed channels per band
    /// </summary>
    unsafe public DCAllowedChannels GetCurrentBandChannelList(DCAPWirelessBand band)
    {
        // Reads the allowed channel bitmaps from the adapter into a 64-byte buffer and expands the
        // bitmap for the requested band into channel numbers. If the OID query fails, an unfilled
        // DCAllowedChannels is returned.
        int i;
        _ATH_ALLOW_CHN_LIST* pChnList = null;
        int cnt;

        DCAllowedChannels list = null;
        list = new DCAllowedChannels();

        pChnList = null;
        uint cbInMax = 64;
        i = 0;
        cnt = 0;
        int j = 0;

        // The buffer is zeroed, so unfilled fields of _ATH_ALLOW_CHN_LIST read as zero, and it is
        // freed at the end on every path.
        pChnList = (_ATH_ALLOW_CHN_LIST*)Module1.@new(cbInMax);
        Module1.memset(pChnList, 0, cbInMax);

        // A zero return means the buffer holds valid data; any other value skips straight to
        // freeing it.
        if (m_pAdapter.WlanGetOid(0xFFA40002u, (byte*)pChnList, cbInMax) == 0)
        {
        	// The band values are tested one after another but each matches one block at most, so
        	// cnt starts at 0 for whichever block runs.
        	if(band == DCAPWirelessBand.DC_AP_DOT11G || band == DCAPWirelessBand.DC_AP_DOT11NG_HT20)
        	{
        	    list.len = pChnList->channelListLen_g;
        		list.channel = new byte[list.len];	
                    
                    if (pChnList->channelListLen_g > 0)
                    {
                        // Bit i of the 2.4 GHz bitmap stands for channel i. Example: channelList_g
                        // = 0x0842 sets bits 1, 6 and 11, giving channels 1, 6 and 11 with cnt 3.
                        for (i = 0; i < 16; i ++)
                        {
                            if ((pChnList->channelList_g >> i & (uint)1) != 0)
                            {
                                list.channel[cnt] = (byte)i;
                                cnt++;
                            }
                        }
                    }
                
                    // When the counted bits differ from the reported length, len is trimmed to the
                    // count; the array keeps its reported size.
                    if (cnt != pChnList->channelListLen_g)
                    {
                        list.len = cnt;
                    }
            }
            
        	// Same expansion and trimming as the 2.4 GHz block, using the HT40 bitmap and length.
        	if(band == DCAPWirelessBand.DC_AP_DOT11NG_HT40)
        	{
        	    list.len = pChnList->channelListLen_g_ht40;
        		list.channel = new byte[list.len];	
                    
                    if (pChnList->channelListLen_g_ht40 > 0)
                    {
                        for (i = 0; i < 16; i ++)
                        {
                            if ((pChnList->channelList_g_ht40 >> i & (uint)1) != 0)
                            {
                                list.channel[cnt] = (byte)i;
                                cnt++;
                            }
                        }
                    }
                
                    if (cnt != pChnList->channelListLen_g_ht40)
                    {
                        list.len = cnt;
                    }
            }

            // The 5 GHz list is six 32-bit words; len and the array are set only when the reported
            // length is positive, and no trimming follows.
            if (band == DCAPWirelessBand.DC_AP_DOT11A || band == DCAPWirelessBand.DC_AP_DOT11NA_HT20)
            {
                if (pChnList->channelListLen_a > 0)
                {           	
                    list.len = pChnList->channelListLen_a;
                    list.channel = new byte[list.len];
                    // Zero words are skipped whole, so only words with at least one set bit are
                    // scanned bit by bit.
                    for (j = 0; j < 6; j++)
                    {
                        if (pChnList->channelList_a[j] != 0)
                        {
                            for (i = 0; i < 32; i++)
                            {
                                if (((pChnList->channelList_a[j]) >> i & (uint)1) != 0)
                                {
                                    // Bit i of word j gives the start channel plus i plus 32 times
                                    // j. Example: with _11apostJSt 36, word 0 bit 4 is 40 and word
                                    // 1 bit 0 is 68; the sum is cast to a byte.
                                    list.channel[cnt] = (byte)((pChnList->_11apostJSt) + i + j * 32);
                                    cnt++;
                                }
                            }
                        }
                    }
                }
            }
            // HT40 variant of the 5 GHz expansion, offset from _11apostJSt_ht40 instead.
            if (band == DCAPWirelessBand.DC_AP_DOT11NA_HT40)
            {
                if (pChnList->channelListLen_a_ht40 > 0)
                {           	
                    list.len = pChnList->channelListLen_a_ht40;
                    list.channel = new byte[list.len];
                    for (j = 0; j < 6; j++)
                    {
                        if (pChnList->channelList_a_ht40[j] != 0)
                        {
                            for (i = 0; i < 32; i++)
                            {
                                if (((pChnList->channelList_a_ht40[j]) >> i & (uint)1) != 0)
                                {
                                    list.channel[cnt] = (byte)((pChnList->_11apostJSt_ht40) + i + j * 32);
                                    cnt++;
                                }
                            }
                        }
                    }
                }
            }        
        }
        // Freed whether or not the OID query succeeded.
        Module1.delete(pChnList);

        return list;
    }

        /// <summary>
        /// @return 
        ///		true        SoftAP is up and running
        ///     false       SoftAP is down
        /// </summary>
        public bool SoftAPRunning
        {
            get
            {
                // With hosted network support, the adapter is asked directly whether the soft AP
                // is running.
                if (_win7Support)
                {
                    return m_pAdapter.IsSoftAPRunning();
                }
                else
                {
                    // Otherwise the answer is inferred from _mode alone, so it is true only while
                    // the mode is DC_Host.
                    return (mode == DCMode.DC_Host) ? true : false;
                }
            }          
        }

        /// <summary>
        /// Gets or sets ACM control
        /// </summary>
        public bool acmControl
        {
            get
            {
                // Reads the adapter's ACM setting on every call; nothing is cached here.
                return m_pAdapter.IsACMControlOn();
            }

            set
            {
                uint status;

                // A nonzero status from the adapter raises a DCException, and the setting is not
                // changed on this side.
                status = m_pAdapter.EnableACMControl(value);
                if (0 != status)
                {
                    throw new DCException(new StringWlanError(status));
                }
            }
        }

        #endregion
        #region event stuff
        /// <summary>
        /// Standard INotifyPropertyChanged event, raised through OnPropertyChanged with this
        /// instance as the sender.
        /// </summary>
        public virtual event PropertyChangedEventHandler PropertyChanged;
        protected virtual void raise_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The handler is copied to a local first, so a subscriber removed between the null
            // test and the call cannot cause a null invocation.
            PropertyChangedEventHandler eh = PropertyChanged;
            if (null != eh)
                eh(
                    sender,
                    e
                );
        }

        public event DCEventHandler ProcessEvent;
        /// <summary>
        /// Raises ProcessEvent with the same local-copy pattern; nothing is raised when there are
        /// no subscribers.
        /// </summary>
        protected void raise_ProcessEvent(object sender, DCEventArgs e)
        {
            DCEventHandler eh = ProcessEvent;
            if (null != eh)
                eh(
                    sender,
                    e
                );
        }
        /// <summary>
        /// Entry point for property change notifications; it always passes this instance as the
        /// sender.
        /// </summary>
        internal void OnPropertyChanged(string name)
        {
            raise_PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Wraps the event type and description in DCEventArgs and hands them to
        /// _wlanIntfEventHandler on the constructing thread's dispatcher, so handlers run where
        /// that thread expects them.
        /// </summary>
        internal void RaiseDCEvent(DCEventType type, object description)
        {
            DCEventArgs args = new DCEventArgs(type, description);
           
            if (_dispatcher != null)
            {
                // BeginInvoke queues the call without waiting; Send is the highest dispatcher
                // priority, so the event is handled ahead of other queued work on that thread.
                _dispatcher.BeginInvoke(DispatcherPriority.Send, new MyWpfEventHandler(_wlanIntfEventHandler), args);
            }
            else
            {
                // With no dispatcher, the handler runs synchronously on the thread that raised the
                // event.
                _wlanIntfEventHandler(args);
            }
        }

        #endregion
    }
}
