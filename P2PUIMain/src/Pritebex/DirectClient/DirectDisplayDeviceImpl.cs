/*
 * A device that can show this computer's screen (Wi-Fi Display sink), for the plug-in API: the
 * session and stream commands go to the connected DCWlan display device, and the capture area is
 * the primary screen.
 */
using System.ComponentModel;
using Pritebex.DCWiFiDisplay;
using Pritebex.DCWlan;
using Pritebex.Trace;

namespace Pritebex.DirectClient
{
    public class DirectDisplayDeviceImpl : DirectDeviceImpl, DirectDisplayDevice
    {
        /// <summary>Set while the screen gives no usable capture area.</summary>
        DisplayDeviceState? _resolutionState;

        public DirectDisplayDeviceImpl(DCDevice d, ServiceType s) : base(d, s) { }

        public DirectDisplayDeviceImpl(DCP2PDevice d, ServiceType s, bool r) : base(d, s, r) { }

        DCDisplayDevice Display { get { return _dcDevice as DCDisplayDevice; } }

        public DirectDevice SecondaryDevice { get; set; }

        public DisplayDeviceState CurrentState
        {
            get
            {
                if (_resolutionState.HasValue)
                    return _resolutionState.Value;
                // DDState and DisplayDeviceState list the same states in the same order.
                return Display == null ? DisplayDeviceState.NotInited : (DisplayDeviceState)Display.CurrentState;
            }
        }

        public bool StartSession(uint port)
        {
            if (Display == null)
                return false;
            DCDisplayConfig config = new DCDisplayConfig(null, ipAddress, null, SecondaryDevice != null ? SecondaryDevice.ipAddress : null, port,
                default(DDSessionMgmtType), default(DDVideoEncoderType), default(DDAudioEncoderType), default(DDTransportType), GetCaptureRect());
            return Display.StartSession(config, OnDisplayEvent) == DDStatus.DD_Success;
        }

        public bool StopSession() { return Display != null && Display.StopSession() == DDStatus.DD_Success; }
        public bool StartStream() { return Display != null && Display.StartStream() == DDStatus.DD_Success; }
        public bool StopStream() { return Display != null && Display.StopStream() == DDStatus.DD_Success; }
        public bool OpenFilterGraphView() { return Display != null && Display.OpenFilterGraphView() == DDStatus.DD_Success; }
        public bool CloseFilterGraphView() { return Display != null && Display.CloseFilterGraphView() == DDStatus.DD_Success; }

        /// <summary>
        /// Measures the primary screen and hands it to the display device as the capture area; a
        /// screen without size marks the resolution invalid until a later call finds one.
        /// </summary>
        public DCDisplayCapRect GetCaptureRect()
        {
            System.Drawing.Rectangle b = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
            if (b.Width <= 0 || b.Height <= 0)
            {
                _resolutionState = DisplayDeviceState.P2PDisplayResInvalid;
                OnPropertyChangedEvent(this, new PropertyChangedEventArgs("CurrentState"));
                return null;
            }
            _resolutionState = null;
            DCDisplayCapRect rect = new DCDisplayCapRect(b.Left, b.Right, b.Top, b.Bottom);
            if (Display != null)
                Display.SetCaptureRect(rect);
            return rect;
        }

        void OnDisplayEvent(DDEventArgs e)
        {
            AthTrace.Debug("Direct display event for " + name);
            OnPropertyChangedEvent(this, new PropertyChangedEventArgs("CurrentState"));
        }
    }
}
