/*
 * Drives a single screen-streaming session through a COM display server. DCDisplayConfig carries a
 * copied set of session settings. DCDisplayDeviceImpl forwards each device call, together with
 * itself, to the one DDSourceVInterface instance, which writes the settings into the server and
 * issues asynchronous commands. Each command sets the state to CommandPending. The server's
 * completion events then set the real state and go to the handler given at StartSession, through
 * the dispatcher of the thread that first read Instance when that thread has one. Only one device
 * may own the session at a time, and calls from other devices are refused.
 */
using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Windows.Threading;
using DirectDisplayServerLib;
using System.Diagnostics;
using Pritebex.DCWlan;

namespace Pritebex.DCWiFiDisplay
{
    /// <summary>
    /// Capture area given by four edges. Nothing here checks that Left &lt; Right or Top &lt;
    /// Bottom; the values reach the server as given.
    /// </summary>
    public class DCDisplayCapRect
    { 
        public int Left;
        public int Right;
        public int Top;
        public int Bottom;

        public DCDisplayCapRect(int left, int right, int top, int bottom)
        {
            Left = left;
            Right = right;
            Top = top;
            Bottom = bottom;
        }

        /// <summary>
        /// Leaves all four edges at 0.
        /// </summary>
        public DCDisplayCapRect() { }
    }

    /// <summary>
    /// Read-only bundle of session settings that StartSession copies into the display server.
    /// Nothing changes it after construction except the public fields of the rect returned by
    /// DisplayCaptureRect.
    /// </summary>
    public class DCDisplayConfig
    {
        private string _configPath;
        private IPAddress _destIp;
        private IPAddress _sourceIp;
        /// <summary>
        /// Optional second sink; StartSession turns the coupled sink on only when this is set.
        /// </summary>
        private IPAddress _secDestIp;
        /// <summary>
        /// Sent to the server as its RTSP port.
        /// </summary>
        private UInt32 _port;
        private DDSessionMgmtType _sessionMgmtType;
        private DDVideoEncoderType _videoEncodeType;
        private DDAudioEncoderType _audioEncodeType;
        private DDTransportType _transportType;
        private DCDisplayCapRect _capRect;

        public DCDisplayConfig(string configPath, IPAddress destIp, IPAddress sourceIp, IPAddress secDestIp, uint port, DDSessionMgmtType sessionMgmtType, DDVideoEncoderType videoEncodeType, DDAudioEncoderType audioEncodeType, DDTransportType transportType, DCDisplayCapRect capRect)
        {
            _configPath = configPath;
            _destIp = destIp;
            _sourceIp = sourceIp;
            _secDestIp = secDestIp;
            _port = port;
            _sessionMgmtType = sessionMgmtType;
            _videoEncodeType = videoEncodeType;
            _audioEncodeType = audioEncodeType;
            _transportType = transportType;

            // Copies the rect so later edits to the caller's object do not change this config; a
            // null capRect throws NullReferenceException here.
            _capRect = new DCDisplayCapRect(capRect.Left, capRect.Right, capRect.Top, capRect.Bottom);
        }

        public string ConfigPath
        {
            get
            {
                return _configPath;
            }
        }

        public IPAddress DestinationIp
        {
            get
            {
                return _destIp;
            }
        }

        public IPAddress SourceIp
        {
            get
            {
                return _sourceIp;
            }
        }

        public IPAddress SecDestinationIp
        {
            get
            {
                return _secDestIp;
            }
        }

        public UInt32 Port
        {
            get
            {
                return _port;
            }
        }

        public DDSessionMgmtType SessionMgmtType
        {
            get
            {
                return _sessionMgmtType;
            }
        }

        public DDVideoEncoderType VideoEncoderType
        {
            get
            {
                return _videoEncodeType;
            }
        }

        public DDAudioEncoderType AudioEncoderType
        {
            get
            {
                return _audioEncodeType;
            }
        }

        public DDTransportType TransportType
        {
            get
            {
                return _transportType;
            }
        }

        public DCDisplayCapRect DisplayCaptureRect
        {
            get
            {
                return _capRect;
            }
        }


    }

    /// <summary>
    /// Device facade: each member passes itself to the shared DDSourceVInterface, which uses it to
    /// tell the session owner from other devices. The filter graph view calls pass no device, so
    /// they are not tied to the owner.
    /// </summary>
    internal class DCDisplayDeviceImpl : DCDeviceImpl, DCDisplayDevice
    {
        #region DCDisplayDevice Members
        public virtual DDStatus StartSession(DCDisplayConfig config, DDEventHandler hdl)
        {
            // Also installs hdl as the receiver of this session's server events, replacing any
            // earlier handler.
            return DDSourceVInterface.Instance.StartSession(config, hdl, this);
        }

        public virtual DDStatus StopSession()
        {
            return DDSourceVInterface.Instance.StopSession(this);
        }

        public virtual DDStatus StartStream()
        {
            return DDSourceVInterface.Instance.StartStream(this);
        }

        public virtual DDStatus StopStream()
        {
            return DDSourceVInterface.Instance.StopStream(this);
        }

        public virtual DDStatus SetCaptureRect(DCDisplayCapRect capRect)
        {
            return DDSourceVInterface.Instance.SetCapRect(capRect, this);
        }

        public virtual DDStatus OpenFilterGraphView()
        {
            return DDSourceVInterface.Instance.OpenFilterGraphView();
        }

        public virtual DDStatus CloseFilterGraphView()
        {
            return DDSourceVInterface.Instance.CloseFilterGraphView();
        }

        public virtual DDState CurrentState
        {
            get
            {
                // NotInited for any device other than the session owner.
                return DDSourceVInterface.Instance.CurrentState(this);
            }
        }

        #endregion

        #region DCWlanDeviceImpl Members
        public DCDisplayDeviceImpl(WlanSta s)
            :
            base(s)
        {
        }  // create via dll

        public DCDisplayDeviceImpl(PhysicalAddress a)
            :
            base(a)
        {
        }  // create via wifimgmt
        #endregion
    }

    /// <summary>
    /// Built by the server event path: Data holds the session id string from the server and Result
    /// holds the raw HRESULT as int, where a negative value means the command failed.
    /// </summary>
    public class DDEventArgs : EventArgs
    {
        private DDEventType _type;
        private object _data;
        private object _result;

        public DDEventType Type
        {
            get { return _type; }
        }

        internal DDEventArgs(DDEventType type, object data)
        {
            _type = type;
            _data = data;
        }

        internal object Data
        {
            get { return _data; }
        }

        internal object Result
        {
            get { return _result; }
            set { _result = value; }
        }
    }

    public class DDSourceVInterface : IDisposable
    {
        #region Event Declaration
        public event DDEventHandler ProcessDDEvent; // event declaration
        #endregion  Event Declaration

        /// <summary>
        /// Dispatcher of the creating thread, or null when that thread has none; events are then
        /// raised on the thread the server calls back on.
        /// </summary>
        public Dispatcher _dispatcher;
        private DirectDisplaySourceClass _displayServer; // com instance
        /// <summary>
        /// ServerNotFound until the COM object exists, ServerNotInited between creation and event
        /// subscription, and ServerInited once both succeed; commands require ServerInited.
        /// </summary>
        private DDServerState _serverState;
        /// <summary>
        /// Device that owns the session; null when none does, and then any device may issue
        /// commands.
        /// </summary>
        private DCDisplayDevice _currentDevice;
        /// <summary>
        /// Last known session state; CommandPending between a command and its completion event.
        /// </summary>
        private DDState _state;

        /// <summary>
        /// Creates the streaming server and subscribes to its events. Without the server the
        /// state stays ServerNotFound and every command reports it.
        /// </summary>
        private DDSourceVInterface()
        {
            _dispatcher = Dispatcher.FromThread(System.Threading.Thread.CurrentThread);
            _serverState = DDServerState.DD_ServerState_ServerNotFound;
            try
            {
                _displayServer = new DirectDisplaySourceClass();
                _serverState = DDServerState.DD_ServerState_ServerNotInited;
                // Subscribing is the last step; if it throws, the state stays ServerNotInited and
                // commands are refused just as with no server.
                _displayServer.DirectDisplayEvent += _OnServerEvent;
                _serverState = DDServerState.DD_ServerState_ServerInited;
            }
            catch (Exception e)
            {
                NativeWifi.traceSrc.TraceEvent(TraceEventType.Error, 0, "Display server not available: " + e.Message);
            }
        }

        /// <summary>
        /// A server event: open, play, stop and close completions move the session state (when
        /// they succeeded) and reach ProcessDDEvent, on the dispatcher when there is one. The
        /// session's handler is dropped after its close.
        /// </summary>
        private void _OnServerEvent(string bstrSessionId, tag_dds_event eventType, uint hresult)
        {
            DDEventType type;
            DDState next;
            // Only the four completion events are handled; any other server event is dropped
            // without reaching the handler.
            switch (eventType)
            {
                case tag_dds_event.DDS_EVENT_OPEN_COMPLETE: type = DDEventType.DD_Event_Open_Complete; next = DDState.SessionStarted; break;
                case tag_dds_event.DDS_EVENT_PLAY_COMPLETE: type = DDEventType.DD_Event_Play_Complete; next = DDState.StreamStared; break;
                case tag_dds_event.DDS_EVENT_STOP_COMPLETE: type = DDEventType.DD_Event_Stop_Complete; next = DDState.SessionStarted; break;
                case tag_dds_event.DDS_EVENT_CLOSE_COMPLETE: type = DDEventType.DD_Event_Close_Complete; next = DDState.NotInited; break;
                default: return;
            }
            // The HRESULT is read as signed: failure codes have the top bit set, so 0x80004005
            // becomes negative and counts as failed, while 0 does not.
            bool failed = (int)hresult < 0;
            // On success the state moves to the event's target; for example, PLAY_COMPLETE leads
            // to StreamStared.
            if (!failed)
            {
                _state = next;
            }
            else if (type == DDEventType.DD_Event_Open_Complete)
            {
                // A failed open ends the attempt: the state falls back to NotInited and the device
                // loses ownership, so another device can start a session. Other failures leave the
                // state as it was, which can still be CommandPending.
                _state = DDState.NotInited;
                _currentDevice = null;
            }
            DDEventArgs args = new DDEventArgs(type, bstrSessionId);
            args.Result = (int)hresult;
            // With a dispatcher the handler runs later, asynchronously, on that thread; otherwise
            // it runs now on the server's callback thread.
            if (_dispatcher != null)
            {
                _dispatcher.BeginInvoke(DispatcherPriority.Normal, new DDEventHandler(_ddEventHandler), args);
            }
            else
            {
                _ddEventHandler(args);
            }
        }

        #region Singleton model implementation
        private static DDSourceVInterface _me;
        /// <summary>
        /// Created on first access; the thread making that access decides which dispatcher delivers
        /// events.
        /// </summary>
        public static DDSourceVInterface Instance
        {
            get
            {
                if (_me == null)
                {
                    _me = new DDSourceVInterface();
                }

                return _me;
            }
        }
        #endregion

        #region Interface of DDSourceVInterface
        public DDStatus StartSession(DCDisplayConfig config, DDEventHandler hdl, DCDisplayDevice dev)
        {
            DDStatus retStatus = DDStatus.DD_Success;

            // Refused when the server was never created or was marked not inited by an earlier
            // failed start.
            if (_serverState != DDServerState.DD_ServerState_ServerInited || _displayServer == null)
            {
                return DDStatus.DD_ServerNotFound;
            }

            // Ownership is checked by address here: the owner, or another object with the same
            // address, may start again, and any other device is refused. The other commands
            // compare the object itself.
            if (_currentDevice != null && dev.Address.Equals(_currentDevice.Address) == false)
            {
                return DDStatus.DD_ConnectWithOtherDevice;
            }

            // The device takes ownership before the call; a throw below clears it again.
            _currentDevice = dev;
            _displayServer.ConfigFilePath = config.ConfigPath;
            _displayServer.DestIpAddress = config.DestinationIp.ToString();
            // A second destination enables the coupled sink and is sent as DestIpAddress2; null,
            // or the IPAddress.None instance, disables it.
            if ((config.SecDestinationIp != null && config.SecDestinationIp != IPAddress.None))
            {
                _displayServer.CoupledSinkEnable = 1;
                _displayServer.DestIpAddress2 = config.SecDestinationIp.ToString();
            }
            else
            {
                _displayServer.CoupledSinkEnable = 0;
            }
            // With no source address, the server keeps whatever it already has.
            if (config.SourceIp != null)
            {
                _displayServer.SourceIpAddress = config.SourceIp.ToString();
            }
            _displayServer.RtspPort = config.Port;

            // Each enum is cast to the server's type by number, and only when it lies in the
            // listed range; out-of-range values leave the server's setting unchanged. The three
            // checks below follow the same rule.
            if (config.SessionMgmtType >= DDSessionMgmtType.DDSessionMgmtSDP &&
                    config.SessionMgmtType <= DDSessionMgmtType.DDSessionMgmtRTSP)
            {
                _displayServer.SessionManagementType = (tag_dds_session_mgmt_type)config.SessionMgmtType;
            }

            if (config.VideoEncoderType >= DDVideoEncoderType.DDVideoNecoderAVC &&
                    config.VideoEncoderType <= DDVideoEncoderType.DDVideoEncoderIntelH264)
            {
                _displayServer.VideoEncoderType = (tag_dds_video_encoder_type)config.VideoEncoderType;
            }

            if (config.AudioEncoderType >= DDAudioEncoderType.DDAudioEncoderMPEG &&
                    config.AudioEncoderType <= DDAudioEncoderType.DDAudioEncoderLPCM)
            {
                _displayServer.AudioEncoderType = (tag_dds_audio_encoder_type)config.AudioEncoderType;
            }

            if (config.TransportType >= DDTransportType.DDTransportUDP &&
                    config.TransportType <= DDTransportType.DDTransportRTP)
            {
                _displayServer.TransportType = (tag_dds_transport_type)config.TransportType;
            }

            // The server's current rect is read, all four edges are replaced, and the whole value
            // is written back.
            tag_dds_rect captureRect = _displayServer.CaptureRect;
            captureRect.bottom = config.DisplayCaptureRect.Bottom;
            captureRect.left = config.DisplayCaptureRect.Left;
            captureRect.right = config.DisplayCaptureRect.Right;
            captureRect.top = config.DisplayCaptureRect.Top;
            _displayServer.CaptureRect = captureRect;

            DDState preState = _state;
            try
            {
                //associate event handler: the session's handler replaces those of earlier sessions
                ProcessDDEvent = hdl;

                // Stays CommandPending until OPEN_COMPLETE sets SessionStarted, or NotInited on
                // failure.
                _state = DDState.CommandPending;
                // com interface start session call. and event informs us when its done
                _displayServer.StartSession();
            }
            catch (Exception err)
            {
                // A throw marks the server not inited, so later commands are refused with
                // ServerNotFound or DD_Error. The state is restored and the owner cleared, while
                // hdl stays installed.
                _serverState = DDServerState.DD_ServerState_ServerNotInited;
                retStatus = DDStatus.DD_Error;
                _state = preState;
                NativeWifi.traceSrc.TraceEvent(TraceEventType.Error, 0, err.Message);

                _currentDevice = null;
            }

            return retStatus;
        }

        public DDStatus StopSession(DCDisplayDevice dev)
        {
            DDStatus retStatus = DDStatus.DD_Success;
            // Saved before the checks so that a throw can restore it.
            DDState preState = _state;

            if (_serverState != DDServerState.DD_ServerState_ServerInited || _displayServer == null)
            {
                return DDStatus.DD_ServerNotFound;
            }

            // Compared by reference: only the owning object itself may stop, or any device when
            // there is no owner.
            if (_currentDevice != null && dev != _currentDevice)
            {
                return DDStatus.DD_ConnectWithOtherDevice;
            }

            try
            {
                // Ownership ends at once, before the server confirms. It is not restored if the
                // call throws, and CurrentState then reports NotInited for the former owner.
                _currentDevice = null;

                _state = DDState.CommandPending;

                _displayServer.StopSession();
            }
            catch (Exception err)
            {
                _state = preState;
                retStatus = DDStatus.DD_Error;
                NativeWifi.traceSrc.TraceEvent(TraceEventType.Error, 0, err.Message);
            }

            return retStatus;
        }

        public DDStatus StartStream(DCDisplayDevice dev)
        {
            DDStatus retStatus = DDStatus.DD_Success;
            DDState preState = _state;

            // Unlike the session calls, an unavailable server is reported here as DD_Error rather
            // than DD_ServerNotFound.
            if (_serverState != DDServerState.DD_ServerState_ServerInited || _displayServer == null)
            {
                return DDStatus.DD_Error;
            }

            if (_currentDevice != null && dev != _currentDevice)
            {
                return DDStatus.DD_ConnectWithOtherDevice;
            }
            try
            {
                _state = DDState.CommandPending;

                // PLAY_COMPLETE later sets StreamStared; nothing above looks at _state, so Play is
                // issued whatever the session state is.
                _displayServer.Play();
            }
            catch (Exception err)
            {
                retStatus = DDStatus.DD_Error;
                _state = preState;
                NativeWifi.traceSrc.TraceEvent(TraceEventType.Error, 0, err.Message);
            }

            return retStatus;
        }

        public DDStatus StopStream(DCDisplayDevice dev)
        {
            DDStatus retStatus = DDStatus.DD_Success;
            DDState preState = _state;

            if (_serverState != DDServerState.DD_ServerState_ServerInited || _displayServer == null)
            {
                return DDStatus.DD_Error;
            }

            if (_currentDevice != null && dev != _currentDevice)
            {
                return DDStatus.DD_ConnectWithOtherDevice;
            }

            try
            {
                _state = DDState.CommandPending;

                // STOP_COMPLETE later returns the state to SessionStarted, so the session stays
                // open.
                _displayServer.Stop();
            }
            catch (Exception err)
            {
                retStatus = DDStatus.DD_Error;
                _state = preState;
                NativeWifi.traceSrc.TraceEvent(TraceEventType.Error, 0, err.Message);
            }

            return retStatus;
        }

        /// <summary>
        /// Changes the capture area of the running server without touching _state or the config
        /// given at StartSession.
        /// </summary>
        public DDStatus SetCapRect(DCDisplayCapRect rect, DCDisplayDevice dev)
        {
            DDStatus retStatus = DDStatus.DD_Success;

            if (_serverState != DDServerState.DD_ServerState_ServerInited || _displayServer == null)
            {
                return DDStatus.DD_ServerNotFound;
            }

            if (_currentDevice != null && dev != _currentDevice)
            {
                return DDStatus.DD_ConnectWithOtherDevice;
            }

            try
            {
                // A fresh rect is built here, whereas StartSession edits the server's current one.
                tag_dds_rect captureRect = new tag_dds_rect();
                captureRect.top = rect.Top;
                captureRect.left = rect.Left;
                captureRect.right = rect.Right;
                captureRect.bottom = rect.Bottom;
                _displayServer.CaptureRect = captureRect;
            }
            catch (Exception err)
            {
                retStatus = DDStatus.DD_Error;
                NativeWifi.traceSrc.TraceEvent(TraceEventType.Error, 0, err.Message);
            }

            return retStatus;
        }

        /// <summary>
        /// Recreates the debugging view: any existing view is deleted first with errors ignored,
        /// then a new one is created. Creation errors are only traced, so the result is DD_Success
        /// whenever the server is available.
        /// </summary>
        public DDStatus OpenFilterGraphView()
        {
            try
            {

                if (_serverState != DDServerState.DD_ServerState_ServerInited || _displayServer == null)
                {
                    return DDStatus.DD_ServerNotFound;
                }

                _displayServer.DeleteFilterGraphView();
            }
            catch (Exception) { }    // dll will raise execption even no dailog, only trace directshow errors

            try
            {
                _displayServer.CreateFilterGraphView();
            }
            catch (Exception err)
            {
                NativeWifi.traceSrc.TraceEvent(TraceEventType.Error, 0, err.Message);
            }
            return DDStatus.DD_Success;
        }

        /// <summary>
        /// Returns DD_Success whenever the server is available, even when the delete throws.
        /// </summary>
        public DDStatus CloseFilterGraphView()
        {
            try
            {
                if (_serverState != DDServerState.DD_ServerState_ServerInited || _displayServer == null)
                {
                    return DDStatus.DD_ServerNotFound;
                }

                _displayServer.DeleteFilterGraphView();
            }
            catch (Exception) { }    // dll will raise execption even no dailog, only trace directshow errors

            return DDStatus.DD_Success;
        }

        public DDServerState ServerState
        {
            get
            {
                return _serverState;
            }
        }

        public DDState CurrentState(DCDisplayDevice dev)
        {
            // When there is no owner, a null dev matches and gets the shared state.
            if (dev != _currentDevice)
            {
                return DDState.NotInited;
            }

            return _state;
        }
        #endregion Interface of DDSourceVInterface

        /// <summary>
        /// Runs on the dispatcher thread when there is one. The handler is read into a local so it
        /// stays non-null if the field is cleared between the check and the call.
        /// </summary>
        private void _ddEventHandler(DDEventArgs args)
        {
            DDEventHandler handler = this.ProcessDDEvent;
            if (handler != null)
            {
                handler(args);
            }
            // After CLOSE_COMPLETE the session's handler has already seen the event and is
            // dropped, so later events reach only a handler set by the next StartSession.
            if (args.Type == DDEventType.DD_Event_Close_Complete)
            {
                ProcessDDEvent = null;
            }
        }

        #region Destructor
        /// <summary>
        /// Detaches from server events and drops the COM reference; the state then becomes
        /// ServerNotFound and every command is refused.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing && _displayServer != null)
            {
                _displayServer.DirectDisplayEvent -= _OnServerEvent;
                _displayServer = null;
                _serverState = DDServerState.DD_ServerState_ServerNotFound;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion Destructor
    }
}
