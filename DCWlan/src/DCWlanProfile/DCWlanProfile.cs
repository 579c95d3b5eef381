namespace DCWlanProfile
{
    using System.Xml.Serialization;
    using Pritebex.DCWlan;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.microsoft.com/networking/WLAN/profile/v1")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.microsoft.com/networking/WLAN/profile/v1", IsNullable=false)]
    public class WLANProfile {
        
        private string nameField;
        
        private WLANProfileSSIDConfig[] sSIDConfigField;
        
        private WLANProfileConnectionType connectionTypeField;
        
        private WLANProfileConnectionMode connectionModeField;

        private bool connectionModeFieldSpecified;

        private bool autoSwitchField;
        
        private bool autoSwitchFieldSpecified;
        
        private System.Xml.XmlElement[] anyField;
        
        private WLANProfileMSM mSMField;

        private WLANProfileIHV iHVField;
        
        private System.Xml.XmlElement[] any1Field;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("SSIDConfig", Order=1)]
        public WLANProfileSSIDConfig[] SSIDConfig {
            get {
                return this.sSIDConfigField;
            }
            set {
                this.sSIDConfigField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public WLANProfileConnectionType connectionType {
            get {
                return this.connectionTypeField;
            }
            set {
                this.connectionTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public WLANProfileConnectionMode connectionMode {
            get {
                return this.connectionModeField;
            }
            set {
                this.connectionModeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool connectionModeSpecified {
            get {
                return this.connectionModeFieldSpecified;
            }
            set {
                this.connectionModeFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public bool autoSwitch {
            get {
                return this.autoSwitchField;
            }
            set {
                this.autoSwitchField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool autoSwitchSpecified {
            get {
                return this.autoSwitchFieldSpecified;
            }
            set {
                this.autoSwitchFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public WLANProfileMSM MSM {
            get {
                return this.mSMField;
            }
            set {
                this.mSMField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public WLANProfileIHV IHV {
            get {
                return this.iHVField;
            }
            set {
                this.iHVField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAnyElementAttribute(Order=7)]
        public System.Xml.XmlElement[] Any1 {
            get {
                return this.any1Field;
            }
            set {
                this.any1Field = value;
            }
        }

        private Pritebex.DCWlan.DCProfile profile;
        public WLANProfile()
        {
            profile = new Pritebex.DCWlan.DCProfile();
            mSMField = new WLANProfileMSM();
            sSIDConfigField = new WLANProfileSSIDConfig[1];
            sSIDConfigField[0] = new WLANProfileSSIDConfig();
        }
        [XmlIgnore]
        public Pritebex.DCWlan.DCProfile Profile
        {
            get
            {
                profile.profileName = name;
                profile.ssid = SSIDConfig[0].SSID[0].name;
                if (connectionModeFieldSpecified)
                {
                    if (connectionMode == WLANProfileConnectionMode.auto)
                    {
                        profile.autoConnect = true;
                    }
                    else
                    {
                        profile.autoConnect = false;
                    }
                }
                profile.enableBroadcast = SSIDConfig[0].nonBroadcast;
                profile.authentication = GetDCAuthentication();
                profile.encryption = GetDCEncryption();
                profile.networkType = GetNetworkType();
                if (profile.authentication == Pritebex.DCWlan.DCAuthMethod.DC_Auth_WPA2PSK || profile.authentication == Pritebex.DCWlan.DCAuthMethod.DC_Auth_WPAPSK)
                {
                    profile.wpapsk = GetDCWpaPSK();
                }
                return profile;
            }
            set
            {
                if (string.IsNullOrEmpty(value.profileName)) value.profileName = value.ssid;
                name = value.profileName;
                SSIDConfig[0].nonBroadcastSpecified = value.enableBroadcast;
                SSIDConfig[0].nonBroadcast = value.enableBroadcast;
                SSIDConfig[0].SSID[0].name = value.ssid;
                connectionModeSpecified = true;
                connectionMode = (value.autoConnect == true) ? WLANProfileConnectionMode.auto : WLANProfileConnectionMode.manual;
                SetAuthentication(value);
                SetEncryption(value);
                SetNetworkType(value);
                SetShareKey(value);
            } 
        }

        private void SetAuthentication(DCProfile dcProfile)
        {
            switch (dcProfile.authentication)
            {
                case DCAuthMethod.DC_Auth_Open:
                    this.MSM.security.authEncryption.authentication = WLANProfileMSMSecurityAuthEncryptionAuthentication.open;
                    break;
                case DCAuthMethod.DC_Auth_Share:
                    this.MSM.security.authEncryption.authentication = WLANProfileMSMSecurityAuthEncryptionAuthentication.shared;
                    break;
                case DCAuthMethod.DC_Auth_WPAPSK:
                    this.MSM.security.authEncryption.authentication = WLANProfileMSMSecurityAuthEncryptionAuthentication.WPAPSK;
                    break;
                case DCAuthMethod.DC_Auth_WPA2PSK:
                    this.MSM.security.authEncryption.authentication = WLANProfileMSMSecurityAuthEncryptionAuthentication.WPA2PSK;
                    break;
                case DCAuthMethod.DC_Auth_WPA:
                    this.MSM.security.authEncryption.authentication = WLANProfileMSMSecurityAuthEncryptionAuthentication.WPA;
                    break;
                case DCAuthMethod.DC_Auth_WPA2:
                    this.MSM.security.authEncryption.authentication = WLANProfileMSMSecurityAuthEncryptionAuthentication.WPA2;
                    break;
                case DCAuthMethod.DC_Auth_OneX:
                    this.MSM.security.authEncryption.authentication = WLANProfileMSMSecurityAuthEncryptionAuthentication.open;
                    break;
                case DCAuthMethod.DC_Auth_CCKM:
                    IHV = new WLANProfileIHV();
                    IHV.OUIHeader.OUI = new byte[3];
                    IHV.OUIHeader.type = new byte[1];
                    IHV.OUIHeader.OUI[0] = 0x00;
                    IHV.OUIHeader.OUI[1] = 0x03;
                    IHV.OUIHeader.OUI[2] = 0x7F;
                    IHV.OUIHeader.type[0] = 0x00;
                    break;
                default:
                    this.MSM.security.authEncryption.authentication = WLANProfileMSMSecurityAuthEncryptionAuthentication.open;
                    break;
            }
            // WPA, WPA2 and 802.1X authenticate through 802.1X with the profile's EAP method.
            this.MSM.security.authEncryption.useOneX = dcProfile.authentication == DCAuthMethod.DC_Auth_WPA || dcProfile.authentication == DCAuthMethod.DC_Auth_WPA2 || dcProfile.authentication == DCAuthMethod.DC_Auth_OneX;
            if (this.MSM.security.authEncryption.useOneX)
            {
                this.MSM.security.OneX = new WLANProfileMSMSecurityOneX();
                SetEapType(dcProfile);
            }
        }

        private DCAuthMethod GetDCAuthentication()
        {
            DCAuthMethod dcAuth = DCAuthMethod.DC_Auth_Unknown;
            string innerXML = null;
            if (IHV != null && IHV.OUIHeader.OUI != null && IHV.OUIHeader.type != null && IHV.OUIHeader.OUI[0]==0 && IHV.OUIHeader.OUI[1]==3 && IHV.OUIHeader.OUI[2]==127 && IHV.OUIHeader.type[0]==0 && IHV.security != null)
            {
                innerXML = IHV.security.InnerXml;
                if (innerXML.Contains("<cckm>"))
                {
                    return DCAuthMethod.DC_Auth_CCKM;
                }
            }
 
            switch(this.MSM.security.authEncryption.authentication)
            {
                case WLANProfileMSMSecurityAuthEncryptionAuthentication.open:
                    dcAuth = DCAuthMethod.DC_Auth_Open;
                    if(this.MSM.security.authEncryption.useOneX)
                    {
                        dcAuth = DCAuthMethod.DC_Auth_OneX;
                    }
                    break;
                case WLANProfileMSMSecurityAuthEncryptionAuthentication.shared:
                    dcAuth = DCAuthMethod.DC_Auth_Share;
                    break;
                case WLANProfileMSMSecurityAuthEncryptionAuthentication.WPA:
                    dcAuth = DCAuthMethod.DC_Auth_WPA;
                    break;
                case WLANProfileMSMSecurityAuthEncryptionAuthentication.WPAPSK:
                    dcAuth = DCAuthMethod.DC_Auth_WPAPSK;
                    break;
                case WLANProfileMSMSecurityAuthEncryptionAuthentication.WPA2:
                    dcAuth = DCAuthMethod.DC_Auth_WPA2;
                    break;
                case WLANProfileMSMSecurityAuthEncryptionAuthentication.WPA2PSK:
                    dcAuth = DCAuthMethod.DC_Auth_WPA2PSK;
                    break;
            }
    
            return dcAuth;
        }

        private void SetEncryption(DCProfile dcProfile)
        {
            WLANProfileMSMSecurityAuthEncryptionEncryption encryption = WLANProfileMSMSecurityAuthEncryptionEncryption.none;
            switch (dcProfile.encryption)
            {
                case DCEncryptionMethod.DC_Encrypt_WEP40:
                case DCEncryptionMethod.DC_Encrypt_WEP104:
                    encryption = WLANProfileMSMSecurityAuthEncryptionEncryption.WEP;
                    break;

                case DCEncryptionMethod.DC_Encrypt_AES:
                    encryption = WLANProfileMSMSecurityAuthEncryptionEncryption.AES;
                    break;

                case DCEncryptionMethod.DC_Encrypt_Tkip:
                    encryption = WLANProfileMSMSecurityAuthEncryptionEncryption.TKIP;
                    break;
            }
            this.MSM.security.authEncryption.encryption = encryption;
        }

        private DCEncryptionMethod GetDCEncryption()
        {
            DCEncryptionMethod dcEncryption = DCEncryptionMethod.DC_Encrypt_Unknown;
            switch(this.MSM.security.authEncryption.encryption)
            {
                case WLANProfileMSMSecurityAuthEncryptionEncryption.none:
                    dcEncryption = DCEncryptionMethod.DC_Encrypt_None;
                    break;
                case WLANProfileMSMSecurityAuthEncryptionEncryption.WEP:
                    dcEncryption = DCEncryptionMethod.DC_Encrypt_WEP104;
                    break;
                case WLANProfileMSMSecurityAuthEncryptionEncryption.TKIP:
                    dcEncryption = DCEncryptionMethod.DC_Encrypt_Tkip;
                    break;
                case WLANProfileMSMSecurityAuthEncryptionEncryption.AES:
                    dcEncryption = DCEncryptionMethod.DC_Encrypt_AES;
                    break;
            }
            return dcEncryption;
        }

        private void SetNetworkType(DCProfile dcprofile)
        {
            switch(dcprofile.networkType)
            {
                case DCNetworkType.DC_Infrastructure:
                    this.connectionType = WLANProfileConnectionType.ESS;
                    break;
                case DCNetworkType.DC_AdHoc:
                    this.connectionType = WLANProfileConnectionType.IBSS;
                    break;
                default:
                    this.connectionType = WLANProfileConnectionType.ESS;
                    break;
            }
        }

        private DCNetworkType GetNetworkType()
        {
            DCNetworkType networkType = DCNetworkType.DC_Infrastructure;
            switch(this.connectionType)
            {
                case WLANProfileConnectionType.IBSS:
                    networkType = DCNetworkType.DC_AdHoc;
                    break;
                case WLANProfileConnectionType.ESS:
                    networkType = DCNetworkType.DC_Infrastructure;
                    break;
            }
            return networkType;
        }

        private void SetEapType(DCProfile dcprofile)
        {
            int type = 0;
            int authorid = 0;

            switch (dcprofile.eap)
            {
                case DCEapType.DC_PeapMSChap:
                    type = 25;
                    break;
                case DCEapType.DC_TLS:
                    type = 13;
                    break;
                case DCEapType.DC_CiscoLeap:
                    type = 17;
                    authorid = 9;
                    break;
                case DCEapType.DC_CiscoFast:
                    type = 43;
                    authorid = 9;
                    break;
                case DCEapType.DC_CiscoPeapGTC:
                    type = 25;
                    authorid = 9;
                    break;
                case DCEapType.DC_EapSim:
                    type = 18;
                    break;
                case DCEapType.DC_TTLS:
                    type = 21;
                    break;
            }
            this.MSM.security.OneX.EAPConfig.EapHostConfig.EapMethod.Type = (byte)type;
            this.MSM.security.OneX.EAPConfig.EapHostConfig.EapMethod.AuthorId = (uint)authorid;
        }

        private DCEapType GetEapType()
        {
            DCEapType dceap = DCEapType.DC_EapUnknown;
            int type = this.MSM.security.OneX.EAPConfig.EapHostConfig.EapMethod.Type;
            int authorid = (int)this.MSM.security.OneX.EAPConfig.EapHostConfig.EapMethod.AuthorId;
            if (type == 43 && authorid == 9)
            {
                dceap = DCEapType.DC_CiscoFast;
            }
            else if(type == 17 && authorid == 9)
            {
                dceap = DCEapType.DC_CiscoLeap;
            }
            else if(type == 25 && authorid == 9)
            {
                dceap = DCEapType.DC_CiscoPeapGTC;
            }
            else
            {
                switch (type)
                {
                    case 13:
                        dceap = DCEapType.DC_TLS;
                        break;
                    case 18:
                        dceap = DCEapType.DC_EapSim;
                        break;
                    case 21:
                        dceap = DCEapType.DC_TTLS;
                        break;
                    case 25:
                        dceap = DCEapType.DC_PeapMSChap;
                        break;
                }
            }
            return dceap;
        }

        private void SetShareKey(DCProfile dcProfile)
        {
            if (dcProfile.encryption == DCEncryptionMethod.DC_Encrypt_WEP104 || dcProfile.encryption == DCEncryptionMethod.DC_Encrypt_WEP40)
            {
                this.MSM.security.sharedKey = new WLANProfileMSMSecuritySharedKey();
                this.MSM.security.sharedKey.keyType = WLANProfileMSMSecuritySharedKeyKeyType.networkKey;
                this.MSM.security.sharedKey.keyMaterial = dcProfile.wpapsk;
            }

            else if (dcProfile.authentication == DCAuthMethod.DC_Auth_WPA2PSK || dcProfile.authentication == DCAuthMethod.DC_Auth_WPAPSK )
            {
                this.MSM.security.sharedKey = new WLANProfileMSMSecuritySharedKey();
                this.MSM.security.sharedKey.keyType = WLANProfileMSMSecuritySharedKeyKeyType.passPhrase;
                this.MSM.security.sharedKey.keyMaterial = dcProfile.wpapsk;
            }
        }

        private string GetDCWpaPSK()
        {
            string key = null;
            if(this.MSM.security.sharedKey.keyType ==  WLANProfileMSMSecuritySharedKeyKeyType.passPhrase && this.MSM.security.sharedKey.ProtectedField == false)
            {
                key= this.MSM.security.sharedKey.keyMaterial;
            }
            return key;
        }
    }    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.microsoft.com/networking/WLAN/profile/v1")]
    public class WLANProfileMSMConnectivity {
        
        private WLANProfileMSMConnectivityPhyType[] phyTypeField;
        
        private System.Xml.XmlElement[] anyField;
        
        [System.Xml.Serialization.XmlElementAttribute("phyType")]
        public WLANProfileMSMConnectivityPhyType[] phyType {
            get {
                return this.phyTypeField;
            }
            set {
                this.phyTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAnyElementAttribute()]
        public System.Xml.XmlElement[] Any {
            get {
                return this.anyField;
            }
            set {
                this.anyField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.microsoft.com/networking/WLAN/profile/v1")]
    public class WLANProfileMSMSecuritySharedKey {
        
        private WLANProfileMSMSecuritySharedKeyKeyType keyTypeField;
        
        private bool protectedField;
        
        private string keyMaterialField;
        
        private System.Xml.XmlElement[] anyField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public WLANProfileMSMSecuritySharedKeyKeyType keyType {
            get {
                return this.keyTypeField;
            }
            set {
                this.keyTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("protected", Order=1)]
        public bool ProtectedField {
            get {
                return this.protectedField;
            }
            set {
                this.protectedField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string keyMaterial {
            get {
                return this.keyMaterialField;
            }
            set {
                this.keyMaterialField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAnyElementAttribute(Order=3)]
        public System.Xml.XmlElement[] Any {
            get {
                return this.anyField;
            }
            set {
                this.anyField = value;
            }
        }
    }
}
