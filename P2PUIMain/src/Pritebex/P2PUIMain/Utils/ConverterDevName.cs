/*
 * Picks the name to display from a multi-binding: the first value if it is a non-empty string,
 * otherwise the second value under the same test, otherwise an empty string. It returns null only
 * for a missing or empty value array, and ConvertBack always throws.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Globalization;

namespace Pritebex.P2PUIMain.Utils
{
    public class ConverterDevName : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || value.Length <= 0)
                return null;

            // The exact type test means a non-string first value is skipped even if its text is
            // not empty; for example, ["", "Printer"] yields "Printer".
            if ((value.Length > 0) && (value[0] != null) && (value[0].GetType() == typeof(string)) && (((string)(value[0])).Length) > 0)
            {
                return value[0].ToString();
            }
            else if ((value.Length > 1) && (value[1] != null) && (value[1].GetType() == typeof(string)) && (value[1].ToString()).Length > 0)
            {
                return value[1].ToString();
            }

            return "";
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
