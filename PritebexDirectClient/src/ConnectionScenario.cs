namespace Pritebex.DirectClient
{
    /// <summary>
    /// Indicates the scenario that the current Android P2P connection is being created in. 
    /// </summary>
    public enum ConnectionScenario
    {
        /// <summary>
        /// Indicates that the connection is still being setup and the scenario hasn't been determined.
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// Indicates the standard Android P2P connection scenario where the user selects the peer from a list.
        /// </summary>
        Standard = 1,
        /// <summary>
        /// Indicates the scenario where a device is pressing it's NFC tag to a device configured as a Quick Connect GO
        /// </summary>
        QuickConnect = 2,
        /// <summary>
        /// Indicates the scenario where a device is using the Pritebex PIN connection semantics as a GO
        /// </summary>
        PinConnect = 3,
        /// <summary>
        /// Indicates the "Go Device Pin" connection semantics where the GO displays a PIN
        /// </summary>
        GODevicePin = 4,
        /// <summary>
        /// Indicates the "Client Device Pin" connection semantics where the Client displays a PIN
        /// </summary>
        CleintDevicePin = 5
    };

}
