/*
 * Shows an incoming peer-to-peer connection request to the user and records the answer. The
 * constructor first checks a process-wide list of recently denied requests. A device still on that
 * list gets no ConnectionRequest; otherwise one is built from the driver request, which maps its
 * password method to a wizard connection type and its request type to flags. The accept, deny and
 * cancel buttons set accepted and close the tray popup. Deny also adds the request to the denied
 * list, so that address is skipped for cConnectionRequesMaxAge minutes, and adapter events can
 * close a pending show-PIN request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Net.NetworkInformation;
using Pritebex.P2PUIMain;
using Pritebex.DirectClient;
using System.Media;
using Pritebex.DCWlan;
using Pritebex.Trace;

namespace Pritebex.P2PUIMain
{
    /// <summary>
    /// CtrlConnectionRequest.xaml 
    /// </summary>
    public partial class ConnectionRequestPopup : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Static, so denials are shared by every popup and outlive the popup that recorded them;
        /// entries leave only through the purge in IsStillInDeniedList.
        /// </summary>
        static List<ConnectionRequest> deniedList = new List<ConnectionRequest>();
        public const int cOpenIntervalForRequestWin = 60 * 1000; // 60 seconds
        /// <summary>
        /// Read as minutes: a denied address stays blocked for 2 minutes, counted from the
        /// request's timeStamp.
        /// </summary>
        public const int cConnectionRequesMaxAge = 2;
        public const int cConnectionRequesDoneAge = 5;
        public const int cConnectionRequesNewAge = 15;

        public enum ConnectionRequestType
        {
            P2P_Connect,
            P2P_Join,
            P2P_Invite,
            P2P_Invite_PersistedGroup,
            P2P_ProvShowPin
        };

        public class ConnectionRequest
        {
            public DCP2PDevice device;
            public PhysicalAddress mac;
            /// <summary>
            /// Set when the request object is built, not when the user answers, and the denied-list
            /// age is measured from here.
            /// </summary>
            public DateTime timeStamp = DateTime.Now;
            SimpleConnectWizard.ConnectionTypes _method;
            bool _bInvitation;
            bool _bJoining;
            bool _bReconnect;
            ConnectionRequestType _type;

            /// <summary>
            /// The three flags come from the type alone, so P2P_Connect and P2P_ProvShowPin leave
            /// all of them false; the device is looked up by MAC in the DCMainObj singleton.
            /// </summary>
            public ConnectionRequest(DCP2PConnectionRequest r, ConnectionRequestType t)
            {
                mac = r.deviceAddr;
                _type = t;
                _method = GetConnectionTypeFromReq(r);
                IsJoiningRequest = t == ConnectionRequestType.P2P_Join;
                IsInvitation = t == ConnectionRequestType.P2P_Invite;
                IsReconnectRequest = t == ConnectionRequestType.P2P_Invite_PersistedGroup;

                device = ObjLib.DCMainObj.Instance.GetP2PDevice(mac);
            }
            public ConnectionRequestType ConnRequestType
            {
                get
                {
                    return _type;
                }
            }
            public SimpleConnectWizard.ConnectionTypes ConnectionTypes
            {
                get
                {
                    return _method;
                }
                set
                {
                    _method = value;
                }
            }
            public bool IsInvitation
            {
                get
                {
                    return _bInvitation;
                }
                set
                {
                    _bInvitation = value;
                }
            }
            public bool IsJoiningRequest
            {
                get
                {
                    return _bJoining;
                }
                set
                {
                    _bJoining = value;
                }
            }
            public bool IsReconnectRequest
            {
                get
                {
                    return _bReconnect;
                }
                set
                {
                    _bReconnect = value;
                }
            }
        }

        ConnectionRequest _req = null;

        public ConnectionRequestPopup(DCP2PConnectionRequest req, ConnectionRequestType type)
        {
            InitializeComponent();

            // For an address still on the denied list the constructor returns here, leaving _req
            // null and the icon without a device.
            if (IsStillInDeniedList(req.deviceAddr) == true)
            {
                AthTrace.Information("New request is temp denied by user " + req.deviceAddr);
                return;
            }

            _req = new ConnectionRequest(req, type);
            DeviceIcon.Device = _req.device;
            
        }

        /// <summary>
        /// Purges expired entries from the front, then searches linearly by MAC. The purge stops at
        /// the first entry younger than cConnectionRequesMaxAge minutes, so it relies on older
        /// entries coming before newer ones. Example: ages 5, 3 and 1 minute give i = 2 and remove
        /// the first two; if every entry is old, i equals Count and the whole list is cleared.
        /// </summary>
        private bool IsStillInDeniedList(PhysicalAddress a)
        {
            // remove all the expired request.
            int i = 0;
            for (i = 0; i < deniedList.Count; i++)
            {
                if (DateTime.Now - deniedList[i].timeStamp < new TimeSpan(0, ConnectionRequestPopup.cConnectionRequesMaxAge, 0))
                {
                    break;
                }
            }

            if (i > 0 && i <= deniedList.Count)
            {
                deniedList.RemoveRange(0, i);
            }

            // PhysicalAddress.Equals compares address bytes, so a new request from the same device
            // matches an earlier denied one.
            foreach (ConnectionRequest r in deniedList)
            {
                if (r.mac.Equals(a) == true)
                    return true;
            }

            return false;
        }

        bool accepted = false;
        public bool requestAccepted
        {
            get { return accepted; }
        }


        public ConnectionRequest request
        {
            get { return _req; }
        }

        /// <summary>
        /// accepted is set before the popup closes, so requestAccepted already reports true once it
        /// is closed.
        /// </summary>
        private void btnAccept_Click(object sender, RoutedEventArgs e)
        {
            accepted = true;
         
            DCTrayWindow.Instance.ClosePopupWindow();
        }

        private void btnDeny_Click(object sender, RoutedEventArgs e)
        {
            accepted = false;
            AthTrace.Debug("User denied connection req from device = " + request.mac.ToString());
            // Only deny records the request; cancel does not, so a cancelled device can prompt
            // again at once.
            deniedList.Add(request);

            DCTrayWindow.Instance.ClosePopupWindow();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            accepted = false;
            AthTrace.Debug("User Cancelled connection req from device = " + request.mac.ToString());

            DCTrayWindow.Instance.ClosePopupWindow();
        }

        /// <summary>
        /// PBC maps to QuickConnect; User, ShowPin, EnterPin and Machine map to UseTheirPin;
        /// Registra maps to UseMyPin; any other method stays Unknown.
        /// </summary>
        private static SimpleConnectWizard.ConnectionTypes GetConnectionTypeFromReq(DCP2PConnectionRequest r)
        {
            SimpleConnectWizard.ConnectionTypes type = SimpleConnectWizard.ConnectionTypes.Unknown;

            if (r.connMethod == DCP2PDevicePasswordType.PBC)
                type = SimpleConnectWizard.ConnectionTypes.QuickConnect;
            else if (r.connMethod == DCP2PDevicePasswordType.User
                || r.connMethod == DCP2PDevicePasswordType.ShowPin
                || r.connMethod == DCP2PDevicePasswordType.EnterPin
                || r.connMethod == DCP2PDevicePasswordType.Machine)
                type = SimpleConnectWizard.ConnectionTypes.UseTheirPin;
            else if (r.connMethod == DCP2PDevicePasswordType.Registra)
                type = SimpleConnectWizard.ConnectionTypes.UseMyPin;

            return type;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Gives the accept button focus on load so keyboard input acts on it without a click
            // first.
            Keyboard.Focus(btnAccept);
        }

        /// <summary>
        /// Disconnect and P2P enable or disable events close the popup only for a P2P_ProvShowPin
        /// request, answering it as not accepted; other request types stay open.
        /// </summary>
        public void OnAdapterEvent(object sender, DCEventArgs e)
        {
            AthTrace.Debug("Connection Request event:" + e.type);
            
            // closed if anything happens while it's opend.
            if (e.type == DCEventType.DC_Event_DisconnectedFromNetwork
                || e.type == DCEventType.DC_Event_P2P_Disabled
                || e.type == DCEventType.DC_Event_P2P_Enabled)
            {
                if (this._req.ConnRequestType == ConnectionRequestType.P2P_ProvShowPin)
                {
                    accepted = false;
                    DCTrayWindow.Instance.ClosePopupWindow();
                }
            }
        }

    }// end partial class

}// end namespace
