/*
 * Exception that carries a network status and a URL alongside the usual message and inner
 * exception.
 */
using System;

namespace BrariFen.Mobile.Client.Core.Service
{
    public class OfflineException : Exception
    {
        public OfflineException() { }
        public OfflineException(string message) : base(message) { }
        public OfflineException(string message, Exception innerException) : base(message, innerException) { }

        /// <summary>
        /// No constructor sets this or Url; assign them after creating the exception.
        /// </summary>
        public NetworkServiceStatus Status { get; set; }
        public string Url { get; set; }
    }
}
