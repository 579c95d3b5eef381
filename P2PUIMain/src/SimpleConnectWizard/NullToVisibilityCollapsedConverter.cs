/*
 * One-way converter for bindings: a null value collapses the bound element, and any other value,
 * even an empty string or false, makes it visible. ConvertBack throws, so it can't write back.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows;

namespace SimpleConnectWizard
{
    internal class NullToVisibilityCollapsedConverter: IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {

            return value == null ? Visibility.Collapsed : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
