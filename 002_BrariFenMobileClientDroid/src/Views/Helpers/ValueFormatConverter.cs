/*
 * Renders a bound decimal with exactly two decimal places, so 3.456m becomes "3.46" and 5m becomes
 * "5.00"; the separator follows the current culture.
 */
using System;
using System.Globalization;
using MvvmCross.Converters;

namespace BrariFen.Mobile.Client.Droid.Views.Helpers
{
    public class ValueFormatConverter : IMvxValueConverter
    {
        public ValueFormatConverter(string currency)
        {
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a boxed decimal unboxes here.
            return ((decimal)value).ToString("F2");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
