/*
 * Builds the sub-text for a device tile. A DCDevice gives MAC and IP lines; a DCP2PDevice gives
 * its device address and, for a network host, a "Host" line with the SSID. Null or any other type
 * yields an empty string.
 */
using System;
using System.Windows.Data;
using Pritebex.DCWlan;

namespace Pritebex.P2PUIMain.Utils
{
    public class ConverterTileSubString : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return "";

            string str = "";

            // DCDevice is tested first, so a value that passes both checks takes this branch.
            if (Tools.IsTypeCostable(value.GetType(), typeof(DCDevice)))
            {
                // An exception is swallowed, and any lines appended before it are kept.
                try
                {
                    DCDevice device = (DCDevice)value;
                    if (device.macAddress != null)
                        str += Tools.FormatMacAddress(device.macAddress.ToString()) + "\n";
                    if (device.ipAddress != null)
                        str += device.ipAddress.ToString() + "\n";
                }
                catch
                {
                }
            }
            else if (Tools.IsTypeCostable(value.GetType(), typeof(DCP2PDevice)))
            {
                try
                {
                    DCP2PDevice device = (DCP2PDevice)value;
                    if (device.p2pDeviceAddress != null)
                        str += Tools.FormatMacAddress(device.p2pDeviceAddress.ToString()) + "\n";
                    // Example: an address plus a host of network "Lab" gives "<address>\nHost
                    // Lab", with no trailing newline to strip.
                    if (device.isNetworkHost)
                        str += "Host " + device.networkSSID;
                }
                catch
                {
                }
            }

            // Only one trailing newline is removed, so "<MAC>\n<IP>\n" becomes "<MAC>\n<IP>".
            if (str.EndsWith("\n"))
                str = str.Remove(str.Length - 1);

            return str;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way conversion; binding back always throws.
            throw new NotSupportedException();
        }
    }
}
