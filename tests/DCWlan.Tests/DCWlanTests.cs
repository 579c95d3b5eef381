/*
 * These tests check DCWlan's conversions and persistence. They cover WlanAdapter's static methods
 * that turn DCProfile and DCHostProfile into WLAN profile XML and back, and that map frequencies
 * and PHY types to channels and bands. They also cover WpaWlanAdapter's saving and reloading of
 * P2P groups, and the hex strings of the Wi-Fi Display sub-elements. Most tests only compare
 * values. The persisted-group tests write under local application data in a folder named by a new
 * Guid, load it through a private method by reflection, and delete it in Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Reflection;
using Pritebex.DCWiFiDisplay;
using Pritebex.DCWlan;
using Xunit;

public class ProfileXmlTests
{
    [Fact]
    public void PskProfileRoundTripsThroughWlanProfileXml()
    {
        // networkType is left unset, yet the profile reads back as infrastructure.
        DCProfile p = new DCProfile { profileName = "home", ssid = "HomeNet", autoConnect = true, authentication = DCAuthMethod.DC_Auth_WPA2PSK, encryption = DCEncryptionMethod.DC_Encrypt_AES, wpapsk = "secret123" };
        string xml = WlanAdapter.ToXml(p);
        Assert.Contains("<authentication>WPA2PSK</authentication>", xml);
        // A WPA2-PSK key is written as a passphrase.
        Assert.Contains("<keyType>passPhrase</keyType>", xml);

        DCProfile back = WlanAdapter.FromXml(xml);
        Assert.Equal("home", back.profileName);
        Assert.Equal("HomeNet", back.ssid);
        Assert.True(back.autoConnect);
        Assert.Equal(DCAuthMethod.DC_Auth_WPA2PSK, back.authentication);
        Assert.Equal(DCEncryptionMethod.DC_Encrypt_AES, back.encryption);
        Assert.Equal("secret123", back.wpapsk);
        Assert.Equal(DCNetworkType.DC_Infrastructure, back.networkType);
    }

    [Fact]
    public void WepAdHocProfileKeepsNetworkKeyButNoPassphrase()
    {
        DCProfile p = new DCProfile { profileName = "adhoc", ssid = "Peer", networkType = DCNetworkType.DC_AdHoc, authentication = DCAuthMethod.DC_Auth_Open, encryption = DCEncryptionMethod.DC_Encrypt_WEP40, wpapsk = "12345" };
        string xml = WlanAdapter.ToXml(p);
        Assert.Contains("<keyType>networkKey</keyType>", xml);
        DCProfile back = WlanAdapter.FromXml(xml);
        Assert.Equal(DCNetworkType.DC_AdHoc, back.networkType);
        // WEP40 reads back as WEP104, and a key written as networkKey does not come back in
        // wpapsk.
        Assert.Equal(DCEncryptionMethod.DC_Encrypt_WEP104, back.encryption);
        Assert.Null(back.wpapsk);
    }

    [Fact]
    public void HostProfileKeepsItsHostSettings()
    {
        DCHostProfile h = new DCHostProfile { profileName = "host", ssid = "DIRECT-ab", authentication = DCAuthMethod.DC_Auth_WPA2PSK, encryption = DCEncryptionMethod.DC_Encrypt_AES, wpapsk = "pw12345678", hostChannel = 6, enableICS = true };
        h.bssid = PhysicalAddress.Parse("02-11-22-33-44-55");
        h.p2pSettings.go_intent = 12;
        h.dhcpSettings.subnet = IPAddress.Parse("10.1.2.0");

        // The as cast gives null if FromXml returned a plain DCProfile, which NotNull then
        // reports.
        DCHostProfile back = WlanAdapter.FromXml(WlanAdapter.ToXml(h)) as DCHostProfile;
        Assert.NotNull(back);
        Assert.Equal("DIRECT-ab", back.ssid);
        Assert.Equal(12, back.p2pSettings.go_intent);
        Assert.Equal(IPAddress.Parse("10.1.2.0"), back.dhcpSettings.subnet);
        Assert.Equal(h.bssid, back.bssid);
        Assert.Equal(6u, back.hostChannel);
        Assert.True(back.enableICS);
    }

    [Fact]
    public void ManualCckmAndEnterpriseProfilesKeepTheirSettings()
    {
        // autoConnect false gives manual connection mode, and CCKM authentication writes that OUI
        // element.
        Assert.Contains("<connectionMode>manual</connectionMode>", WlanAdapter.ToXml(new DCProfile { ssid = "Cafe", autoConnect = false }));
        Assert.Contains("<OUI>00037F</OUI>", WlanAdapter.ToXml(new DCProfile { ssid = "Cafe", authentication = DCAuthMethod.DC_Auth_CCKM }));
        // All three 802.1X methods write useOneX and the EAP type 25 of DC_PeapMSChap, yet FromXml
        // still tells them apart.
        foreach (DCAuthMethod m in new[] { DCAuthMethod.DC_Auth_WPA, DCAuthMethod.DC_Auth_WPA2, DCAuthMethod.DC_Auth_OneX })
        {
            string xml = WlanAdapter.ToXml(new DCProfile { ssid = "Corp", authentication = m, encryption = DCEncryptionMethod.DC_Encrypt_AES, eap = DCEapType.DC_PeapMSChap });
            Assert.Contains("<useOneX>true</useOneX>", xml);
            Assert.Contains(">25</Type>", xml);
            Assert.Equal(m, WlanAdapter.FromXml(xml).authentication);
        }
    }
}

public class ChannelTests
{
    [Fact]
    public void FrequenciesAndPhyTypesMapToChannelsAndBands()
    {
        // The frequency may be in MHz (2412) or kHz (2437000, channel 6); 2484 is channel 14.
        Assert.Equal(1u, WlanAdapter.ConvertGHztoCh(2412, DCWirelessBand.DC_DOT11G));
        Assert.Equal(6u, WlanAdapter.ConvertGHztoCh(2437000, DCWirelessBand.DC_DOT11G)); // kHz
        Assert.Equal(14u, WlanAdapter.ConvertGHztoCh(2484, DCWirelessBand.DC_DOT11G));
        // 5180 is channel 36 only for an 802.11a band. The same frequency with band G, or a
        // frequency of 0, gives 0.
        Assert.Equal(36u, WlanAdapter.ConvertGHztoCh(5180, DCWirelessBand.DC_DOT11A));
        Assert.Equal(0u, WlanAdapter.ConvertGHztoCh(5180, DCWirelessBand.DC_DOT11G));
        Assert.Equal(0u, WlanAdapter.ConvertGHztoCh(0, DCWirelessBand.DC_DOT11G));

        Assert.Equal(DCWirelessBand.DC_DOT11B, WlanAdapter.ConvertPhyTypeToBand(_DOT11_PHY_TYPE.dot11_phy_type_hrdsss));
        Assert.Equal(DCWirelessBand.DC_DOT11A, WlanAdapter.ConvertPhyTypeToBand(_DOT11_PHY_TYPE.dot11_phy_type_ofdm));
        Assert.Equal(DCWirelessBand.DC_DOT11G, WlanAdapter.ConvertPhyTypeToBand(_DOT11_PHY_TYPE.dot11_phy_type_erp));
        Assert.Equal(DCWirelessBand.DC_DOT11N, WlanAdapter.ConvertPhyTypeToBand(_DOT11_PHY_TYPE.dot11_phy_type_ht));
        // A PHY type without a band, such as FHSS, maps to DC_DOT11_Unknown.
        Assert.Equal(DCWirelessBand.DC_DOT11_Unknown, WlanAdapter.ConvertPhyTypeToBand(_DOT11_PHY_TYPE.dot11_phy_type_fhss));
    }
}

public class PersistedGroupTests : IDisposable
{
    /// <summary>
    /// A new Guid per test instance keeps each test's saved groups in a folder of their own.
    /// </summary>
    private Guid _guid = Guid.NewGuid();
    private PhysicalAddress _peer = PhysicalAddress.Parse("12-AA-BB-CC-DD-EE");

    /// <summary>
    /// A fresh adapter with the same Guid reloads what an earlier one saved, as after a restart.
    /// The private loader is found by name, so renaming it makes GetMethod return null and Invoke
    /// throw.
    /// </summary>
    private WpaWlanAdapter Adapter()
    {
        WpaWlanAdapter a = new WpaWlanAdapter(_guid);
        a.m_intfGuid = _guid;
        typeof(WpaWlanAdapter).GetMethod("_LoadP2pProfiles", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(a, null);
        return a;
    }

    private void Save(WpaWlanAdapter a)
    {
        DCHostProfile group = new DCHostProfile { profileName = "DIRECT-xy", ssid = "DIRECT-xy", wpapsk = "grouppass" };
        group.bssid = PhysicalAddress.Parse("02-00-00-00-00-01");
        DCDeviceImpl dev = new DCDeviceImpl(_peer);
        dev.p2pDevice = new DCP2PDeviceImpl(_peer);
        // Saves one group together with the single peer device that belongs to it.
        a.SaveP2pNetwork(group, new List<DCDevice> { dev });
    }

    [Fact]
    public void SavedGroupIsFoundAgainAfterReload()
    {
        Save(Adapter());

        WpaWlanAdapter reloaded = Adapter();
        // The DCRawDevice cast picks the overload that returns bool; the DCP2PDeviceImpl overload
        // returns the group's name.
        Assert.True(reloaded.IsReconnectable(new DCP2PDeviceImpl(_peer) as DCRawDevice));
        Assert.Equal("DIRECT-xy", reloaded.IsReconnectable(new DCP2PDeviceImpl(_peer)));
        // the first hex digit is not compared
        Assert.Equal("DIRECT-xy", reloaded.IsReconnectable(new DCP2PDeviceImpl(PhysicalAddress.Parse("02-AA-BB-CC-DD-EE"))));
        Assert.Contains(_peer, reloaded.GetReconnectableDevices());
        // A peer with the same first byte but different later bytes matches no group.
        Assert.False(reloaded.IsReconnectable(new DCP2PDeviceImpl(PhysicalAddress.Parse("12-00-00-00-00-00")) as DCRawDevice));
    }

    [Fact]
    public void RemovedDeviceIsGoneAfterReload()
    {
        WpaWlanAdapter a = Adapter();
        Save(a);
        // The first removal finds the device; the second finds nothing and returns false.
        Assert.True(a.RemoveReconnectable(new DCP2PDeviceImpl(_peer)));
        Assert.False(a.RemoveReconnectable(new DCP2PDeviceImpl(_peer)));

        // A newly loaded adapter shows the removal was saved, not just made in memory.
        Assert.False(Adapter().IsReconnectable(new DCP2PDeviceImpl(_peer) as DCRawDevice));
    }

    public void Dispose()
    {
        // Removes this test's P2P folder, if one was written.
        string dir = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Pritebex\DirectConnect\Profiles\P2P\p2p_" + _guid;
        if (Directory.Exists(dir)) Directory.Delete(dir, true);
    }
}

public class DisplayIETests
{
    [Fact]
    public void DeviceInfoIsWrittenAndReadBack()
    {
        DCWFDDeviceInfo info = new DCWFDDeviceInfo();
        // A sub-element string is its id, a space, a four-digit hex byte count, then the bytes;
        // 0006 here covers the twelve digits that follow.
        Assert.Equal("0 00060000022A01C2", info.ToIEString());

        info.type = Pritebex.DCWiFiDisplay.DCDisplayType.PrimarySink;
        info.coupledSinkByWFDSource = false;
        info.sessionAvailable = false;
        info.supportHDCP = true;
        info.tcpPortNumber = 7236;
        // The middle two bytes hold the TCP port: 7236 is 1C44 in hex, which replaced 022A.
        Assert.Equal("0 000601151C4401C2", info.ToIEString());

        string ie = info.ToIEString();
        // Parse takes the id as two hex digits, so the leading "0 " is replaced by "00"; an empty
        // string parses to null.
        DCWFDDeviceInfo back = DCWFDInfoElement.Parse("00" + ie.Substring(2)).DCWFDDeviceInfoSub;
        Assert.Equal(Pritebex.DCWiFiDisplay.DCDisplayType.PrimarySink, back.type);
        Assert.False(back.coupledSinkByWFDSource);
        Assert.False(back.sessionAvailable);
        Assert.True(back.supportHDCP);
        Assert.Equal(7236, back.tcpPortNumber);
        Assert.Null(DCWFDInfoElement.Parse(""));
    }

    [Fact]
    public void OtherSubElementsHaveTheirIdLengthAndBits()
    {
        // Length 0005 covers one byte ahead of the four address bytes C0 A8 01 01 of 192.168.1.1.
        Assert.Equal("8 000501C0A80101", new DCWFDLocalIPAddress { ipAddress = IPAddress.Parse("192.168.1.1") }.ToIEString());
        Assert.Equal("1 0006001122334455", new DCWFDAssociatedBSSID { associatedBSSID = PhysicalAddress.Parse("00-11-22-33-44-55") }.ToIEString());
        // Length 7 is one status byte (02 with both flags set) plus the six-byte address.
        Assert.Equal("6 0007020A0B0C0D0E0F", new DCWFDCoupledSinkInfo { coupled = true, teardownCoupling = true, coupledDeviceAddress = PhysicalAddress.Parse("0A-0B-0C-0D-0E-0F") }.ToIEString());
        Assert.Equal("7 00020005", new DCWFDExtendedCapability { extendedCapabilityUIBCSupported = true, extendedCapabilityPreferredDisplayModeSupported = true }.ToIEString());

        DCWFDVideoFormats v = new DCWFDVideoFormats { profileCBP = true, LevelsH264L3_1 = true, CEAResolutionRefreshRate640x480P60 = true, CEAResolutionRefreshRate1920x1080P30 = true, HHResolutionRefreshRate848x480P60 = true, minSliceSizeField = 0x102 };
        // Length 0016 is 22 bytes, the 44 hex digits of the nine fields concatenated after it;
        // minSliceSizeField 0x102 appears as 0102.
        Assert.Equal("3 0016" + "0000" + "0101" + "00000081" + "00000000" + "00000800" + "00" + "0102" + "0000" + "00", v.ToIEString());

        DCWFDAudioFormats a = new DCWFDAudioFormats { LPCMModesSupport2ChannelLPCMAudio = true, ACCModesSupport8Channel = true, AC3DecoderLatency = 3 };
        // Three five-byte groups make length 000F (15), and the decoder latency 3 is the last
        // byte.
        Assert.Equal("2 000F" + "0000000200" + "0000000800" + "0000000003", a.ToIEString());
    }
}
