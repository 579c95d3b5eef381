/*
 * Copies Wi-Fi Display capability data between two record types in either direction, using two
 * overloads of one method name that take their direction from the argument type. Each overload
 * builds a new object and copies the same ten fields one by one, so a new field is carried only
 * once it is added to both methods.
 */
using Pritebex.DCWiFiDisplay;
using Pritebex.DirectClient;

namespace Pritebex.P2PUIMain.Utils
{
    /// <summary>Copies the Wi-Fi Display device information between the plug-in API and DCWlan forms.</summary>
    public static class DisplayDeviceInfoConverter
    {
        public static DCWFDDeviceInfo ConvertDisplayInformation(DDWFDInfo info)
        {
            DCWFDDeviceInfo result = new DCWFDDeviceInfo();
            // The display type is the only field that changes form. Casting an int to an enum
            // checks no range, so a number with no named member is kept as that number.
            result.type = (DCDisplayType)info.type;
            result.coupledSinkByWFDSink = info.coupledSinkByWFDSink;
            result.coupledSinkByWFDSource = info.coupledSinkByWFDSource;
            result.sessionAvailable = info.sessionAvailable;
            result.supportWSD = info.supportWSD;
            result.preferP2P = info.preferP2P;
            result.supportHDCP = info.supportHDCP;
            result.supportSync = info.supportSync;
            result.tcpPortNumber = info.tcpPortNumber;
            result.maxAverageThroughput = info.maxAverageThroughput;
            return result;
        }

        public static DDWFDInfo ConvertDisplayInformation(DCWFDDeviceInfo info)
        {
            DDWFDInfo result = new DDWFDInfo();
            // The enum goes back to its underlying number, so a value converted one way and then
            // back is unchanged.
            result.type = (int)info.type;
            result.coupledSinkByWFDSink = info.coupledSinkByWFDSink;
            result.coupledSinkByWFDSource = info.coupledSinkByWFDSource;
            result.sessionAvailable = info.sessionAvailable;
            result.supportWSD = info.supportWSD;
            result.preferP2P = info.preferP2P;
            result.supportHDCP = info.supportHDCP;
            result.supportSync = info.supportSync;
            result.tcpPortNumber = info.tcpPortNumber;
            result.maxAverageThroughput = info.maxAverageThroughput;
            return result;
        }
    }
}
