/*
 * Converts between display information element bytes and a set of device fields (type, capability
 * flags, TCP port, maximum average throughput), and builds a command string from those fields. The
 * byte-array constructor checks a two-byte header and then reads up to three little-endian 16-bit
 * words. The parameterless constructor sets default values. FormatToDisplayIECmd packs the flags
 * back into one word using the same WFDInfoBitMaps bits, then appends the port and throughput as
 * hex.
 */
using System;

namespace Pritebex.DCWlan
{
    public class DCDisplayDeviceInfo
    {
        public DCDisplayType type;
        public bool sessionAvailable;
        public bool supportWSD;
        public bool supportHDCP;
        public bool supportSync;
        public bool preferP2P;
        public bool coupledSinkByWFDSource;
        public bool coupledSinkByWFDSink;
        public int tcpPortNumber;
        public int maxAverageThroughput;
        /// <summary>
        /// The first byte must be 1 and the second must equal the number of bytes that follow,
        /// otherwise ArgumentException is thrown. A word missing from short input is read as zero,
        /// so with fewer than 4 bytes the result is type Source, session available and preferP2P
        /// true.
        /// </summary>
        public DCDisplayDeviceInfo(byte[] displayIEs)
        {
            if (null == displayIEs || displayIEs.Length < 2)
            {
                throw new ArgumentException("Display IE data is missing or too short.", "displayIEs");
            }
            if (1 != displayIEs[0] || displayIEs[1] != (displayIEs.Length - 2))
            {
                throw new ArgumentException("Display IE data has an invalid header.", "displayIEs");
            }
            ushort wfdInfo=0;
            if (displayIEs.Length >= 4)
            {
                // Byte 2 is the low byte. For example, bytes 0x11, 0x01 give 0x0111: type
                // PrimarySink, session unavailable because of 0x10, and HDCP supported.
                wfdInfo = displayIEs[3];
                wfdInfo = (ushort)(wfdInfo << 8);
                wfdInfo = (ushort)(wfdInfo | displayIEs[2]);
            }

            if (displayIEs.Length >= 6)
            {
                tcpPortNumber = displayIEs[5];
                tcpPortNumber = tcpPortNumber << 8;
                tcpPortNumber = tcpPortNumber | displayIEs[4];
            }
            if (displayIEs.Length >= 8)
            {
                maxAverageThroughput = displayIEs[7];
                maxAverageThroughput = maxAverageThroughput << 8;
                maxAverageThroughput = maxAverageThroughput | displayIEs[6];
            }

            type = (DCDisplayType)(int)((int)wfdInfo & 0x3);
            // CoupledSourceNotSupport and PreferConnTDLS work in the opposite sense, so a clear
            // bit sets these fields to true.
            coupledSinkByWFDSource = 0 == ((int)wfdInfo & (int)WFDInfoBitMaps.CoupledSourceNotSupport);
            coupledSinkByWFDSink = 0 != ((int)wfdInfo & (int)WFDInfoBitMaps.CoupledSinkSupport);
            // Mask 0x30 also covers bit 0x20, which has no enum member, so either bit marks the
            // session unavailable. Formatting only ever writes 0x10.
            sessionAvailable = 0 == ((int)wfdInfo & 0x30);
            supportWSD = 0 != ((int)wfdInfo & (int)WFDInfoBitMaps.WSDSupporte);
            supportHDCP = 0 != ((int)wfdInfo & (int)WFDInfoBitMaps.HDCPSupport);
            supportSync = 0 != ((int)wfdInfo & (int)WFDInfoBitMaps.SyncSupport);
            preferP2P = 0 == ((int)wfdInfo & (int)WFDInfoBitMaps.PreferConnTDLS);
        }

        public DCDisplayDeviceInfo()
        {
            type = DCDisplayType.Source;
            sessionAvailable = true;
            supportWSD = false;
            supportHDCP = false;
            supportSync = false;
            preferP2P = true;
            coupledSinkByWFDSource = true;
            coupledSinkByWFDSink = false;
            tcpPortNumber = 554;
            maxAverageThroughput = 450;
        }

        /// <summary>
        /// Swaps the two bytes of the word, so 0x1234 becomes 0x3412.
        /// </summary>
        public ushort SwapWORDBytes(ushort w)
        {
            ushort a;
            a = (ushort)(w >> 8);
            w = (ushort)(w << 8);
            a = (ushort)(a|w);
            return a;
        }

        public String FormatToDisplayIECmd()
        {
            ushort wfdInfo;
            String strCmd = null;

            // After the fixed prefix, each word is appended as four uppercase hex digits, most
            // significant first. With the defaults the result is "1 060000022A01C2".
            strCmd = "1 06";

            wfdInfo = 0;
            wfdInfo |= (ushort)type;
            if (!coupledSinkByWFDSource)
            {
                wfdInfo |= (ushort)WFDInfoBitMaps.CoupledSourceNotSupport;
            }
            if (coupledSinkByWFDSink)
            {
                wfdInfo |= (ushort)WFDInfoBitMaps.CoupledSinkSupport;
            }
            if (!sessionAvailable)
            {
                wfdInfo |= (ushort)WFDInfoBitMaps.NotWFDSession;
            }
            if (supportWSD)
            {
                wfdInfo |= (ushort)WFDInfoBitMaps.WSDSupporte;
            }
            if (!preferP2P)
            {
                wfdInfo |= (ushort)WFDInfoBitMaps.PreferConnTDLS;
            }
            if (supportHDCP)
            {
                wfdInfo |= (ushort)WFDInfoBitMaps.HDCPSupport;
            }
            if (supportSync)
            {
                wfdInfo |= (ushort)WFDInfoBitMaps.SyncSupport;
            }
            strCmd += wfdInfo.ToString("X4");
            // Values above 65535 keep only their low 16 bits.
            wfdInfo = (ushort)tcpPortNumber;

            strCmd += wfdInfo.ToString("X4");
            wfdInfo = (ushort)maxAverageThroughput;

            strCmd += wfdInfo.ToString("X4");

            return strCmd;
        }
    }

    public enum DCDisplayType
    {
        Source = 0, PrimarySink = 1, SecondarySink = 2, SourceAndSink = 3
    }

    /// <summary>
    /// Bits 0x1 and 0x2 are left free because they hold DCDisplayType.
    /// </summary>
    public enum WFDInfoBitMaps
    { CoupledSinkSupport = 0x08, CoupledSourceNotSupport = 0x4, NotWFDSession = 0x10, WSDSupporte = 0x40, PreferConnTDLS = 0x80, HDCPSupport = 0x100, SyncSupport = 0x200 }

}
