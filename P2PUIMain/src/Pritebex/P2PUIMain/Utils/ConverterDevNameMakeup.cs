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
    /// <summary>
    /// Multi-binding converter that gives a device's display name. Inputs are [0] the name and [1]
    /// the property collection.
    /// </summary>
    public class ConverterDevNameMakeup : IMultiValueConverter
    {

        public object Convert(object[] value, System.Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if ((value == null) || (value.Length <= 0))
                {
                    // The not-available text is returned only when no bindings are supplied at
                    // all. Every other miss returns an empty string.
                    return StrRes.strDevNameNotAvailable;
                }

                // Check the device name first. If we u.name exists, 
                // there is no need to check further
                if ((value.Length > 0) &&
                    (value[0] != null) &&
                    (value[0].GetType() == typeof(string)) &&
                    (((string)value[0]).Length > 0))
                {
                    return value[0];
                }

                // Check if we can use the property
                if ((value.Length > 1) &&
                    (value[1] != null) &&
                    (value[1].GetType() == typeof(ReadOnlyObservableCollection<DCDeviceProperties>)))
                {
                    // Use the first element of the properties collection
                    foreach (DCDeviceProperties prop in (value[1] as ReadOnlyCollection<DCDeviceProperties>))
                    {
                        return prop.category.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                AthTrace.Debug("Exception occurred in ConverterDevNameMakeup" + ex.Message);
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
