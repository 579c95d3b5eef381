/*
 * Carries one wireless profile as plain settable values; WLANProfile.Profile converts it to and
 * from the XML profile form.
 */
using System;
using System.Xml.Serialization;

namespace Pritebex.DCWlan
{
    public class DCProfile
    {
        /// <summary>
        /// When this is null or empty, the WLANProfile setter replaces it with ssid.
        /// </summary>
        public String profileName { get; set; }
        public String ssid { get; set; }
        public Boolean autoConnect { get; set; }
        public Boolean enableBroadcast { get; set; }
        public DCNetworkType networkType { get; set; }
        public DCAuthMethod authentication { get; set; }
        public DCEncryptionMethod encryption { get; set; }
        public DCEapType eap { get; set; }
        public Boolean enableNwPause { get; set; }
        /// <summary>
        /// When written into WLANProfile, this holds the WEP network key or the WPA passphrase; it
        /// is read back only for WPA-PSK or WPA2-PSK with an unprotected passphrase.
        /// </summary>
        public String wpapsk { get; set; }
    };
}
