/*
 * Enumerations for connection status, authentication methods, access-point wireless bands and
 * WPS-style configuration methods.
 */
namespace Pritebex.DCWlan
{
    public enum DCConnectionStatus
    {
        DC_UnknownStatus = 0,
        DC_Disconnected,
        DC_Associating,
        DC_Associated,
        DC_Authenticating,
        DC_Connected
    }
    /// <summary>
    /// Only DC_Auth_Unknown has an explicit value, so the others count up from 1. WLANProfile maps
    /// each one to an XML authentication value, and DC_Auth_OneX becomes open authentication with
    /// 802.1X turned on.
    /// </summary>
    public enum DCAuthMethod
    {
        DC_Auth_Unknown = 0,
        DC_Auth_Open,
        DC_Auth_Share,
        DC_Auth_WPAPSK,
        DC_Auth_WPA2PSK,
        DC_Auth_WPA,
        DC_Auth_WPA2,
        DC_Auth_OneX,
        DC_Auth_CCKM
    }
    public enum DCAPWirelessBand
    {
        DC_AP_DOT11B            = 0,  
        DC_AP_DOT11G               ,  
        DC_AP_DOT11A               ,  
        DC_AP_DOT11NG_HT20         ,  
        DC_AP_DOT11NG_HT40         ,    
        DC_AP_DOT11NA_HT20         ,  
        DC_AP_DOT11NA_HT40         ,  
    } ;
    /// <summary>
    /// Each value is a single bit, for example Label 0x0004 and PushButton 0x0080, so several can
    /// be combined with bitwise OR.
    /// </summary>
    internal enum DCConfigurationMethod
    {
        Label = 0x0004,
        Display = 0x0008,        
        PushButton = 0x0080,    
        Keypad = 0x0100    
    } ;

}
