/*
 * Turns bound values into platform visibility values. A subclass maps a value to an MvxVisibility,
 * and the sealed Convert hands that result to the platform's IMvxNativeVisibility, which is
 * resolved from the MvvmCross IoC container on first use and then cached. The generic variant
 * casts the incoming object to T before calling the typed override.
 */
using System;
using System.Globalization;
using MvvmCross.UI;
using MvvmCross.Converters;
using MvvmCross;

namespace BrariFen.Mobile.Client.Core.Converters
{
    /// <summary>
    /// MvxBaseVisibilityValueConverter
    /// </summary>
    public abstract class MvxBaseVisibilityValueConverter<T> : MvxBaseVisibilityValueConverter
    {
        protected abstract MvxVisibility Convert(T value, object parameter, CultureInfo culture);
        protected sealed override MvxVisibility Convert(object value, object parameter, CultureInfo culture)
        {
            // The cast throws when the bound value is not a T. For a value-type T, a null value
            // also throws.
            return Convert((T)value, parameter, culture);
        }
    }

    /// <summary>
    /// MvxBaseVisibilityValueConverter
    /// </summary>
    public abstract class MvxBaseVisibilityValueConverter : MvxValueConverter
    {
        protected abstract MvxVisibility Convert(object value, object parameter, CultureInfo culture);

        IMvxNativeVisibility _nativeVisibility;
        /// <summary>
        /// The lookup runs on first access and later calls reuse the stored instance. It needs
        /// IMvxNativeVisibility registered before any conversion happens.
        /// </summary>
        IMvxNativeVisibility NativeVisibility => _nativeVisibility ?? (_nativeVisibility = Mvx.IoCProvider.Resolve<IMvxNativeVisibility>());

        public sealed override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var mvxResult = Convert(value, parameter, culture);
            return NativeVisibility.ToNative(mvxResult);
        }

        /// <summary>
        /// Sealed, so subclasses cannot add reverse conversion. Everything goes to the base
        /// implementation.
        /// </summary>
        public sealed override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return base.ConvertBack(value, targetType, parameter, culture);
        }
    }
}
