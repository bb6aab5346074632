/*
 * Appends a space and a currency symbol to the bound value's string form for display; reverse
 * conversion passes the value back unchanged.
 */
using System;
using System.Globalization;
using MvvmCross.Converters;

namespace BrariFen.Mobile.Client.Droid.Views.Helpers
{
    public class AmountConverter : IMvxValueConverter
    {
        private string _currency;
        public AmountConverter(string currency)
        {
            // With a null currency the symbol is "€", so 12.5 displays as "12.5 €".
            _currency = currency ?? "€";
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value.ToString() + " " + _currency;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
