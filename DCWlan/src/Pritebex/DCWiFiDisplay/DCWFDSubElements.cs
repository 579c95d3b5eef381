/*
 * Converts Wi-Fi Display capability fields into the text lines the supplicant accepts, and reads
 * back the device information from a peer's sub-element hex. Each concrete class supplies an ID
 * and builds its body from its current public fields. The base ToIEString turns that into the
 * decimal ID, the body length as four hex digits, and the body as hex pairs. The shared helpers
 * turn flags into bit masks, write integers as fixed-width big-endian fields, join the parts in
 * wire order, and force MAC addresses to six bytes. The 2D and 3D video classes share one body
 * layout and differ only in the resolution bitmaps that Capabilities inserts.
 * DCWFDInfoElement.Parse walks an ID/length/body byte stream and keeps only a device information
 * body, which it decodes through DCWFDDeviceInfo.Parse.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using Pritebex.DCWlan;

namespace Pritebex.DCWiFiDisplay
{
    /// <summary>
    /// One Wi-Fi Display sub-element. ToIEString gives the text the supplicant takes for it:
    /// the sub-element ID in decimal, a space, then the hex of the 2-byte length and the body.
    /// </summary>
    public abstract class DCWFDInfoSubElement
    {
        protected abstract DCWFDSubElementID ID { get; }
        protected abstract byte[] Body();

        public string ToIEString()
        {
            // The body is built once per call, so the length prefix and the hex that follows
            // always come from the same array, and they reflect the field values at the time of
            // the call.
            byte[] body = Body();
            // Example: an ID of 1 with a 6-byte body starts the string with "1 0006". The length
            // uses uppercase hex, padded to four digits.
            StringBuilder sb = new StringBuilder(((int)ID).ToString() + " " + body.Length.ToString("X4"));
            foreach (byte b in body)
            {
                // Each byte gives exactly two uppercase hex digits with no separator, so the hex
                // part is always twice the body length.
                sb.Append(b.ToString("X2"));
            }
            return sb.ToString();
        }

        /// <summary>Bit i of the result is set when flags[i] is true.</summary>
        protected static uint Bits(params bool[] flags)
        {
            // Flags map to bits in argument order, so Bits(true, false, true) is binary 101, which
            // is 5. The callers in this file pass at most 30 flags, so every flag fits in the
            // uint.
            uint v = 0;
            for (int i = 0; i < flags.Length; i++)
            {
                if (flags[i]) v |= 1u << i;
            }
            return v;
        }

        /// <summary>Big-endian bytes of the low n bytes of v.</summary>
        protected static byte[] BE(ulong v, int n)
        {
            // The last array slot gets the lowest byte. BE(0x1234, 2) gives {0x12, 0x34}, and
            // bytes of v above the n-th are dropped: BE(0x1FF, 1) gives {0xFF}.
            byte[] b = new byte[n];
            for (int i = 0; i < n; i++)
            {
                b[n - 1 - i] = (byte)(v >> (8 * i));
            }
            return b;
        }

        protected static byte[] Join(params byte[][] parts)
        {
            // Parts are appended in argument order, so the order of arguments at each call site is
            // the byte order on the wire.
            List<byte> all = new List<byte>();
            foreach (byte[] p in parts) all.AddRange(p);
            return all.ToArray();
        }

        protected static byte[] Mac(PhysicalAddress a)
        {
            // A null address, PhysicalAddress.None (zero bytes), or any address that is not 6
            // bytes long becomes six zero bytes, so MAC fields keep a fixed width inside a body.
            byte[] b = (a == null) ? new byte[0] : a.GetAddressBytes();
            return b.Length == 6 ? b : new byte[6];
        }
    }

    /// <summary>
    /// Device information: the same fields and bitmap as DCWlan.DCDisplayDeviceInfo, with its
    /// defaults.
    /// </summary>
    public class DCWFDDeviceInfo : DCWFDInfoSubElement
    {
        /// <summary>
        /// Its numeric value is the starting value of the bitmap; Parse recovers it from bits 0-1
        /// only.
        /// </summary>
        public DCDisplayType type;
        /// <summary>
        /// sessionAvailable, preferP2P and coupledSinkByWFDSource default to true because Bitmap
        /// sets their bits only when they are false. With these defaults, and type left at its zero
        /// value, the bitmap is 0.
        /// </summary>
        public bool sessionAvailable = true;
        public bool supportWSD;
        public bool supportHDCP;
        public bool supportSync;
        public bool preferP2P = true;
        public bool coupledSinkByWFDSource = true;
        public bool coupledSinkByWFDSink;
        /// <summary>
        /// Written as a 2-byte big-endian field: 554 becomes 02 2A, and 450 in the next field
        /// becomes 01 C2.
        /// </summary>
        public int tcpPortNumber = 554;
        public int maxAverageThroughput = 450;

        protected override DCWFDSubElementID ID { get { return DCWFDSubElementID.DCWFDDeviceInfo; } }

        internal ushort Bitmap()
        {
            // Starts from the display type value and ORs in each flag bit. Three of the flags are
            // inverted: a false value sets the bit.
            int w = (int)type;
            if (!coupledSinkByWFDSource) w |= (int)WFDInfoBitMaps.CoupledSourceNotSupport;
            if (coupledSinkByWFDSink) w |= (int)WFDInfoBitMaps.CoupledSinkSupport;
            if (!sessionAvailable) w |= (int)WFDInfoBitMaps.NotWFDSession;
            if (supportWSD) w |= (int)WFDInfoBitMaps.WSDSupporte;
            if (!preferP2P) w |= (int)WFDInfoBitMaps.PreferConnTDLS;
            if (supportHDCP) w |= (int)WFDInfoBitMaps.HDCPSupport;
            if (supportSync) w |= (int)WFDInfoBitMaps.SyncSupport;
            // Only the low 16 bits are kept for the 2-byte field.
            return (ushort)w;
        }

        protected override byte[] Body()
        {
            // The body is 6 bytes: the bitmap, the port and the throughput, each 2 bytes
            // big-endian. With the defaults and a zero type it is 00 00 02 2A 01 C2.
            return Join(BE(Bitmap(), 2), BE((ulong)tcpPortNumber, 2), BE((ulong)maxAverageThroughput, 2));
        }

        /// <summary>Reads a device information body (6 bytes, big-endian).</summary>
        internal static DCWFDDeviceInfo Parse(byte[] b, int off)
        {
            // Precondition: b holds at least six bytes from off; DCWFDInfoElement.Parse only calls
            // this when the sub-element length is 6 or more. The bitmap is read big-endian, the
            // reverse of BE.
            int w = (b[off] << 8) | b[off + 1];
            DCWFDDeviceInfo d = new DCWFDDeviceInfo();
            d.type = (DCDisplayType)(w & 0x3);
            // Read inverted, to mirror Bitmap: the flag is true when its bit is clear.
            d.coupledSinkByWFDSource = 0 == (w & (int)WFDInfoBitMaps.CoupledSourceNotSupport);
            d.coupledSinkByWFDSink = 0 != (w & (int)WFDInfoBitMaps.CoupledSinkSupport);
            // Any set bit under mask 0x30 (bits 4-5) makes sessionAvailable false.
            d.sessionAvailable = 0 == (w & 0x30);
            d.supportWSD = 0 != (w & (int)WFDInfoBitMaps.WSDSupporte);
            d.supportHDCP = 0 != (w & (int)WFDInfoBitMaps.HDCPSupport);
            d.supportSync = 0 != (w & (int)WFDInfoBitMaps.SyncSupport);
            d.preferP2P = 0 == (w & (int)WFDInfoBitMaps.PreferConnTDLS);
            // The port and the throughput are read big-endian, so 02 2A gives 554.
            d.tcpPortNumber = (b[off + 2] << 8) | b[off + 3];
            d.maxAverageThroughput = (b[off + 4] << 8) | b[off + 5];
            return d;
        }
    }

    public class DCWFDAssociatedBSSID : DCWFDInfoSubElement
    {
        /// <summary>
        /// Left as None, the body is six zero bytes.
        /// </summary>
        public PhysicalAddress associatedBSSID = PhysicalAddress.None;
        protected override DCWFDSubElementID ID { get { return DCWFDSubElementID.DCWFDAssociatedBSSID; } }
        protected override byte[] Body() { return Mac(associatedBSSID); }
    }

    public class DCWFDAudioFormats : DCWFDInfoSubElement
    {
        public bool LPCMModesSupport2ChannelLPCMAudio;
        public bool LPCMModesSupportOtherAudioFormat;
        public int LPCMDecoderLatency;
        public bool ACCModesSupport2Channel;
        public bool ACCModesSupport4Channel;
        public bool ACCModesSupport6Channel;
        public bool ACCModesSupport8Channel;
        public int ACCDecoderLatency;
        public bool AC3ModesSupport2Channel;
        public bool AC3ModesSupport4Channel;
        public bool AC3ModesSupport6Channel;
        public int AC3DecoderLatency;

        protected override DCWFDSubElementID ID { get { return DCWFDSubElementID.DCWFDAudioFormats; } }
        protected override byte[] Body()
        {
            // The body is 15 bytes: for LPCM, AAC and AC3 in that order, a 4-byte mode bitmap and
            // then a 1-byte latency. For LPCM, the other-format flag is bit 0 and the 2-channel
            // flag is bit 1. Each latency keeps only its low byte, so 300 is written as 0x2C.
            return Join(
                BE(Bits(LPCMModesSupportOtherAudioFormat, LPCMModesSupport2ChannelLPCMAudio), 4), BE((ulong)LPCMDecoderLatency, 1),
                BE(Bits(ACCModesSupport2Channel, ACCModesSupport4Channel, ACCModesSupport6Channel, ACCModesSupport8Channel), 4), BE((ulong)ACCDecoderLatency, 1),
                BE(Bits(AC3ModesSupport2Channel, AC3ModesSupport4Channel, AC3ModesSupport6Channel), 4), BE((ulong)AC3DecoderLatency, 1));
        }
    }

    /// <summary>H.264 codec fields shared by the 2D and 3D video format sub-elements.</summary>
    public abstract class DCWFDVideoCodecBase : DCWFDInfoSubElement
    {
        /// <summary>
        /// Written as one byte at the very start of the body.
        /// </summary>
        public NativeResolutionRefreshRateIndexes nativeResolutionRefreshRateIndex;
        public bool profileCBP;
        public bool profileCHP;
        public bool LevelsH264L3_1;
        public bool LevelsH264L3_2;
        public bool LevelsH264L4;
        public bool LevelsH264L4_1;
        public bool LevelsH264L4_2;
        /// <summary>
        /// Written as 1 byte; minSliceSizeField below takes 2 bytes.
        /// </summary>
        public int latencyField;
        public int minSliceSizeField;
        public int sliceEncodingParAllowedNumberSlicesPerPictureMinus1;
        public int sliceEncodingParRatioOfMaxMinSliceSize;
        public bool videoFrameRateControlSupported;
        public int videoFrameRateControlAllowedTimeInterval;
        public bool videoFrameRateControlChangeSupported;

        /// <summary>The resolution bitmaps that sit between the level and latency fields.</summary>
        protected abstract byte[] Capabilities();

        protected override byte[] Body()
        {
            // The low 10 bits hold slices-per-picture minus 1, and bits 10-13 hold the size ratio;
            // larger values are masked off. Example: 2 and 4 give 2 | (4 << 10) = 0x1002, written
            // as 10 02.
            uint sliceEnc = (uint)(sliceEncodingParAllowedNumberSlicesPerPictureMinus1 & 0x3FF) | (uint)((sliceEncodingParRatioOfMaxMinSliceSize & 0xF) << 10);
            // Bit 0 is supported, bits 1-3 are the interval (masked to 0-7), and bit 4 is change
            // supported. Example: true, 2, true gives 1 | 4 | 0x10 = 0x15.
            uint frameRate = Bits(videoFrameRateControlSupported) | (uint)((videoFrameRateControlAllowedTimeInterval & 0x7) << 1) | (videoFrameRateControlChangeSupported ? 0x10u : 0);
            // Layout: the index, a zero byte, the profile bits, the level bits, the subclass
            // capabilities, then latency, minimum slice size, slice encoding and frame-rate
            // control. The fixed part is 10 bytes, so the 2D body is 22 bytes and the 3D body is
            // 18.
            return Join(
                BE((ulong)nativeResolutionRefreshRateIndex, 1), BE(0, 1),
                BE(Bits(profileCBP, profileCHP), 1),
                BE(Bits(LevelsH264L3_1, LevelsH264L3_2, LevelsH264L4, LevelsH264L4_1, LevelsH264L4_2), 1),
                Capabilities(),
                BE((ulong)latencyField, 1), BE((ulong)minSliceSizeField, 2), BE(sliceEnc, 2), BE(frameRate, 1));
        }
    }

    public class DCWFDVideoFormats : DCWFDVideoCodecBase
    {
        public bool CEAResolutionRefreshRate640x480P60, CEAResolutionRefreshRate720x480P60, CEAResolutionRefreshRate720x480I60,
            CEAResolutionRefreshRate720x576P50, CEAResolutionRefreshRate720x576I50, CEAResolutionRefreshRate1280x720P30,
            CEAResolutionRefreshRate1280x720P60, CEAResolutionRefreshRate1920x1080P30, CEAResolutionRefreshRate1920x1080P60,
            CEAResolutionRefreshRate1920x1080I60, CEAResolutionRefreshRate1280x720P25, CEAResolutionRefreshRate1280x720P50,
            CEAResolutionRefreshRate1920x1080P25, CEAResolutionRefreshRate1920x1080P50, CEAResolutionRefreshRate1920x1080I50,
            CEAResolutionRefreshRate1280x720P24, CEAResolutionRefreshRate1920x1080P24;
        public bool VESAResolutionRefreshRate800x600P30, VESAResolutionRefreshRate800x600P60, VESAResolutionRefreshRate1024x768P30,
            VESAResolutionRefreshRate1024x768P60, VESAResolutionRefreshRate1152x864P30, VESAResolutionRefreshRate1152x864P60,
            VESAResolutionRefreshRate1280x768P30, VESAResolutionRefreshRate1280x768P60, VESAResolutionRefreshRate1280x800P30,
            VESAResolutionRefreshRate1280x800P60, VESAResolutionRefreshRate1360x768P30, VESAResolutionRefreshRate1360x768P60,
            VESAResolutionRefreshRate1366x768P30, VESAResolutionRefreshRate1366x768P60, VESAResolutionRefreshRate1280x1024P30,
            VESAResolutionRefreshRate1280x1024P60, VESAResolutionRefreshRate1400x1050P30, VESAResolutionRefreshRate1400x1050P60,
            VESAResolutionRefreshRate1440x900P30, VESAResolutionRefreshRate1440x900P60, VESAResolutionRefreshRate1600x900P30,
            VESAResolutionRefreshRate1600x900P60, VESAResolutionRefreshRate1600x1200P30, VESAResolutionRefreshRate1600x1200P60,
            VESAResolutionRefreshRate1680x1024P30, VESAResolutionRefreshRate1680x1024P60, VESAResolutionRefreshRate1680x1050P30,
            VESAResolutionRefreshRate1680x1050P60, VESAResolutionRefreshRate1920x1200P30, VESAResolutionRefreshRate1920x1200P60;
        public bool HHResolutionRefreshRate800x480P30, HHResolutionRefreshRate800x480P60, HHResolutionRefreshRate854x480P30,
            HHResolutionRefreshRate854x480P60, HHResolutionRefreshRate864x480P30, HHResolutionRefreshRate864x480P60,
            HHResolutionRefreshRate640x360P30, HHResolutionRefreshRate640x360P60, HHResolutionRefreshRate960x540P30,
            HHResolutionRefreshRate960x540P60, HHResolutionRefreshRate848x480P30, HHResolutionRefreshRate848x480P60;

        protected override DCWFDSubElementID ID { get { return DCWFDSubElementID.DCWFDVideoFormats; } }
        protected override byte[] Capabilities()
        {
            // The CEA, VESA and HH lists set bits 0-16, 0-29 and 0-11 in declaration order. Each
            // list goes into its own 4-byte big-endian field.
            uint cea = Bits(CEAResolutionRefreshRate640x480P60, CEAResolutionRefreshRate720x480P60, CEAResolutionRefreshRate720x480I60,
                CEAResolutionRefreshRate720x576P50, CEAResolutionRefreshRate720x576I50, CEAResolutionRefreshRate1280x720P30,
                CEAResolutionRefreshRate1280x720P60, CEAResolutionRefreshRate1920x1080P30, CEAResolutionRefreshRate1920x1080P60,
                CEAResolutionRefreshRate1920x1080I60, CEAResolutionRefreshRate1280x720P25, CEAResolutionRefreshRate1280x720P50,
                CEAResolutionRefreshRate1920x1080P25, CEAResolutionRefreshRate1920x1080P50, CEAResolutionRefreshRate1920x1080I50,
                CEAResolutionRefreshRate1280x720P24, CEAResolutionRefreshRate1920x1080P24);
            uint vesa = Bits(VESAResolutionRefreshRate800x600P30, VESAResolutionRefreshRate800x600P60, VESAResolutionRefreshRate1024x768P30,
                VESAResolutionRefreshRate1024x768P60, VESAResolutionRefreshRate1152x864P30, VESAResolutionRefreshRate1152x864P60,
                VESAResolutionRefreshRate1280x768P30, VESAResolutionRefreshRate1280x768P60, VESAResolutionRefreshRate1280x800P30,
                VESAResolutionRefreshRate1280x800P60, VESAResolutionRefreshRate1360x768P30, VESAResolutionRefreshRate1360x768P60,
                VESAResolutionRefreshRate1366x768P30, VESAResolutionRefreshRate1366x768P60, VESAResolutionRefreshRate1280x1024P30,
                VESAResolutionRefreshRate1280x1024P60, VESAResolutionRefreshRate1400x1050P30, VESAResolutionRefreshRate1400x1050P60,
                VESAResolutionRefreshRate1440x900P30, VESAResolutionRefreshRate1440x900P60, VESAResolutionRefreshRate1600x900P30,
                VESAResolutionRefreshRate1600x900P60, VESAResolutionRefreshRate1600x1200P30, VESAResolutionRefreshRate1600x1200P60,
                VESAResolutionRefreshRate1680x1024P30, VESAResolutionRefreshRate1680x1024P60, VESAResolutionRefreshRate1680x1050P30,
                VESAResolutionRefreshRate1680x1050P60, VESAResolutionRefreshRate1920x1200P30, VESAResolutionRefreshRate1920x1200P60);
            uint hh = Bits(HHResolutionRefreshRate800x480P30, HHResolutionRefreshRate800x480P60, HHResolutionRefreshRate854x480P30,
                HHResolutionRefreshRate854x480P60, HHResolutionRefreshRate864x480P30, HHResolutionRefreshRate864x480P60,
                HHResolutionRefreshRate640x360P30, HHResolutionRefreshRate640x360P60, HHResolutionRefreshRate960x540P30,
                HHResolutionRefreshRate960x540P60, HHResolutionRefreshRate848x480P30, HHResolutionRefreshRate848x480P60);
            // Always 12 bytes, CEA first, then VESA, then HH.
            return Join(BE(cea, 4), BE(vesa, 4), BE(hh, 4));
        }
    }

    public class DCWFD3DVideoFormats : DCWFDVideoCodecBase
    {
        public bool D3Cap1920x540p540p24TopBottom, D3Cap1280x360p360p60TopBottom, D3Cap1280x360p360p50TopBottom,
            D3Cap1920x1080p24x2FrameSeq, D3Cap1280x720p60x2FrameSeq, D3Cap1280x720p30x2FrameSeq,
            D3Cap1280x720p50x2FrameSeq, D3Cap1280x720p25x2FrameSeq, D3Cap1920x1080p45p1080p24FrameParking,
            D3Cap1280x720p30p720p60FrameParking, D3Cap1280x720p30p720p30FrameParking, D3Cap1280x720p30p720p50FrameParking,
            D3Cap1280x720p30p720p25FrameParking, D3Cap960p960x1080i60SideBySide, D3Cap960p960x1080i50SideBySide;

        protected override DCWFDSubElementID ID { get { return DCWFDSubElementID.DCWFD3DVideoFormats; } }
        protected override byte[] Capabilities()
        {
            // The 15 flags fill bits 0-14 of an 8-byte big-endian field, so its first six bytes
            // are always zero.
            return BE(Bits(D3Cap1920x540p540p24TopBottom, D3Cap1280x360p360p60TopBottom, D3Cap1280x360p360p50TopBottom,
                D3Cap1920x1080p24x2FrameSeq, D3Cap1280x720p60x2FrameSeq, D3Cap1280x720p30x2FrameSeq,
                D3Cap1280x720p50x2FrameSeq, D3Cap1280x720p25x2FrameSeq, D3Cap1920x1080p45p1080p24FrameParking,
                D3Cap1280x720p30p720p60FrameParking, D3Cap1280x720p30p720p30FrameParking, D3Cap1280x720p30p720p50FrameParking,
                D3Cap1280x720p30p720p25FrameParking, D3Cap960p960x1080i60SideBySide, D3Cap960p960x1080i50SideBySide), 8);
        }
    }

    public class DCWFDContentProtection : DCWFDInfoSubElement
    {
        public bool contentProtectionHDCP20Supported;
        protected override DCWFDSubElementID ID { get { return DCWFDSubElementID.DCWFDContentProtection; } }
        /// <summary>
        /// One byte, with only bit 0 able to be set.
        /// </summary>
        protected override byte[] Body() { return BE(Bits(contentProtectionHDCP20Supported), 1); }
    }

    public class DCWFDCoupledSinkInfo : DCWFDInfoSubElement
    {
        public bool coupled;
        public bool teardownCoupling;
        public PhysicalAddress coupledDeviceAddress = PhysicalAddress.None;
        protected override DCWFDSubElementID ID { get { return DCWFDSubElementID.DCWFDCoupledSinkInfo; } }
        /// <summary>
        /// Teardown takes precedence: teardown gives 2 whether or not coupled is set, coupled alone
        /// gives 1, and neither gives 0.
        /// </summary>
        internal byte Status() { return (byte)(teardownCoupling ? 2 : coupled ? 1 : 0); }
        /// <summary>
        /// 7 bytes: the status byte, then the 6-byte coupled device address.
        /// </summary>
        protected override byte[] Body() { return Join(new byte[] { Status() }, Mac(coupledDeviceAddress)); }
    }

    public class DCWFDExtendedCapability : DCWFDInfoSubElement
    {
        public bool extendedCapabilityUIBCSupported;
        public bool extendedCapabilityI2CReadWriteSupported;
        public bool extendedCapabilityPreferredDisplayModeSupported;
        protected override DCWFDSubElementID ID { get { return DCWFDSubElementID.DCWFDExtendedCapability; } }
        protected override byte[] Body()
        {
            // Two bytes: UIBC is bit 0, I2C read/write is bit 1, and preferred display mode is bit
            // 2.
            return BE(Bits(extendedCapabilityUIBCSupported, extendedCapabilityI2CReadWriteSupported, extendedCapabilityPreferredDisplayModeSupported), 2);
        }
    }

    public class DCWFDLocalIPAddress : DCWFDInfoSubElement
    {
        /// <summary>
        /// The default IPAddress.Any yields four zero address bytes after the version byte.
        /// </summary>
        public IPAddress ipAddress = IPAddress.Any;
        protected override DCWFDSubElementID ID { get { return DCWFDSubElementID.DCWFDLocalIPAddress; } }
        /// <summary>Version 1 (IPv4) followed by the 4 address bytes.</summary>
        protected override byte[] Body() { return Join(new byte[] { 1 }, ipAddress.GetAddressBytes()); }
    }

    /// <summary>One device of a group, as listed in the session information sub-element.</summary>
    public class DCWFDDeviceInfoDescriptor
    {
        public PhysicalAddress deviceAddress = PhysicalAddress.None;
        public PhysicalAddress associatedBSSID = PhysicalAddress.None;
        /// <summary>
        /// Session info reads only Bitmap() and maxAverageThroughput from here; the port is not
        /// written.
        /// </summary>
        public DCWFDDeviceInfo deviceInfo = new DCWFDDeviceInfo();
        /// <summary>
        /// Only its Status() is written. The address in the descriptor comes from
        /// coupledSinkAddress, not from this object.
        /// </summary>
        public DCWFDCoupledSinkInfo coupledSinkInfo = new DCWFDCoupledSinkInfo();
        public PhysicalAddress coupledSinkAddress = PhysicalAddress.None;
    }

    public class DCWFDSessionInfo : DCWFDInfoSubElement
    {
        public List<DCWFDDeviceInfoDescriptor> descriptors = new List<DCWFDDeviceInfoDescriptor>();
        protected override DCWFDSubElementID ID { get { return DCWFDSubElementID.DCWFDSessionInfo; } }
        /// <summary>Each descriptor: length 23, address, BSSID, info bitmap, throughput, coupled sink status and address.</summary>
        protected override byte[] Body()
        {
            // Each descriptor adds 24 bytes: the length byte 23, then 6+6+2+2+1+6 = 23 bytes of
            // fields. An empty list gives an empty body, and ToIEString then writes the length as
            // 0000.
            List<byte> all = new List<byte>();
            foreach (DCWFDDeviceInfoDescriptor d in descriptors)
            {
                all.AddRange(Join(new byte[] { 23 }, Mac(d.deviceAddress), Mac(d.associatedBSSID), BE(d.deviceInfo.Bitmap(), 2),
                    BE((ulong)d.deviceInfo.maxAverageThroughput, 2), new byte[] { d.coupledSinkInfo.Status() }, Mac(d.coupledSinkAddress)));
            }
            return all.ToArray();
        }
    }

    /// <summary>The Wi-Fi Display sub-elements a peer advertised.</summary>
    public class DCWFDInfoElement
    {
        /// <summary>
        /// Stays null unless a device information sub-element of at least 6 bytes was found.
        /// </summary>
        private DCWFDDeviceInfo _deviceInfo;

        public DCWFDDeviceInfo DCWFDDeviceInfoSub { get { return _deviceInfo; } }

        /// <summary>
        /// Reads the peer's sub-elements (hex: ID, 2-byte length, body, repeated). Returns null
        /// when there are none.
        /// </summary>
        internal static DCWFDInfoElement Parse(string hex)
        {
            // Null or empty input returns null. Any other input returns an element, whose
            // DCWFDDeviceInfoSub may still be null.
            if (string.IsNullOrEmpty(hex)) return null;
            // An odd trailing hex digit is ignored. A non-hex pair makes Convert.ToByte throw a
            // FormatException.
            byte[] b = new byte[hex.Length / 2];
            for (int i = 0; i < b.Length; i++) b[i] = Convert.ToByte(hex.Substring(2 * i, 2), 16);
            DCWFDInfoElement e = new DCWFDInfoElement();
            // Each sub-element needs a 3-byte header: a 1-byte ID and a 2-byte big-endian length.
            for (int off = 0; off + 3 <= b.Length; )
            {
                int len = (b[off + 1] << 8) | b[off + 2];
                // A sub-element whose body runs past the end stops the scan; results from earlier
                // sub-elements are kept.
                if (off + 3 + len > b.Length) break;
                // A shorter device information body is skipped. If several appear, the last one
                // read wins.
                if (b[off] == (byte)DCWFDSubElementID.DCWFDDeviceInfo && len >= 6)
                {
                    e._deviceInfo = DCWFDDeviceInfo.Parse(b, off + 3);
                }
                // Skips the header and the body; a zero length still advances by 3, so the loop
                // always ends.
                off += 3 + len;
            }
            return e;
        }
    }
}
