using MvvmCross.Localization;

namespace BrariFen.Mobile.Client.Droid
{
    public static class TextProviderExtensions
    {
        /// <summary>
        /// The app's text for the key (the key itself when there is none).
        /// </summary>
        public static string GetText(this IMvxTextProvider provider, string key) => provider.GetText(null, null, key);
    }
}
