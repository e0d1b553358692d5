/*
 * Turns a bound value into the path of a .png file named after it in the application's base
 * directory; converting back always returns null.
 */
using System;
using System.IO;
using System.Windows.Data;

namespace CustomControls.Converter
{
    public class Converter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, value.ToString() + ".png");
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
