/*
 * Looks texts up by name alone in the resource manager for the current UI culture; the namespace
 * and type keys are accepted but never used. GetText falls back to the name itself when no entry
 * exists. The formatting overloads pass whichever text was chosen through string.Format, including
 * that fallback name.
 */
using System.Globalization;
using System.Resources;
using MvvmCross.Localization;

namespace BrariFen.Mobile.Client.Core
{
    /// <summary>
    /// Answers the app's texts from a resx ResourceManager in the current UI culture; a missing key
    /// gives the key itself.
    /// </summary>
    public class MvvmResxTextProvider : IMvxTextProvider
    {
        private readonly ResourceManager _resourceManager;

        public MvvmResxTextProvider(ResourceManager resourceManager)
        {
            _resourceManager = resourceManager;
        }

        public string GetText(string namespaceKey, string typeKey, string name)
        {
            return TryGetText(out var text, namespaceKey, typeKey, name) ? text : name;
        }

        public string GetText(string namespaceKey, string typeKey, string name, params object[] formatArgs)
        {
            return string.Format(GetText(namespaceKey, typeKey, name), formatArgs);
        }

        public bool TryGetText(out string textValue, string namespaceKey, string typeKey, string name)
        {
            // A null name counts as a miss rather than reaching GetString, so GetText then returns
            // that null name.
            textValue = name == null ? null : _resourceManager.GetString(name, CultureInfo.CurrentUICulture);
            return textValue != null;
        }

        public bool TryGetText(out string textValue, string namespaceKey, string typeKey, string name, params object[] formatArgs)
        {
            var found = TryGetText(out textValue, namespaceKey, typeKey, name);
            if (found)
                textValue = string.Format(textValue, formatArgs);
            return found;
        }
    }
}
