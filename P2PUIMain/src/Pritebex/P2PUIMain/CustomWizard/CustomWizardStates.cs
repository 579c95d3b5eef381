/*
 * Declares the states and triggers of the connection wizard, one pair for each request kind named
 * in ConnectionRequestType. Each pair lists where a request can stand and the events that move it
 * on. Every set starts at NotInited and Reset and ends in Connected, Failed or Timeout. The two
 * delegates report a request's status, with or without the device it concerns.
 */
namespace Pritebex.P2PUIMain.CustomWizard
{
    public delegate void ConnectionReqStatusChangeHandler(Pritebex.DirectClient.ConnectionReqStatus status, Pritebex.DirectClient.DirectDevice dev);
    internal delegate void FinisheventHandler(object sender, Pritebex.DirectClient.ConnectionReqStatus status);

    /// <summary>
    /// None is the zero value, so an unassigned ConnectionRequestType reads as no request.
    /// </summary>
    public enum ConnectionRequestType
    {
        None,
        NewDeviceConnGODevicePin,
        NewDeviceConnQuickConnect,
        NewDeviceConnPinConnect,
        NewDeviceConnInviteConnect,
        Reconnection,
    }
    #region QuickConnect
    /// <summary>
    /// Members take implicit values in declaration order, so inserting or reordering one renumbers
    /// every member after it and shifts any value stored or compared as an int.
    /// </summary>
    internal enum NewConnReqQuickConnectStates
    {
        NotInited,
        Discovering,
        Connecting,
        Connected,
        Failed,
        Timeout
    }
    internal enum NewConnReqQuickConnectTriggers
    {
        Reset,
        StartDiscover,
        StartConnect,
        Connected,
        Timeout,
        Failed,
        Success
    }
    #endregion

    #region PinConnect
    /// <summary>
    /// Adds two PIN steps: one waits for the peer to display a PIN, paired with
    /// RequestPeerToDisplayPin, and one waits for a PIN, paired with RequestPin.
    /// </summary>
    internal enum NewConnReqPinConnectStates
    {
        NotInited,
        Discovering,
        WaitForDisplayPin,
        WaitForPin,
        Connecting,
        Connected,
        Failed,
        Timeout
    }
    internal enum NewConnReqPinConnectTriggers
    {
        Reset,
        StartDiscover,
        RequestPeerToDisplayPin,
        RequestPin,
        StartConnect,
        Connected,
        Timeout,
        Failed,
        Success
    }
    #endregion

    #region GODevicePin
    /// <summary>
    /// Unlike the invite set, this one has a WaitForGOReady step before Inviting, entered through
    /// the StartGO trigger.
    /// </summary>
    internal enum NewConnReqGODevicePinStates
    {
        NotInited,
        Discovering,
        WaitForGOReady, //Waiting for GO indication

        Inviting,
        WaitForPin,
        Connecting,
        Connected, //Device connected
        Failed,
        Timeout,
    }
    internal enum NewConnReqGODevicePinTriggers
    {
        Reset,
        StartDiscover,
        StartGO,
        StartInvite,
        RequestPin,
        StartConnect,
        Connected,
        Timeout,
        Failed,
        Success
    }
    #endregion

    #region InviteDevice
    internal enum NewConnReqInviteDeviceStates
    {
        NotInited,
        Discovering,
        Inviting,
        WaitForPin,
        Connecting,
        Connected, //Device connected
        Failed,
        Timeout,
    }
    internal enum NewConnReqInviteDeviceTriggers
    {
        Reset,
        StartDiscover,
        StartInvite,
        RequestPin,
        StartConnect,
        Connected,
        Timeout,
        Failed,
        Success
    }
    #endregion

    #region Reconnect
    /// <summary>
    /// Only reconnection has a Recovering state, reached through RecoverConnect. It also puts
    /// Connecting before WaitForPin, and its trigger set has no Success member.
    /// </summary>
    internal enum ReconnectionRequestStates
    {
        NotInited,
        Discovering,
        Inviting,
        Connecting,
        WaitForPin,
        Recovering,
        Connected,
        Failed,
        Timeout,
    }
    internal enum ReconnectionRequestTriggers
    {
        Reset,
        StartDiscover,
        StartInvite,
        StartConnect,
        RecoverConnect,
        RequestPin,
        Connected,
        Failed,
        Timeout,
    }
    #endregion
}//Pritebex.P2PUIMain.CustomWizard

namespace Pritebex.P2PUIMain.DevProperties
{
	/// <summary>
	/// Takes no arguments and yields a property's value as text.
	/// </summary>
	public delegate string PropertyFunction();
}//Pritebex.P2PUIMain.DevProperties
