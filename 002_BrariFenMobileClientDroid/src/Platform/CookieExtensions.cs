/*
 * Parses a single Set-Cookie header into a System.Net.Cookie. The name and value come from the
 * first segment; path, domain, expires, httponly and secure are recognised case-insensitively.
 */
using System;
using System.Net;

namespace BrariFen.Mobile.Client.Droid.Platform
{
    public static class CookieExtensions
    {
        /// <summary>
        /// A Set-Cookie header ("name=value; Path=/; Domain=host; Expires=...; HttpOnly") as a cookie.
        /// </summary>
        public static Cookie ToCookie(this string setCookie)
        {
            var parts = setCookie.Split(';');
            // Splitting only at the first '=' keeps values that contain '=' whole; for example,
            // "t=a=b" gives name t and value "a=b".
            var pair = parts[0].Split(new[] { '=' }, 2);
            var cookie = new Cookie(pair[0].Trim(), pair.Length > 1 ? pair[1].Trim() : string.Empty);
            for (int i = 1; i < parts.Length; i++)
            {
                var attribute = parts[i].Split(new[] { '=' }, 2);
                var value = attribute.Length > 1 ? attribute[1].Trim() : string.Empty;
                switch (attribute[0].Trim().ToLowerInvariant())
                {
                    case "path": cookie.Path = value; break;
                    case "domain": cookie.Domain = value; break;
                    // An unparsable date leaves Expires unset; unlisted attributes such as Max-Age
                    // are ignored.
                    case "expires": if (DateTime.TryParse(value, out var expires)) cookie.Expires = expires; break;
                    case "httponly": cookie.HttpOnly = true; break;
                    case "secure": cookie.Secure = true; break;
                }
            }
            return cookie;
        }
    }
}
