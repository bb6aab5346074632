/*
 * Shows a bound value's string form in upper case using the current culture's casing rules;
 * reverse conversion returns the value unchanged.
 */
using System;
using System.Globalization;
using MvvmCross.Converters;
namespace BrariFen.Mobile.Client.Droid.Views.Helpers
{
    public class UpperConverter : IMvxValueConverter
    {
        public UpperConverter() { }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value.ToString().ToUpper();

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => value;
    }
}
