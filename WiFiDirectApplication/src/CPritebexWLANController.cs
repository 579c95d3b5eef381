using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Microsoft.Win32;
using Pritebex.DCWlan;
using System.Threading;
using System.Net.NetworkInformation;

namespace WiFiDirectApplication
{
    /// <summary>
    /// Controller for the single DCWlan adapter. It drives P2P discovery, connects and joins, and
    /// the group-owner role. State goes out as WM_USER-based messages to the log window, as a
    /// device list in shared memory, and as values in the registry. Most DCException failures are
    /// swallowed, so callers see only a false or an unchanged return value.
    /// </summary>
    class CPritebexWLANController
    {
        private const string strShareMemoryName = "SHAREDMEM";
        private const int    WM_USER = 0x400; 
        /// <summary>
        /// Message ids are offsets from WM_USER (0x400). For example, WM_WFD_DIRECT_CONNECT_REQUEST
        /// is 0x400 + 0x81 = 0x481. The receiving window must use the same numbers.
        /// </summary>
        private const int    WM_WFD_DIRECT_CONNECT_REQUEST = WM_USER + 0x81;
        private const int    WM_WFD_SERACH_DEVICES_SUCCESSFUL = WM_USER + 0x84;
        private const int    WM_WFD_POP_NOTGO_CONNECT_DLG = WM_USER + 0x86;
        private const int    WM_WFD_POP_ISGO_CONNECT_DLG = WM_USER + 0x87;
        private const int    WM_WFD_WITH_OTHERPIN_CONNECT_REQUEST = WM_USER + 0x89;       
        private const int    WM_WFD_GET_CURRENT_CONNECTED_DEVICES = WM_USER + 0x90;
        private const int    WM_WFD_JOIN_DIRECT_REQUEST = WM_USER + 0x95;
        private const int    WM_WFD_JOIN_WITHPIN_REQUEST = WM_USER + 0x96;

        /// <summary>
        /// 0x100 is hexadecimal, so this id is 0x500. It is not decimal 100 and does not follow on
        /// from 0x95.
        /// </summary>
        private const int    WM_WFD_SHOW_CONNECTION_SUCCESS_DLG  = WM_USER + 0x100;
        private const int    WM_WFD_SHOW_CONNECTION_FAILED_DLG = WM_USER + 0x101;
        private const int    WM_WFD_SHOW_CONNECTION_OFF_DLG = WM_USER + 0x102;
        private const int    WM_WFD_SHOW_STILL_CONNECTION_INSTRUCTION = WM_USER + 0x113;
        private const int    WM_WFD_SET_STARTLISTEN_TIMER = WM_USER + 0x114;

        private const int    WM_WFD_GENERATE_SSID_PSK_SUCCESSFUL = WM_USER + 0x115;
        private const int    WM_WFD_START_GO = WM_USER + 0x120;
        private const int    WM_WFD_GROUP_REMOVED = WM_USER + 0x121;

        private const int    WM_WFD_WSCIE_CONNECT_SUCCESSFUL = WM_USER + 0x122;
        private const int    WM_WFD_WSCIE_CONNECT_FAILED = WM_USER + 0x123;

        private const int    WM_WFD_DISABLE_MANUAL_BTN_MSG = WM_USER + 0x126;
        private const int    WM_WFD_ENABLE_MANUAL_BTN_MSG = WM_USER + 0x127;
     
        private DCWlanVInterface                            m_wlanInterface;
        private DCP2PVInterface                             m_p2pInf;
        private DCHostVInterface                            m_hostInterface;

        private DCAdaptersManager                           m_adapterMngr;
        private DCAdapter                                   m_adapter;
        private DCP2PConfig                                 m_currentP2PConfiguration;
      
        private CMessageManager                             m_clMessageManager;
      
        public DCEventHandler                               P2PDeviceFoundHandler;
        public DCEventHandler                               P2PDeviceConnectedHandler;
        
        private string                                      m_strConnectRandomPin;
        private string                                      m_strRequestConnDevName;
        private DCP2PConnectionRequest                      m_P2PConnectionRequest;
        private CRegisterManager                            m_clRegisterManager;
        private ReadOnlyObservableCollection<DCP2PDevice>   m_P2PPeers;
        private ReadOnlyObservableCollection<DCDevice>      m_P2PNeighbors;
        private DCP2PDevice                                 m_clRequestConnDevice;
        private CShareMemoryManager                         m_clShareMemory;
        private bool                                        m_bGroupOwner;
        private bool                                        m_bSTADevice;
        private bool                                        m_bSleepOrHibernate;

        /// <summary>
        /// Set while this side is tearing down its own client link so it can answer a peer request.
        /// When the group-removed event arrives with this set, the saved request is replayed.
        /// </summary>
        private bool                                        m_bForSTAConnectRequest; // Judge ConnectAct Button display in some case .
        private bool                                        m_bNoHostProfile;

        /// <summary>
        /// Guard for the request events (client invitation, invitation request, invitation
        /// response). While it is true, new requests are dropped, so only one incoming request is
        /// handled at a time. It is cleared on connect success, connect failure or GO start.
        /// </summary>
        private bool                                        m_bReceiveRequest; // confirm get request just when send request in connectAct .

        private bool                                        m_bConnectStatus; // used to judge the connection status for garbage message box display issue.

        private bool                                        m_bWSCIESearchStatus;   // For multi device search .
        /// <summary>
        /// Serializes writes to m_bReceiveRequest and m_bWPSConnect, which are set both from
        /// adapter event callbacks and from UI calls.
        /// </summary>
        private Mutex                                       m_Mutex;                // just for mutex the WM_MSG handleTask and WSCIEConnectFunc task .
        private bool                                        m_bWSCIEConnect;        // judge the connection is whether caused by NFC connect .
        private bool                                        m_bWPSConnect;       // Add for ConnectActivity logic changed . 

        /// <summary>
        /// Exact model string a peer must report for the NFC auto-join to pick it. The comparison
        /// is case-sensitive.
        /// </summary>
        private readonly string                             m_strBRAVIAModelName = "Sony BRAVIA";

        public CPritebexWLANController()
        {          
            try
            {             
               // Set before the manager is constructed so that the adapters it creates use the
               // supplicant path.
               DCWlanVInterface.wpaSupplicantEnabled = true;        
               // A DCException here leaves m_adapterMngr null. InitializeAdapter then does
               // nothing, and every later call finds its interface null and returns early.
               m_adapterMngr =  new DCAdaptersManager();
            }
            catch (DCException)
            {                
            }
                
          
            m_clMessageManager  = new CMessageManager();

            m_clRegisterManager = new CRegisterManager();

            m_Mutex = new Mutex();      // add for multi devices search .

            if ( null != m_clRegisterManager )
            {
                // Reset the NFC status in the registry at startup so the other window does not
                // read a result left from a previous run.
                m_clRegisterManager.SetWSCIEConnectStatus( RegisterConstant.INVALID );
            }
        }

        internal void InitializeAdapter()
        {
            try
            {

                if (null != m_adapterMngr)
                {

                    // Check for the pritebex AR6003 adapter.
                    if (1 == m_adapterMngr.wlanAdapters.Count)               
                    {
                        // An adapter is bound only when exactly one WLAN adapter is present. With
                        // zero or two or more, m_wlanInterface stays null and P2P is never
                        // enabled.
                        m_adapter = m_adapterMngr.wlanAdapters[0];
                        m_wlanInterface = m_adapter.wlanInterface;                      
                    }
                   
                    if (null != m_wlanInterface)
                    {                  
                        // The handler is subscribed before P2P is enabled so that events raised
                        // during enabling are not missed. ShutDownP2PApp removes it again.
                        m_wlanInterface.ProcessEvent += new DCEventHandler(this.AdapterEventHandler);
                        
                        // Enable P2P mode
                        EnableP2PMode(true);
                    }
                }
            }catch (Exception)
            {
                throw;
            }
        }
            
        /// <summary>
        /// AdapterEventHandler(): callback function to process all wlan events .
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="clEvent"></param>
        private void AdapterEventHandler(Object sender, DCEventArgs clEvent)
        {
            // Holds the comma-joined peer names built by OnP2PDeviceDiscovered.
            string               strFindDevices; 
      
            switch (clEvent.type)
            {
                case DCEventType.DC_Event_ConnectedToNetwork:
                case DCEventType.DC_Event_WPS_DeviceEnrolled:
                    {
                        // Here just for launcher LOGO .
                        if (null != m_clMessageManager)
                        {
                            m_clMessageManager.PostMessageToLogWindow(WM_WFD_SHOW_CONNECTION_SUCCESS_DLG);
                        }

                        // reset the mutex bool when WiFi part connected success
                        // or when we finish the connection from local . so set it when wps connect successful .
                        if ( m_bWPSConnect )
                        {
                            m_bWPSConnect = false;
                        }

                        SetRequsetFlagStatus( false );
                        break;
                    }

                case DCEventType.DC_Event_DisconnectedFromNetwork:
                    {
                        if (null != m_clMessageManager)
                        {
                            m_clMessageManager.PostMessageToLogWindow(WM_WFD_SHOW_CONNECTION_OFF_DLG);
                            m_clMessageManager.PostMessageToLogWindow(WM_WFD_ENABLE_MANUAL_BTN_MSG);
                        }
                                              
                        // Clearing both flags makes JudgeIsConnected false unless this device is
                        // still group owner.
                        m_bConnectStatus = false;
                        m_bSTADevice = false;
                        
                        break;
                    }
                case DCEventType.DC_Event_HostUp: //through this returned event , can check the interface mode is client or GO
                    {
                        break;
                    }
      
                // WLAN interface event  ......
                case DCEventType.DC_Event_Auto_Scan_Complete:
                // These cases share case labels and fall through with no body down to P2PCC_CTX,
                // so all of them are ignored.
                case DCEventType.DC_Event_Auto_Connection_Fail:
                case DCEventType.DCEVENT_TYPE_STA_NETWORK_NOT_FOUND:
                case DCEventType.DC_Event_Authenticating:
                case DCEventType.DC_Event_Associating:
                case DCEventType.DCEVENT_TYPE_STA_RECONNECTING:
                case DCEventType.DCEVENT_TYPE_STA_DETECTED_BEACON_MISS:
                case DCEventType.DCEVENT_TYPE_FORCED_DISCONNECTED:
                case DCEventType.DC_Event_DeviceAuthenticated:
                case DCEventType.DCEVENT_TYPE_AP_STA_REJECTED:
               


                    // AP interface event .
                    // These current events are for AP only ...
                case DCEventType.DCEVENT_TYPE_AP_CONNECTING:
                case DCEventType.DCEVENT_TYPE_AP_CONNECT_FAILED:
                case DCEventType.DCEVENT_TYPE_AP_RECONNECTING:
                case DCEventType.DCEVENT_TYPE_AP_DETECTED_BEACON_MISS:
                case DCEventType.DC_Event_HostDown:
                case DCEventType.DCEVENT_TYPE_P2P_LINK_UP:
                case DCEventType.DCEVENT_TYPE_P2P_LINK_DOWN:


                //----------
                // P2P events . 
                case DCEventType.DCEVENT_TYPE_P2PCC_CTX: // Client connection context
                    {
                        break;
                    }

                case DCEventType.DC_Event_P2P_Connection_FAILURE:
                    {
                        DCP2PVInterface.P2PConnectionResult result;

                        // For this event type, eventObj is assumed to be a P2PConnectionResult.
                        // Any other type would throw InvalidCastException inside the callback.
                        result = (DCP2PVInterface.P2PConnectionResult)clEvent.eventObj;

                        // first process for NFC wsc_cie connection logic
                        // confirm the msg return data is from device info which send by wsc_cie connection .
                        if ( null != m_clMessageManager )
                        {
                            // An NFC-started connect reports its failure through its own message
                            // and registry status instead of the generic dialog. The flag is
                            // cleared so that the next result goes the normal way.
                            if ( m_bWSCIEConnect
                                && null != m_clRegisterManager )  // NFC launche WM_MSG  .
                            {
                                m_clMessageManager.PostMessageToLogWindow(WM_WFD_WSCIE_CONNECT_FAILED);
                                m_clRegisterManager.SetWSCIEConnectStatus( RegisterConstant.CONNECT_FAILED );
                                m_bWSCIEConnect = false ;
                            }
                            else
                            {              
                                 // connect failed .
                                 m_clMessageManager.PostMessageToLogWindow(WM_WFD_SHOW_CONNECTION_FAILED_DLG); 
                            } 
                        }

                        // Release the request guard so that a new incoming request can be handled
                        // after the failure.
                        SetRequsetFlagStatus( false );

                        // A group owner stays connected with its other clients, so only a
                        // non-owner loses its connected state.
                        if ( !m_bGroupOwner )
                        {
                           m_bConnectStatus = false;
                        }
       
                        break;
                    }
      
                case DCEventType.DC_Event_P2P_Connection_Request:
                    {
                        // Ignore further requests while one is already being handled.
                        if (m_bReceiveRequest )
                        {
                            break;
                        }

                        // confirm get request just when send request in connectAct .
                        SetRequsetFlagStatus( true );

                        // Saved for later use. StartWPSPushButtonMode and the group-removed replay
                        // read connMethod from it.
                        m_P2PConnectionRequest = (DCP2PConnectionRequest)clEvent.eventObj;
                           
                        CompareConnectType();

                        break;
                    }
      
                case DCEventType.DC_Event_P2P_Device_Discovered:
                    {
                         // For WSCIE connect logic execute func
                         if ( m_bWSCIEConnect )
                         {
                             m_bWSCIESearchStatus = true;
                             WSCIEConnectFunc();        
                         }

                         // we need to skip the useless err search return .       
                         strFindDevices = OnP2PDeviceDiscovered();
                         if ( null != m_clMessageManager && !String.IsNullOrEmpty(strFindDevices) )
                         {
                             m_clMessageManager.PostMessageToLogWindow(WM_WFD_SERACH_DEVICES_SUCCESSFUL);
                         }
                         break;
                    }

                case DCEventType.DC_Event_P2P_Connection_SUCCESS:
                    {      
                        break;
                    }

                case DCEventType.DCEVENT_TYPE_P2P_GO_NEG_REQUEST_REJECTED:
                case DCEventType.DCEVENT_TYPE_P2P_GO_NEG_REQUEST_TIMEOUT:
                    break;

                case DCEventType.DCEVENT_TYPE_P2P_REVOKE_SEC_CLASS:
                    break;

                case DCEventType.DCEVENT_TYPE_P2P_FIND_TIMEOUT:
                    break;

                case DCEventType.DCEVENT_TYPE_P2PAP_CTX: // Accesspoint context
                    {
                        break;
                    }
                    
                case DCEventType.DC_Event_P2P_GROUP_STARTED_GO:
                    {
                        P2PProfile p2pProfile;

                        // When this side started a WPS connect, the success dialog comes from the
                        // DC_Event_WPS_DeviceEnrolled event instead. That avoids a second dialog.
                        if ( !m_bWPSConnect && null != m_clMessageManager )
                        {
                            m_clMessageManager.PostMessageToLogWindow(WM_WFD_SHOW_CONNECTION_SUCCESS_DLG);
                            SetRequsetFlagStatus( false );
                        }

                        // For this event, eventObj carries the new group's P2PProfile, which
                        // includes its SSID and PSK.
                        p2pProfile = (P2PProfile)clEvent.eventObj;
                      
                        GetSSIDKey( p2pProfile );

                        // Group owner is set before the connect status, so JudgeIsConnected is
                        // true from this point on.
                        m_bGroupOwner = true;

                        // For LOGO : start GO . 
                        if ( null != m_clMessageManager )
                        {
                            m_clMessageManager.PostMessageToLogWindow( WM_WFD_START_GO );
                        }

                        m_bConnectStatus = true;
                        break;
                    }  

                case DCEventType.DC_Event_P2P_GROUP_STARTED_Client:
                    {
                        if ( null != m_clMessageManager )
                        {
                            if ( m_bWSCIEConnect
                                && null != m_clRegisterManager )  // NFC launche WM_MSG  .
                            {
                                m_clMessageManager.PostMessageToLogWindow(WM_WFD_WSCIE_CONNECT_SUCCESSFUL);
                                m_clRegisterManager.SetWSCIEConnectStatus( RegisterConstant.CONNECT_SUCCESSFUL );
                                m_bWSCIEConnect = false ;
                            }
                            else
                            {                              
                                 // connect successfully .
                                 m_clMessageManager.PostMessageToLogWindow(WM_WFD_SHOW_CONNECTION_SUCCESS_DLG);
                            }
                        }

                        // This device is now a client of a peer's group. IsOrNotUseConnectFunc
                        // uses this flag to force a disconnect before any new WPS operation.
                        m_bSTADevice = true;

                        if ( null!= m_clRegisterManager && null != m_clMessageManager)
                        {
                            // A client does not own a group, so the manual button is disabled and
                            // the SSID and key stored by an earlier GO session are removed from
                            // the registry.
                            m_clMessageManager.PostMessageToLogWindow(WM_WFD_DISABLE_MANUAL_BTN_MSG);

                            m_clRegisterManager.DeleteSSIDKeyValue();
                        }

                        SetRequsetFlagStatus( false );

                        m_bConnectStatus = true;                     
                      
                        break;
                    }  

                case DCEventType.DC_Event_P2P_GROUP_REMOVED:
                    {
                        // Entered when DisconnectAllDevices was called to answer a peer request.
                        // The saved request is now replayed with its own method: push button goes
                        // to ResponseConnectDirect, keypad or registrar PIN goes to a PIN connect.
                        // The flag is cleared first so the replay runs only once.
                        if ( m_bForSTAConnectRequest )
                        {
                            SetSTARequestStatus( false );     // Add this because of DisconnectAllDevices();
                                                          // in ConnectDirect will raise this event .
                            if ( m_P2PConnectionRequest.connMethod.Equals( DCP2PDevicePasswordType.PBC))
                            {
                                ResponseConnectDirect();
                            }
                            else if ( m_P2PConnectionRequest.connMethod.Equals(DCP2PDevicePasswordType.Registra)
                                || m_P2PConnectionRequest.connMethod.Equals( DCP2PDevicePasswordType.User)
                                )
                            {
                                if ( null != m_clRegisterManager )
                                {

                                    // get the peer devname from register and connect with user generate pin.
                                    ConnectPeerUsingPeerPin(m_clRegisterManager.GetRequsetDeviceName(), m_clRegisterManager.GetConnectPinCode());                              
                                }
                            }
                           
                        }

                        // Any group stop resets all three role flags, whether or not a replay just
                        // started.
                        m_bSTADevice = false;
                        m_bConnectStatus = false;
                        m_bGroupOwner = false;

                        if ( null != m_clMessageManager )
                        {
                            m_clMessageManager.PostMessageToLogWindow(WM_WFD_GROUP_REMOVED);
                            m_clMessageManager.PostMessageToLogWindow(WM_WFD_ENABLE_MANUAL_BTN_MSG);
                        }

                        break;
                    }  

                case DCEventType.DC_Event_P2P_PROV_DISC_SHOW_PIN:
                    {
                        break;
                    } 

                case DCEventType.DCEVENT_TYPE_P2P_PROV_DISC_SHOW_PIN_RESP:
                    {
                        // This event is used for remote control to the peer device...
                        break;
                    }   

                case DCEventType.DC_Event_P2P_PROV_DISC_PBC_RESP:
                    {
                       // This event is used to create PBC process ...or start a user provided pin connecting process
                        break;
                    }

                case DCEventType.DC_Event_P2P_PROV_DISC_PBC_REQ:
                    {
                       // This event  potentially used for auto GO request 
                        break;
                    }
                
                case DCEventType.DCEVENT_TYPE_P2P_PROV_DISC_FAILURE:
                    break;

                case DCEventType.DC_Event_P2P_INVITATION_RESULT:
                    {                 
                        break;
                    }   

                case DCEventType.DC_Event_P2P_INVITATION_RECEIVED:
                    {
                        if ( m_bReceiveRequest )
                        {
                            break;
                        }

                        // confirm get request just when send request in connectAct .
                        SetRequsetFlagStatus( true );

                        m_P2PConnectionRequest = (DCP2PConnectionRequest)clEvent.eventObj;
                           
                        // The request is saved and the guard stays set even when there is no P2P
                        // interface to resolve the peer.
                        if (null == m_p2pInf)
                        {
                            break;
                        }

                        // An unknown peer address gives an empty name. The empty name is still
                        // written to the registry and the join prompt is still posted.
                        DCP2PDevice peerDevice = m_p2pInf.GetPeerInfo(m_P2PConnectionRequest.deviceAddr);
                       
                        if ( null != peerDevice )
                        {
                            m_strRequestConnDevName = peerDevice.name;
                        }
                        else
                        {
                            m_strRequestConnDevName = "";
                        }

                        if ( null != m_clRegisterManager && null != m_clMessageManager)
                        {
                            m_clRegisterManager.WriteRequsetDevNameToReg( m_strRequestConnDevName );
                            m_clMessageManager.PostMessageToLogWindow( WM_WFD_JOIN_DIRECT_REQUEST );    
                        }

                        break;
                    }
                case DCEventType.DCEVENT_TYPE_P2P_INVITATION_RESPONSE_RX:
                    {
                        if ( m_bReceiveRequest )
                        {
                            break;
                        }

                        // confirm get request just when send request in connectAct .
                        SetRequsetFlagStatus( true );


                        m_P2PConnectionRequest = (DCP2PConnectionRequest)clEvent.eventObj;

                        if (null == m_p2pInf)
                        {
                            break;
                        }
                        // Unlike the invitation request case, a lookup failure here is swallowed.
                        // The request guard stays set until a later connect result clears it.
                        try
                        {
                            DCP2PDevice peerDevice = m_p2pInf.GetPeerInfo(m_P2PConnectionRequest.deviceAddr);

                            if ( null != peerDevice )
                            {
                                m_strRequestConnDevName = peerDevice.name;
                            }
                            else
                            {
                                m_strRequestConnDevName = "";
                            }
                        
                            if ( null != m_clRegisterManager && null != m_clMessageManager)
                            {
                                m_clRegisterManager.WriteRequsetDevNameToReg( m_strRequestConnDevName );
                                m_clMessageManager.PostMessageToLogWindow( WM_WFD_JOIN_WITHPIN_REQUEST );
                            }
                        }
                        catch (DCException){}

                        break;
                    }

                case DCEventType.DC_Event_DeviceLeft:  
                    {
                                                                       
                        if ( null != m_clMessageManager )
                        {
                            m_clMessageManager.PostMessageToLogWindow(WM_WFD_SHOW_STILL_CONNECTION_INSTRUCTION);
                        }

                        // Only a client of this group has left, so the group is still up and the
                        // state stays connected.
                        m_bConnectStatus = true;

                        break;
                    } 

                // New event
                case DCEventType.DCEVENT_TYPE_DRIVER_INIT_SUCCESS:
                    break;

                default:
                    {
                        break;
                    }

            }
        }
         
        public void Run()
        {
            // Initialize the Pritebex adapter
           InitializeAdapter();            
        }

        /// <summary>
        /// EnableP2PMode(bool bEnable)
        /// This function used to enable or disable P2P driver
        /// </summary>
        /// <param name="bEnable">true: for enable p2p, false: for disable p2P </param>
        private bool EnableP2PMode(bool bEnable)
        {
            // Returns true only when the adapter hands back a P2P interface.
            bool   bRet = false;
            if (null != m_wlanInterface)
            {                  
                DCHostProfile hostProfile = GetHostProfile();

                if (null != hostProfile)
                {                      

                    // The same call is used to disable P2P (see DisableP2pMode). On success the
                    // returned interface replaces m_p2pInf.
                    m_p2pInf = m_wlanInterface.EnableP2PMode(bEnable, hostProfile.p2pSettings);
                   

                    if (null != m_p2pInf)
                    {                      
                        m_currentP2PConfiguration = hostProfile.p2pSettings;
                        m_hostInterface = m_wlanInterface.hostInterface;

                        // This runs only when GetHostProfile had to build a default profile. GO
                        // intent is set to 6 on the 0–15 Wi-Fi Direct scale, DHCP is turned on and
                        // ICS off, and the profile is then pushed to the adapter and saved.
                        if(m_bNoHostProfile && hostProfile.p2pSettings != null)
                        {
                            hostProfile.p2pSettings.go_intent = 6; // LOGO test modify
                            hostProfile.enableDHCP = true;
                            hostProfile.enableICS = false;

                            UpdateP2PConfig(hostProfile.p2pSettings);
                            SaveHostProfile(hostProfile);
                        }
                        
                        bRet = true;
                    }
                }     
            }

            return bRet;
        }

        /// <summary>
        /// StartDiscovery: start to search nearby devices .
        /// </summary>
        /// <returns>true: success, false: failed</returns>
        public bool StartDiscovery()
        {
            bool bRetVal = false;
                
            try
            {             
                if (null != m_p2pInf)
                {
                    // Publishes the current neighbours to shared memory before the scan starts.
                    // This also creates the shared memory on first use.
                    GetCurrentConnectedDevices();

                    // 300 is the timeout in seconds, which is 5 minutes.
                    m_p2pInf.StartDiscovery(
                          300,
                          // 5 minutes .
                          DCP2PVInterface.P2PDiscoveryType.Full
                          );
            
                    bRetVal = true;
                }
            }              
            catch (DCException)
            {       
            }
            return  bRetVal;
        }

        /// <summary>
        /// ConnectPeerUsingPeerPin()
        /// </summary>      
        /// <param name="strDevName"></param>
        /// <param name="strPin"></param>
        /// <returns>true: success, false: failed</returns>
        public bool ConnectPeerUsingPeerPin(string strDevName, string strPin)
        {
            bool   bRtn = false;      
            try
            {
                if (null != m_p2pInf && null != m_P2PPeers)
                {
                   // Peers are matched by display name and the first match wins. Two peers with
                   // the same name cannot be told apart.
                   foreach ( DCP2PDevice p2pDevice in m_P2PPeers)
                   {

                       if ( p2pDevice.name == strDevName )
                       {
                              m_p2pInf.ConnectPeerUsingPeerPin(p2pDevice, strPin);                          
                               bRtn = true;
                               break;                           
                       }
                   }
                }
            }
            catch(DCException)
            {            
            }

            return bRtn;
        }
      
        /// <summary>
        /// 
        /// OnP2PDeviceDiscovered()
        /// 
        /// This function will be invoked when matched device is found.
        /// 
        /// </summary>
        private string OnP2PDeviceDiscovered()
        {
            // The peers collection is fetched once and kept. It is read-only and observable, so
            // later reads see updates. This throws if m_p2pInf is null.
            if (null == m_P2PPeers)
            {
                m_P2PPeers = m_p2pInf.peers;
            }

            string strFindDevName = string.Empty;

            // Dump prevent : when m_P2PPeers count > 0 : found the adding event occured . so i add the CheckDevice Empty  
            if (m_P2PPeers.Count > 0)
            {
                foreach (DCP2PDevice p2pDevice in m_P2PPeers)
                {                   
                       // Every name gets a trailing comma. For example, peers A and B give "A,B,".
                       // The reader has to allow for the last empty entry.
                       strFindDevName = strFindDevName + p2pDevice.name + ",";
                }                    
            }

            // Nothing is written before GetCurrentConnectedDevices has created the shared memory.
            if ( null != m_clShareMemory && !string.IsNullOrEmpty(strFindDevName) )
            {
                m_clShareMemory.WriteToShareMemory(strFindDevName);
            }

            return strFindDevName;

        }

        /// <summary>
        /// DisconnectAllDevices(): this API not just for Device only , for user's command .
        /// 
        /// For LAUNCHER logo: this API used for garbage devices kicker!
        /// </summary>
        public void DisconnectAllDevices()
        {
            // Disconnect failures are ignored, so callers go on with the next step whatever the
            // link state is.
            try
            {
                 if (null != m_hostInterface)
                 {
                    m_hostInterface.DisconnectNetwork();
                 }
             }
             catch (DCException)
             {               
             }
         }

        /// <summary>
        /// ConnectDeviceDirect: using push button way .
        /// </summary>
        /// <param name="strDeviceName">peer's device name</param>
        /// <returns>true: success, false: failed </returns>
        public bool ConnectDeviceDirect(string strDeviceName)
        {
            bool    bRtn = false;

            try
            {
                // Discovery is stopped before connecting. The connect is only started here, and
                // its result arrives later as an event.
                StopDiscovery();

                if (null != m_p2pInf && null != m_P2PPeers)
                {
                    foreach ( DCP2PDevice p2pDevice in m_P2PPeers )
                    {    
                        if ( p2pDevice.name == strDeviceName )
                        {
                            m_p2pInf.ConnectPeer(p2pDevice);

                            bRtn = true;
                            break;
                        }
                    }
                }
            }
            catch (DCException)
            {
            }

            return bRtn;
        }

        /// <summary>
        /// CheckDeviceGO: check the ssid is GO or not .
        /// </summary>
        /// <param name="strDeviceName"></param>
        /// <returns></returns>
        public bool CheckDeviceGO(string strDeviceName)
        {
            bool    bRetVal = false;
            bool    bHitFlag = false;
            
            // Nothing is posted when there is no P2P interface or peer list. Otherwise exactly one
            // of the two dialog messages is posted, and a missing name counts as not GO.
            if (null != m_p2pInf && null != m_P2PPeers)
            {
                foreach (DCP2PDevice device in m_P2PPeers)
                {
                    if (device.name == strDeviceName)
                    {
                        bHitFlag = true;
                        
                        if (device.isNetworkHost)
                        {    
                            // m_clMessageManager is used here without a null check.
                            m_clMessageManager.PostMessageToLogWindow(WM_WFD_POP_ISGO_CONNECT_DLG);
                           
                            bRetVal = true;
                        }
                        else
                        {
                            m_clMessageManager.PostMessageToLogWindow(WM_WFD_POP_NOTGO_CONNECT_DLG);
                        }

                        break;
                    }
                }
                
                // if not found matched device . 
                if (!bHitFlag)
                {
                    m_clMessageManager.PostMessageToLogWindow(WM_WFD_POP_NOTGO_CONNECT_DLG);
                }
            }

            return bRetVal;        
        }


        /// <summary>
        /// GenerateRamdomPinCode
        /// 
        /// Below is the user guide : pdf ..
        /// If the pin is not supplied by the user, it's generated automatically and and can be retrieved
        ///    with this function.
        ///    Only valid for DCP2P_DEV_PASS_ID_KEYPAD or DCP2P_DEV_PASS_ID_DISPLAY
        /// 
        /// </summary>
        /// <param name="strDeviceName">peer name</param>
        /// <returns>the pin code</returns>
        public string GenerateRamdomPinCode(string strDeviceName)
        {            
            try
            {
                // If no peer matches or the call throws, the PIN from the previous call is
                // returned. Before any call it is null.
                StopDiscovery();

                if ( null != m_p2pInf && null != m_P2PPeers )
                {

                    foreach ( DCP2PDevice dcP2PDevice in m_P2PPeers )
                    {
                        if (dcP2PDevice.name == strDeviceName)
                        {
                            m_strConnectRandomPin = m_p2pInf.ConnectPeerUsingRandomPin(dcP2PDevice);

                            break;
                        }
                    }
               }
            }
            catch (DCException )
            {              
            }

           return m_strConnectRandomPin;
        }

        private  void CompareConnectType()
        {
            if (null != m_p2pInf)
            {
                // Resolves the request's MAC address to a peer. If the peer is unknown, nothing is
                // posted and the request guard stays set.
                m_clRequestConnDevice = m_p2pInf.GetPeerInfo(m_P2PConnectionRequest.deviceAddr);
     
                if (null != m_clRequestConnDevice)
                {
                    m_strRequestConnDevName = m_clRequestConnDevice.name;

                    if ( null != m_clRegisterManager )
                    {
                        m_clRegisterManager.WriteRequsetDevNameToReg( m_strRequestConnDevName );
                    }

                    // A push-button request and a PIN request post different prompts. Any other
                    // method posts nothing.
                    if (m_P2PConnectionRequest.connMethod.Equals(DCP2PDevicePasswordType.PBC))
                    {
                         if (null != m_clMessageManager)
                         {
                             m_clMessageManager.PostMessageToLogWindow(WM_WFD_DIRECT_CONNECT_REQUEST);
                         }
                    }
                    else if (m_P2PConnectionRequest.connMethod.Equals(DCP2PDevicePasswordType.Registra)
                                || m_P2PConnectionRequest.connMethod.Equals(DCP2PDevicePasswordType.User))
                    {
                        if (null != m_clMessageManager)
                        {
                            m_clMessageManager.PostMessageToLogWindow(WM_WFD_WITH_OTHERPIN_CONNECT_REQUEST);
                        }
                    }
                }
            }
        }

        public void GetCurrentConnectedDevices()
        {
            if (null != m_hostInterface)
            {
                // Cached on first use, just like m_P2PPeers.
                if (null == m_P2PNeighbors)
                {
                    m_P2PNeighbors = m_hostInterface.neighbors;
                }

                String strConnDevName = string.Empty;

                if (null != m_P2PNeighbors && 0 < m_P2PNeighbors.Count)
                {
                    foreach(DCDevice device in m_P2PNeighbors)
                    {
                        // Neighbours without a name are left out of the list.
                        if (!String.IsNullOrEmpty(device.name))
                        {
                            strConnDevName = strConnDevName + device.name + ",";
                        }
                    }
                }

                // Add for NFC connection , the dir may not create yet...
                if ( null == m_clShareMemory )
                {
                    // WM_USER is passed to the shared-memory manager as its second argument.
                    m_clShareMemory = new CShareMemoryManager( strShareMemoryName, WM_USER );
                }

                if (!string.IsNullOrEmpty(strConnDevName))
                {
                    m_clShareMemory.WriteToShareMemory(strConnDevName);

                    m_clMessageManager.PostMessageToLogWindow(WM_WFD_GET_CURRENT_CONNECTED_DEVICES);
                }
            }
        }

        /// <summary>
        /// StartWPSPushButtonMode:  used for wps connection with PBC way
        /// </summary>
        public void StartWPSPushButtonMode()
        {
            if ( null != m_hostInterface )
            {
                try
                {

                    // Push button is started only if the last saved request asked for it. A null
                    // saved request throws, and that exception is caught and ignored.
                    if ( m_P2PConnectionRequest.connMethod.Equals( DCP2PDevicePasswordType.PBC ) )
                    {
                        m_hostInterface.StartWPSPushButtonMode();
                    }
                }
                catch ( System.Exception )
                {
                    
                }
            }
        }

        /// <summary>
        /// using other device wps pin connect local .
        /// </summary>
        /// <param name="strPin"></param>
        public void StartWPSPinMode( string strPin )
        {
            try
            {
                if ( null != m_p2pInf && null != m_P2PPeers && null != m_hostInterface )
                {
                    m_hostInterface.StartWPSPinMode( strPin );
                }
            }
            catch ( DCException )
            {
              
            }
        }

        /// <summary>
        /// change GO Value: just for LOGO adaptation.
        /// </summary>
        /// <param name="iGOValue"></param>
        public void ChangeGOValue(int iGOValue)
        {
            DCHostProfile hostProfile = GetHostProfile();

             // Same settings change as the default-profile path in EnableP2PMode. The adapter
             // config is updated first and the profile is saved afterwards.
             if ( null != hostProfile && null != hostProfile.p2pSettings )
             {
                hostProfile.p2pSettings.go_intent = iGOValue;
                hostProfile.enableDHCP = true;
                hostProfile.enableICS = false;

                UpdateP2PConfig(hostProfile.p2pSettings);
                SaveHostProfile(hostProfile);
            }
        }

        /// <summary>
        /// UpdateP2PConfig(DCP2PConfig p2pConfig)
        /// 
        /// This function used to update the P2P configuration on adapter
        /// </summary>
        /// <param name="p2pConfig">The representation of P2P config</param>
        public void UpdateP2PConfig(DCP2PConfig p2pConfig)
        {
            try
            {                
                if (null != p2pConfig)
                {

                       // The local copy is updated even when there is no P2P interface to push the
                       // config to.
                       m_currentP2PConfiguration = p2pConfig;

                       if ( null != m_p2pInf )
                       {
                            m_p2pInf.P2PConfigUpdate(p2pConfig);
                       }
                }
            }           
            catch (System.Exception)
            {
                
            }
            
        }

        /// <summary>
        /// GetHostProfile()
        /// This function used to fetch the host profile ,and Here we predefined one profile ...
        /// </summary>
        /// <returns></returns>
        private DCHostProfile GetHostProfile()
        {
            DCHostProfile dcHostProfile = null;

            if (null != m_wlanInterface)
            {                  

                // When the adapter has no profile, a default is built and saved. m_bNoHostProfile
                // is set so EnableP2PMode applies its own P2P settings.
                dcHostProfile = m_wlanInterface.GetFirstHostProfile();

                if ((null == dcHostProfile))
                {
                    m_bNoHostProfile = true;

                    dcHostProfile = new DCHostProfile();

                    dcHostProfile.autoConnect = false;
                    dcHostProfile.networkType = DCNetworkType.DC_AdHoc;
                    dcHostProfile.hostapBand = DCAPWirelessBand.DC_AP_DOT11G;
                    dcHostProfile.hostChannel = 1;
                    dcHostProfile.hostpreamble = DCPreamble.DC_LONG_SHORT_Preamble;
                    dcHostProfile.hostBeaconInterval = 100;
                    dcHostProfile.hostDTIM = 1;
                    dcHostProfile.hostKeyindex = 1;
                    dcHostProfile.authentication = DCAuthMethod.DC_Auth_Open;
                    dcHostProfile.encryption = DCEncryptionMethod.DC_Encrypt_None;
                    // SSID and P2P device name both follow the machine name, trimmed. An existing
                    // profile is saved again only when the stored name differs.
                    dcHostProfile.ssid = System.Environment.MachineName.Trim();
                    if (dcHostProfile.p2pSettings.devName != System.Environment.MachineName.Trim())
                    {
                        dcHostProfile.p2pSettings.devName = System.Environment.MachineName.Trim();

                        SaveHostProfile(dcHostProfile);
                    }
                    else
                    {
                        SaveHostProfile(dcHostProfile);
                    }
                }
                 else if (dcHostProfile.p2pSettings.devName != System.Environment.MachineName.Trim())
                 {
                    dcHostProfile.p2pSettings.devName = System.Environment.MachineName.Trim();

                    SaveHostProfile(dcHostProfile);
                 }
            }

            return dcHostProfile;
        }

        /// <summary>
        /// SaveHostProfile(DCHostProfile clProfile)
        ///  
        /// This is a protected function to save a host profile. com lib need it .
        /// </summary>
        /// <param name="clProfile">the host profile</param>
        private void SaveHostProfile(DCHostProfile clProfile)
        {
            if ((null != m_wlanInterface) && (null != clProfile))
            {
                try
                {
                    // Delete first and then create, because a profile cannot be created twice
                    // under the same name. A failed delete, such as for a profile that does not
                    // exist, is ignored.
                    m_wlanInterface.DeleteProfile(clProfile.profileName);
                }
                catch
                {
                }
                try
                {

                    // The profile is stored as temporary.
                    clProfile.userType = DCProfileUserType.DC_Temp;

                    // here is for LOGO , whose the dhcp subnet NOT send by DHCP server software:
                    // so i just setting for forcing subnet .
                    if ( clProfile.dhcpSettings.autoIPAddress && !clProfile.enableICS )
                    {
                        clProfile.dhcpSettings.subnet = CCommonUtility.GenSubNetFromProcessorID();
                    }

                    m_wlanInterface.CreateProfile(clProfile);
                }
                catch (System.Exception)
                {

                }
            }
        }
      
        /// <summary>
        /// GetSSIDKey
        /// This function used to get encrypted ssid and encrypted psk when got-gp .
        /// </summary>
        /// <param name="clP2PProfile"></param>
        private void GetSSIDKey(P2PProfile clP2PProfile)
        {
            try
            {
                string strSSID = clP2PProfile.ssid;
                               
                // Written when this side is group owner or client of a group.
                if ((m_hostInterface != null) && (m_hostInterface.p2pMode == DCMode.DC_P2P_GO || m_hostInterface.p2pMode == DCMode.DC_P2P_Client))
                {
                    string strPsk = clP2PProfile.psk;

                    if ( null!= m_clRegisterManager )
                    {
                        // The SSID and PSK are stored in the registry for the other window to
                        // read. They are removed again when this device becomes a client.
                        m_clRegisterManager.WriteSSIDToReg(strSSID);
                        m_clRegisterManager.WriteKeyToReg(strPsk);

                        if (null != m_clMessageManager)
                        {
                             m_clMessageManager.PostMessageToLogWindow(WM_WFD_GENERATE_SSID_PSK_SUCCESSFUL);
                        }
                    }
                }
            }
            catch (System.Exception)
            {

            }
        }
           
        /// <summary>
        /// Used to generate new group form current device 
        /// </summary>
     public void StartNewGroup()
     {
         try
         {
             //check to see if the device is already GO before attempting to start new group
             if ((null != m_hostInterface) && (null!= m_p2pInf))
             {
                 // In client mode the existing link is dropped before the new group starts. Other
                 // modes do nothing.
                 if (DCMode.DC_P2P_GO == m_hostInterface.p2pMode)
                 {
                     m_p2pInf.StopDiscovery();
                     m_p2pInf.StartNewGroup( false );                   
                 }
                 else if (DCMode.DC_P2P_Client == m_hostInterface.p2pMode)
                 {
                     // start this as client
                     DisconnectAllDevices();
                     m_p2pInf.StopDiscovery();
                     m_p2pInf.StartNewGroup( false );
                 }
             }
         }
         catch (System.Exception)
         {
             
         }
     }

        public void StopDiscovery()
        {
            if (null != m_p2pInf)
            {
                m_p2pInf.StopDiscovery();    
            }
        }

        public void StartListen()
        {
            try
            {
                if ( null != m_p2pInf )
                {
                    m_p2pInf.StopDiscovery();
                    m_p2pInf.StartListen();
                }  
            }
            catch ( System.Exception )
            {
                
            }                  
        }

        public void SetPowerModule(bool bPowerStatus)
        {
            m_bSleepOrHibernate = bPowerStatus;
        }

        public bool GetPowerModule()
        {
            return m_bSleepOrHibernate;
        }


        /// <summary>
        /// JoinGroupDirect(): join the exist go with wps push button way  .
        /// </summary>
        /// <param name="strDeviceName">peer's deviceName</param>
        /// <returns>true: icon success, false: failed</returns>
        public bool JoinGroupDirect(string strDeviceName)
        {
            // Any existing link is dropped before the join, because this device cannot stay in one
            // group while joining another.
            DisconnectAllDevices();

            StopDiscovery();

            bool    bRtn = false;

            try
            {
                if (null != m_p2pInf && null != m_P2PPeers)
                {
                    foreach (DCP2PDevice p2pDevice in m_P2PPeers)
                    {
                         if (p2pDevice.name == strDeviceName)
                         {
                             m_p2pInf.JoinPeerGroup(p2pDevice);

                             bRtn = true;
                             break;
                         }
                    }
                }
            }
            catch (DCException)
            {
            }

            return bRtn;
        }

        /// <summary>
        /// GenerateGroupRamdomPinCode
        /// JoinGroupit
        /// </summary>
        /// <param name="strDeviceName"></param>
        /// <returns></returns>
        public string GenerateGroupRamdomPinCode(string strDeviceName)
        {            
            // If no peer matches, the previous PIN is returned, after discovery has been stopped
            // and the link dropped anyway.
            StopDiscovery();

            DisconnectAllDevices();

            try
            {
                if ( null != m_p2pInf  && null != m_P2PPeers)
                {                    
                    foreach (DCP2PDevice dcP2PDevice in m_P2PPeers)
                    {
                       if (dcP2PDevice.name == strDeviceName)
                       {
                            m_strConnectRandomPin = m_p2pInf.JoinPeerGroupUsingRandomPin(dcP2PDevice);

                            break;
                       }
                   }
               }
            }
            catch (DCException )
            {              
            }

           return m_strConnectRandomPin;
        }

        /// <summary>
        /// When the requset connection use push button  . we call this API 
        /// </summary>
        public void ResponseConnectDirect()
        {
            try
            {

                StopDiscovery();

                if ( null != m_P2PPeers)
                {
                    foreach (DCP2PDevice dcP2PDevice in m_P2PPeers)
                    {
                        // judge the MAC address .
                        if ( dcP2PDevice.Address.ToString() == m_P2PConnectionRequest.deviceAddr.ToString() )
                        {
                            m_clRequestConnDevice = dcP2PDevice;

                            if (null == m_p2pInf)
                            {
                                break;
                            }

                            m_p2pInf.ConnectPeer(m_clRequestConnDevice);

                            break;
                        } 
                    }
                }
            }
            catch (System.Exception )
            {
                
            }

        }

        /// <summary>
        /// SetRequsetFlagStatus( bool bReceiveRequest)
        /// For mutex the REQUEST event handle function . After this API be invoked.
        /// </summary>
        /// <param name="bReceiveRequest">true when get request ,false when request finished or limited time expired. </param>
        public void SetRequsetFlagStatus( bool bReceiveRequest )
        {
            // If the mutex were ever null, the flag would silently stay unchanged.
            if ( null != m_Mutex )
            {
                // it can be replaced by lock ..
                m_Mutex.WaitOne();

                m_bReceiveRequest = bReceiveRequest;

                m_Mutex.ReleaseMutex();
            
            }   
        }

        /// <summary>
        /// Used for cancel current connecting process .
        /// </summary>
        public void CancelCurrentConnecting()
        {
            if ( null != m_p2pInf )
            {
                try
                {
                    m_p2pInf.CancelConnecting();
                }
                catch (System.Exception)
	            {
		           
	            }
              
            }
        }

        /// <summary>
        /// For Activity Status diaplay because of wps connection will break the old wifidirect connection .
        /// </summary>
        /// <param name="bSTARequestStatus"></param>
        public void SetSTARequestStatus( bool bSTARequestStatus )
        {
            m_bForSTAConnectRequest = bSTARequestStatus;
        }

        public bool GetSTARequestStatus()
        {
            return m_bForSTAConnectRequest;
        }

        /// <summary>
        /// JudgeIsConnected():  Judge Both GO & Client mode
        /// </summary>
        /// <returns>true when GO or connected from client</returns>
        public bool JudgeIsConnected()
        {
            bool   bHasConnected = false;
            
            // Either flag counts as connected. Both are cleared only by the disconnect and
            // group-stop events, so a peer that vanishes without an event still leaves this true.
            if ( m_bGroupOwner || m_bConnectStatus ) // false when reboot the device ,not vaild when client shuiwn down ..
            {
                bHasConnected = true;
            }
            return bHasConnected;
        }

        /// <summary>
        /// IsOrNotUseConnectFunc(): Call By Connect Button of MainWindow .
        /// </summary>
        /// <returns>true : do something , false : do nothing </returns>
        public bool IsOrNotUseConnectFunc()
        {
            bool    bCanBeUsed = true; 
            
            // Its client view , and user click connect button , disable it to connect device we want . 
            // because of this device is connect to other device .
            // to prevent wifi hang bug , we need to disconnect before any wps operation .
            if ( m_bSTADevice )
            {  
              SetSTARequestStatus(true);
              bCanBeUsed = false;
              DisconnectAllDevices(); // Disconnect by our side .. in case hang bug from the view of peer side 
            }

            return  bCanBeUsed ;
        }


        /// <summary>
        /// DisableP2pMode: Disable P2P driver . here it is used when close the application app is running.
        /// </summary>
        private void DisableP2pMode()
        {
            if (null != m_wlanInterface)
            {           
                DCHostProfile hostProfile = GetHostProfile();
                if ( null != hostProfile )
                {
                    // Called with false, this disables P2P. Whatever comes back overwrites
                    // m_p2pInf, and ShutDownP2PApp then sets it to null.
                    m_p2pInf = m_wlanInterface.EnableP2PMode( false, hostProfile.p2pSettings );                          
                }
            }
        }

        public void ShutDownP2PApp()
        {
            // Order matters here. Discovery and links are stopped while the interfaces still
            // exist, P2P is disabled next, and only then is the event handler removed and the
            // interface disposed.
            StopDiscovery();           
            DisconnectAllDevices();

            DisableP2pMode();

            if ( m_clRegisterManager != null )
            {          
                m_clRegisterManager.SetWSCIEConnectStatus( RegisterConstant.INVALID );  
            }
          
            if ( null != m_clShareMemory )
            {
                m_clShareMemory.CloseShareMemoryFile();
            }

            m_hostInterface = null;

            m_p2pInf = null;         
          
            if ( null != m_wlanInterface )
            {
                m_wlanInterface.ProcessEvent -= this.AdapterEventHandler;
                m_wlanInterface.Dispose();
                m_wlanInterface = null;
            }      
        }

        /// <summary>
        /// SetWSCIEConnectFlag(bool bWSCIEConnect): for NFC LOGO ...
        /// </summary>
        /// <param name="bWSCIEConnect"></param>
        public void SetWSCIEConnectFlag(bool bWSCIEConnect)
        {
            m_bWSCIEConnect = bWSCIEConnect;
        }

        /// <summary>
        /// GetWSCIEConnectFlag(): also for NFC LOGO ..
        /// </summary>
        /// <returns></returns>
        public bool GetWSCIEConnectFlag()
        {
            return  m_bWSCIEConnect ;
        }
           
        /// <summary>
        /// Here is for NFC LOGO Only: some action when WSCIE connect want to connect with WiFi direct connection.
        /// </summary>
        public  void WSCIEConnectFunc()
        {
            bool   bJoinedGroupOwner = false;

            // This throws if m_p2pInf is null while the peer list has not been cached.
            if ( null == m_P2PPeers )
            {
                m_P2PPeers = m_p2pInf.peers;
            }
          
            // Dump prevent : when m_P2PPeers count > 0 : found the adding event occured . so i add the CheckDevice Empty  
            if (m_P2PPeers.Count > 0)
            {
                foreach (DCP2PDevice p2pDevice in m_P2PPeers)
                {
                    if ( m_strBRAVIAModelName == p2pDevice.model )  // find BRAVIA type and check whether it is a GO 
                                                                   // true means it's GO , so to connect . 
                    {
                        // CheckDeviceGO also posts a GO or not-GO dialog message for each matching
                        // BRAVIA device.
                        if ( CheckDeviceGO( p2pDevice.name ) && null != m_p2pInf )
                        {
                            bJoinedGroupOwner = true;

                            m_p2pInf.JoinPeerGroup(p2pDevice);     
                            break;
                        }
                    }

                }
            }

            // A search that finds no BRAVIA group owner ends the NFC attempt at once. Because this
            // runs on every device-found event, the first peer that is not a TV already ends the
            // attempt.
            if ( !bJoinedGroupOwner && null != m_clMessageManager && null != m_clRegisterManager )
            {
                m_clMessageManager.PostMessageToLogWindow( WM_WFD_WSCIE_CONNECT_FAILED );
                m_clRegisterManager.SetWSCIEConnectStatus( RegisterConstant.CONNECT_FAILED );
                m_bWSCIEConnect = false;
            }            
        }

        public bool GetWSCIESearchStatus()
        {
            return m_bWSCIESearchStatus;
        }

        /// <summary>
        /// For NFC scan avoid duplication message .
        /// </summary>
        /// <param name="bWSCIESearchStatus"></param>
        public void SetWSCIESearchStatus( bool bWSCIESearchStatus )
        {
            m_bWSCIESearchStatus = bWSCIESearchStatus;
        }

        // For LOGO ManualActivity .
        public void WPSPushButtonModeFunction()
        {
            if ( null != m_hostInterface )
            {
                // When already group owner, a new group is started before WPS so the peer joins a
                // fresh group.
                if ( DCMode.DC_P2P_GO == m_hostInterface.p2pMode )
                {
                     if ( null != m_p2pInf )
                     {
                         m_p2pInf.StartNewGroup(false);
                     }
                }

                m_hostInterface.StartWPSPushButtonMode();                             
              
            }
        }

     
        public void WPSUseOtherDevPinFunction(string strWPSPincode)
        {
            if ( null != m_hostInterface )
            {
                if ( DCMode.DC_P2P_GO == m_hostInterface.p2pMode )
                {
                    if ( null != m_p2pInf )
                    {
                        m_p2pInf.StartNewGroup(false);
                    }
                }

                m_hostInterface.StartWPSPinMode(strWPSPincode);
            }         
        }

        public bool JudgeMyOwnIsOrNotClient()
        {
            return m_bSTADevice;
        }

        public void SetWPSConnectFlag( bool bWPSConnectFlag )
        {
            if ( null != m_Mutex )
            {
                m_Mutex.WaitOne();

                m_bWPSConnect = bWPSConnectFlag;

                m_Mutex.ReleaseMutex();
            
            }   
        }
    }
}
