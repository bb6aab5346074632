namespace BrariFen.Mobile.Client.Core.ViewData
{
    /// <summary>
    /// A row of the diagnostics screen: what was checked, and what came out.
    /// </summary>
    public class DebugData
    {
        public string Heading { get; set; }

        public string SubHeading { get; set; }
    }
}
