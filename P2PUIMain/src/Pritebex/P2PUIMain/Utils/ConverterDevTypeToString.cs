/*
 * Turns a device type from a multi-binding into display text. When the type is DC_UPnP or not
 * supplied, it falls back to the category of the first entry in the device's properties
 * collection. Exceptions are logged and yield an empty string.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;
using Pritebex.DCWlan;
using System.Collections.ObjectModel;
using Pritebex.P2PUIMain.Utils;
using Pritebex.P2PUIMain.UILib;
using Pritebex.Trace;

namespace Pritebex.P2PUIMain.Utils
{
    public class ConverterDevTypeToString : IMultiValueConverter
    {

        public object Convert(object[] value, System.Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if ((value == null) || (value.Length <= 0))
                {
                    // A null or empty array yields the name-not-available string, unlike the empty
                    // string returned for other misses.
                    return StrRes.strDevNameNotAvailable;
                }

                if ((value.Length > 0) &&
                    (value[0] != null) &&
                    (value[0].GetType() == typeof(DCDeviceType)))
                {
                    DCDeviceType devType = (DCDeviceType)value[0];
                    // DC_UPnP is not mapped through DeviceTypes. It falls through to the
                    // properties collection below.
                    if (devType != DCDeviceType.DC_UPnP)
                    {
                        return DeviceTypes.GetDeviceTypeToString(devType);
                    }
                }

                // Check if we can use the property
                if ((value.Length > 1) &&
                    (value[1] != null) &&
                    (value[1].GetType() == typeof(ReadOnlyObservableCollection<DCDeviceProperties>)))
                {
                    // Use the first element of the properties collection
                    foreach (DCDeviceProperties prop in (value[1] as ReadOnlyCollection<DCDeviceProperties>))
                    {
                        // Returns on the first element. An empty collection ends the loop and the
                        // method returns "". Example: DC_UPnP with one entry of category X gives
                        // X's text.
                        return prop.category.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is only logged; control continues to the empty-string return.
                AthTrace.Debug("Exception2 occurred in ConverterDevTypeToString" + ex.Message);
            }

            // For all the other "none" case
            return "";
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
