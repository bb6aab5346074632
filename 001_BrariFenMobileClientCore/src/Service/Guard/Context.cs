namespace BrariFen.Mobile.Client.Core.Service.Guard
{
    /// <summary>
    /// Data handed to a guard strategy on each pass.
    /// </summary>
    public class Context
    {
        public string SecureId { get; set; }
        public string Token { get; set; }
        public int Interval { get; set; }
        /// <summary>
        /// Cancelled when the check is scheduled again.
        /// </summary>
        public System.Threading.CancellationToken Cancellation { get; set; }
    }
}
