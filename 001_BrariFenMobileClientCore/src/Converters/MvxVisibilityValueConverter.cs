using System;
using System.Globalization;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.UI;
using MvvmCross.Converters;

namespace BrariFen.Mobile.Client.Core.Converters
{
  /// <summary>
  /// Custom converter
  /// </summary>
  /// <remarks>
  /// Allows you visibility when false to be Collapsed or Hidden
  /// </remarks>
  [MvvmCross.PreserveAttribute(AllMembers = true)]
  public class MvxVisibilityValueConverter : MvxBaseVisibilityValueConverter
  {
    protected override MvxVisibility Convert(object value, object parameter, CultureInfo culture)
    {
      var aBool = value.ConvertToBooleanCore();
      // A true value is Visible; otherwise a true parameter gives Hidden (keeps layout space) and
      // any other parameter gives Collapsed.
      return aBool ? MvxVisibility.Visible : (parameter.ConvertToBooleanCore() ? MvxVisibility.Hidden : MvxVisibility.Collapsed);
    }
  }
}
