/*
 * Exception holding a URL beside the standard message and inner exception.
 */
using System;

namespace BrariFen.Mobile.Client.Core.Service
{
    public class OutageException : Exception
    {
        public OutageException() { }
        public OutageException(string message) : base(message) { }
        public OutageException(string message, Exception innerException) : base(message, innerException) { }

        /// <summary>
        /// Left null unless assigned after construction.
        /// </summary>
        public string Url { get; set; }
    }
}
