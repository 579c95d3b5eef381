/*
 * Maps parts of a WLAN profile XML document onto classes that XmlSerializer reads and writes: the
 * SSID block, the MSM block with its security section, an optional 802.1X section that nests an
 * EAP host configuration, and a vendor section. Order values fix the sequence of sibling elements,
 * and Namespace settings move the OneX and EapHostConfig subtrees into their own XML namespaces.
 * Reference fields left null, such as connectivity, sharedKey, OneX and security, produce no
 * element at all.
 */
using System.Xml.Serialization;

namespace DCWlanProfile
{
    // Elements of the Windows WLAN profile schema (profile/v1) that WLANProfile uses. Each
    // constructor creates the sub-elements the Profile setter writes into; the setter adds the
    // IHV and 802.1X (OneX) sections itself when the authentication needs them.

    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true, Namespace = "http://www.microsoft.com/networking/WLAN/profile/v1")]
    public class WLANProfileSSIDConfig
    {
        /// <summary>
        /// XmlElement on an array writes each item as a repeated SSID element with no wrapper, and
        /// this initializer makes one empty SSID entry to fill in.
        /// </summary>
        [XmlElement("SSID", Order = 0)]
        public WLANProfileSSIDConfigSSID[] SSID = new WLANProfileSSIDConfigSSID[] { new WLANProfileSSIDConfigSSID() };

        /// <summary>
        /// XmlSerializer writes nonBroadcast only while nonBroadcastSpecified is true, so a false
        /// value here can be either written or left out.
        /// </summary>
        [XmlElement(Order = 1)]
        public bool nonBroadcast;

        /// <summary>
        /// XmlIgnore keeps the flag out of the XML; on reading it is set when a nonBroadcast
        /// element was present.
        /// </summary>
        [XmlIgnore]
        public bool nonBroadcastSpecified;
    }

    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true, Namespace = "http://www.microsoft.com/networking/WLAN/profile/v1")]
    public class WLANProfileMSM
    {
        /// <summary>
        /// Null by default, so no connectivity element is written unless one is assigned.
        /// </summary>
        [XmlElement(Order = 0)]
        public WLANProfileMSMConnectivity connectivity;

        [XmlElement(Order = 1)]
        public WLANProfileMSMSecurity security = new WLANProfileMSMSecurity();
    }

    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true, Namespace = "http://www.microsoft.com/networking/WLAN/profile/v1")]
    public class WLANProfileMSMSecurity
    {
        [XmlElement(Order = 0)]
        public WLANProfileMSMSecurityAuthEncryption authEncryption = new WLANProfileMSMSecurityAuthEncryption();

        /// <summary>
        /// Stays null, and is left out, unless a shared key is assigned.
        /// </summary>
        [XmlElement(Order = 1)]
        public WLANProfileMSMSecuritySharedKey sharedKey;

        /// <summary>
        /// Placed after sharedKey by its Order and written in the OneX namespace instead of the
        /// profile namespace.
        /// </summary>
        [XmlElement(Order = 2, Namespace = "http://www.microsoft.com/networking/OneX/v1")]
        public WLANProfileMSMSecurityOneX OneX;
    }

    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true, Namespace = "http://www.microsoft.com/networking/WLAN/profile/v1")]
    public class WLANProfileMSMSecurityAuthEncryption
    {
        [XmlElement(Order = 0)]
        public WLANProfileMSMSecurityAuthEncryptionAuthentication authentication;

        [XmlElement(Order = 1)]
        public WLANProfileMSMSecurityAuthEncryptionEncryption encryption;

        /// <summary>
        /// A value type, so it is always written, as false unless set.
        /// </summary>
        [XmlElement(Order = 2)]
        public bool useOneX;
    }

    /// <summary>802.1X settings: the EAP method in use.</summary>
    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true, Namespace = "http://www.microsoft.com/networking/OneX/v1")]
    public class WLANProfileMSMSecurityOneX
    {
        public WLANProfileOneXEAPConfig EAPConfig = new WLANProfileOneXEAPConfig();
    }

    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true, Namespace = "http://www.microsoft.com/networking/OneX/v1")]
    public class WLANProfileOneXEAPConfig
    {
        [XmlElement(Namespace = "http://www.microsoft.com/provisioning/EapHostConfig")]
        public WLANProfileEapHostConfig EapHostConfig = new WLANProfileEapHostConfig();
    }

    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true, Namespace = "http://www.microsoft.com/provisioning/EapHostConfig")]
    public class WLANProfileEapHostConfig
    {
        public WLANProfileEapMethod EapMethod = new WLANProfileEapMethod();
    }

    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true, Namespace = "http://www.microsoft.com/provisioning/EapHostConfig")]
    public class WLANProfileEapMethod
    {
        /// <summary>
        /// Written as decimal text, so a Type of 13 comes out as "13".
        /// </summary>
        [XmlElement(Namespace = "http://www.microsoft.com/provisioning/EapCommon")]
        public byte Type;

        [XmlElement(Namespace = "http://www.microsoft.com/provisioning/EapCommon")]
        public uint AuthorId;
    }

    /// <summary>Vendor (IHV) section: the vendor OUI header and its own security settings.</summary>
    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true, Namespace = "http://www.microsoft.com/networking/WLAN/profile/v1")]
    public class WLANProfileIHV
    {
        [XmlElement(Order = 0)]
        public WLANProfileIHVOUIHeader OUIHeader = new WLANProfileIHVOUIHeader();

        /// <summary>
        /// Carries the vendor's security XML as a raw DOM node, with no typed fields.
        /// </summary>
        [XmlElement(Order = 1)]
        public System.Xml.XmlElement security;
    }

    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true, Namespace = "http://www.microsoft.com/networking/WLAN/profile/v1")]
    public class WLANProfileIHVOUIHeader
    {
        /// <summary>
        /// hexBinary writes bytes as hex digits, so { 0x01, 0xAB } is written as "01AB".
        /// </summary>
        [XmlElement(DataType = "hexBinary", Order = 0)]
        public byte[] OUI;

        [XmlElement(DataType = "hexBinary", Order = 1)]
        public byte[] type;
    }
}
