/*
 * One-way converter mapping true to Visible and false to Collapsed, so a hidden element takes no
 * layout space. Any non-boolean value, null included, throws ArgumentException, and ConvertBack
 * throws, so bindings using it must not write back.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows;

namespace SimpleConnectWizard
{
    internal class BooleanToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // determine if we have a boolean type, if not, we give an exception
            if (value is bool)
                return ((bool)value) ? Visibility.Visible : Visibility.Collapsed;
            else
                throw new ArgumentException("BooleanToVisibilityConverter requires a boolean typed value");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
