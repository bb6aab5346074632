namespace BrariFen.Mobile.Client.Droid
{
    /// <summary>
    /// Process-wide state that goes back to its default whenever the process restarts.
    /// </summary>
    public static class StaticVariables
    {
        // True if we currently have a custom tabs opened
        public static bool CustomTabsOpened { get; set; } = false;
    }
}
