/*
 * Turns a file name from a binding into a BitmapImage loaded from ImageDirectory. ImageDirectory
 * defaults to the process's current directory at the moment the converter is created.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;
using Pritebex.DCWlan;
using System.IO;
using System.Windows.Media.Imaging;

namespace Pritebex.P2PUIMain.Utils
{
    public class ConverterImagePath : IValueConverter
    {
        string imageDirectory = Directory.GetCurrentDirectory();
        public string ImageDirectory
        {
            get
            {
                return imageDirectory;
            }
            set
            {
                imageDirectory = value;
            }
        }

        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a string. Path.Combine throws on null and returns the value
            // unchanged when it is rooted. Example: "C:\App" and "tv.png" give "C:\App\tv.png".
            string s = Path.Combine(ImageDirectory, (string)value);
            return new BitmapImage(new Uri(s));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only; binding back always throws.
            throw new NotSupportedException("The method or operation is not implemented.");

        }
    }
}
