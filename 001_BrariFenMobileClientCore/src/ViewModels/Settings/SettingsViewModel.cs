namespace BrariFen.Mobile.Client.Core.ViewModels.Settings
{
    /// <summary>
    /// The notification settings screen.
    /// </summary>
    public class SettingsViewModel : BaseViewModel
    {
    }
}
