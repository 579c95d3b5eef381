/*
 * Declares a display device that adds session and stream control to DCDevice and reports its
 * progress through DDState. StartSession takes a configuration and a DDEventHandler callback, and
 * each command returns a DDStatus.
 */
using System.Management;
using Pritebex.DCWlan;

namespace Pritebex.DCWiFiDisplay
{
    public interface DCDisplayDevice : DCDevice
    {
        DDStatus StartSession(DCDisplayConfig config, DDEventHandler hdl);
        DDStatus StopSession();
        DDStatus StartStream();
        DDStatus StopStream();
        DDStatus SetCaptureRect(DCDisplayCapRect capRect);
        DDStatus OpenFilterGraphView();
        DDStatus CloseFilterGraphView();

        DDState CurrentState
        {
            get;
        }
    }

    public enum DDState
    {
        NotInited = 0,
        CommandPending = 1,
        SessionStarted = 2,
        StreamStared = 3
    }
}
