namespace WiFiDirectApplication
{
    /// <summary>
    /// Values of the registry value dwWSCIEStatus, the NFC (WSC IE) connection status that the UI
    /// program reads.
    /// </summary>
    internal static class RegisterConstant
    {
        public const int INVALID = 0;
        public const int CONNECT_SUCCESSFUL = 1;
        public const int CONNECT_FAILED = 2;
    }

    /// <summary>
    /// The UI program's names for the same connection results.
    /// </summary>
    internal static class CLogicManager
    {
        public enum ConnectResult
        {
            CONNECTION_FAILURE = RegisterConstant.CONNECT_FAILED
        }
    }
}
