using MvvmCross.Localization;

namespace BrariFen.Mobile.Client.Core.Resources
{
    /// <summary>
    /// The core's texts, answered by the app's text provider.
    /// </summary>
    public static class Strings
    {
        public static string Error_Ooops => new MvxLanguageBinder("", "").GetText(nameof(Error_Ooops));
    }
}
