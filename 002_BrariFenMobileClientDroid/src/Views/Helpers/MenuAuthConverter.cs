/*
 * Filters a bound menu list by the user's current authentication state, reading IsAuthenticated
 * from the app service each time the binding converts.
 */
using BrariFen.Mobile.Client.Core.Service;
using BrariFen.Mobile.Client.Core.ViewModels.Menu;
using MvvmCross;
using MvvmCross.Converters;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace BrariFen.Mobile.Client.Droid.Views.Helpers
{
    public class MenuAuthConverter : IMvxValueConverter
    {
        private IManageAppService _appService;

        public MenuAuthConverter()
        {
            // Resolved once at construction, so IManageAppService must be registered in the IoC
            // container before the converter is created.
            _appService = Mvx.IoCProvider.Resolve<IManageAppService>();
        }
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            IList<MenuItemViewModel> menu = value as IList<MenuItemViewModel>;
            return MenuHelper.Filter(menu, _appService.IsAuthenticated);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
