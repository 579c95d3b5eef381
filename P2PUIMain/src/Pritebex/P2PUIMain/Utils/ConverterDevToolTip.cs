/*
 * Joins a device's name, MAC address, IP address and Wi-Fi Display details from a multi-binding
 * into one tooltip text, with one item per line. Each slot of the value array is checked by
 * position and exact type. A slot that is missing, null or of another type is skipped. When
 * nothing is collected the converter returns null; otherwise the text is trimmed before it is
 * returned.
 */
using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Windows.Data;
using Pritebex.DCWlan;
using Pritebex.DCWiFiDisplay;
using Pritebex.Trace;

namespace Pritebex.P2PUIMain.Utils
{
    public class ConverterDevToolTip : IMultiValueConverter
    {
        /// <summary>
        /// Expected slot order: 0 is the name string, 1 a PhysicalAddress, 2 an IPAddress, 3 a
        /// DCWFDDeviceInfo.
        /// </summary>
        public object Convert(object[] value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string str = "";

            if ((value == null) || (value.Length <= 0))
            {
                return null;
            }

            // Check the device name first. If we u.name exists, 
            // there is no need to check further
            if ((value.Length > 0) &&
                (value[0] != null) &&
                (value[0].GetType() == typeof(string)) &&
                (((string)value[0]).Length > 0))
            {
                str += (string)value[0];
            }

            // The GetType equality checks reject derived types. Each later item is prefixed with a
            // newline, so a missing name leaves a leading newline that the final Trim removes.
            if ((value.Length > 1) &&
                (value[1] != null) &&
                (value[1].GetType() == typeof(PhysicalAddress)) &&
                (value[1].ToString().Length > 0))
            {
                str = str + "\n" + Tools.FormatMacAddress(value[1].ToString());
            }

            if ((value.Length > 2) &&
                (value[2] != null) &&
                (value[2].GetType() == typeof(IPAddress)) &&
                (value[2].ToString().Length > 0))
            {
                str = str + "\n" + value[2].ToString();
            }

            if ((value.Length > 3) &&
                (value[3] != null) &&
                (value[3].GetType() == typeof(DCWFDDeviceInfo)))
            {
                DCWFDDeviceInfo info = (DCWFDDeviceInfo)value[3];
                // Each field goes on its own labelled line. The port and throughput values are
                // concatenated without an explicit ToString.
                str = str + "\ntype:" + info.type.ToString() +
                    "\ncoupled sink by WFD source:" + info.coupledSinkByWFDSource.ToString() +
                    "\ncoupled sink by WFD sink:" + info.coupledSinkByWFDSink.ToString() +
                    "\nSessionAvailable:" + info.sessionAvailable.ToString() +
                    "\nSupportWSD:" + info.supportWSD.ToString() +
                    "\nPrefer P2P:" + info.preferP2P.ToString() +
                    "\nPreferP2P:" + info.preferP2P.ToString() +
                    "\nSupportHDCP:" + info.supportHDCP.ToString() +
                    "\nSupportSync:" + info.supportSync.ToString() +
                    "\ntcp port:" + info.tcpPortNumber +
                    "\nMax throughput:" + info.maxAverageThroughput;
            }

            // Only reached with an empty result when every slot was skipped.
            if ((str == "") || (str == null))
            {
                return null;
            }

            // Example: empty name with address and IP present gives "\n<MAC>\n<IP>", which Trim
            // turns into "<MAC>\n<IP>".
            str = str.Trim();
            return str;
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way conversion; binding back always throws.
            throw new NotSupportedException();
        }
    }
}
