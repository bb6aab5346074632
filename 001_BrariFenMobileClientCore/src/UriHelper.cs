/*
 * Compares two URIs on host and path alone, case-insensitively, returning false if either is null;
 * also exposes a shared static LastCallUrl string.
 */
using System;

namespace BrariFen.Mobile.Client.Core
{
    public static class UriHelper
    {
        public static bool CompareUriWithPath(Uri u1, Uri u2)
        {
            if (u1 == null || u2 == null)
                return false;
            var result = Uri.Compare(u1, u2, UriComponents.Host | UriComponents.Path,
                UriFormat.SafeUnescaped, StringComparison.OrdinalIgnoreCase);

            return (result == 0);
        }

        public static string LastCallUrl { get; set; }
    }
}
