/*
 * Defines the top-level adapter and peer-to-peer link states and the triggers that move between
 * them. The change delegate receives the new state, the previous state and the trigger that caused
 * the step. Listeners can therefore react to one specific transition, not only to where the link
 * ended up.
 */
namespace Pritebex.P2PUIMain.ObjLib
{
    public delegate void DCStateChange(DCStates state, DCStates lastState, DCStateTrigger trigger);

    public enum DCStateTrigger
    {
        Reset,
        AdapterFound,
        EnableP2P,
        DisableP2P,
        P2PStartConnect,
        P2PConnectionFailed,
        P2PConnectionTimeout,
        P2PStopConnecting,
        P2PConnectionSuccess,
        AddLegacyDevice,
        P2PNetworkUp,
        AddDevice,
        AddDeviceTimeout,
        StopWaitConnect,
        DeviceConnected,
        P2PNwDisconnected,
        P2PInvite,
        P2PJoin,
        P2PJoinTimeout,
        ConnectedToNetwork,
        P2PStopJoining,
        P2PInviteTimeout,
        P2PInviteResultSuccess,
        P2PInviteResultFailed,
        P2PStopInvite,
    }

    public enum DCStates
    {
        NotInited,
        Initializing,
        P2PDisabled,
        P2PEnabled,
        P2PConnecting,
        P2PConnected,
        P2PWaitingDeviceConnect,
        P2PJoining,
        P2PInviting,
        P2PReinvoke,
    }
}
