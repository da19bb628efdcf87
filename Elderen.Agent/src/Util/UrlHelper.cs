/*
 * Validates URLs as absolute, with a well-formed scheme and a recognizable host name.
 */
using System;

namespace Elderen.Agent.Util
{
    internal static class UrlHelper
    {
        public static bool TryValidateUrl(string url, out Uri urlParsed)
        {
            urlParsed = null;
            if (string.IsNullOrWhiteSpace(url))
                return false;

            Uri uri;
            // UriKind.Absolute rejects relative input such as "/path", and urlParsed stays null.
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
                return false;

            if (!Uri.CheckSchemeName(uri.Scheme))
                return false;

            if (Uri.CheckHostName(uri.Host) == UriHostNameType.Unknown)
                return false;

            urlParsed = uri;
            return true;
        }
        public static bool IsValidUrl(string url)
        {
            Uri urlParsed;
            return TryValidateUrl(url, out urlParsed);
        }

        /// <summary>
        /// Repeats the scheme and host checks on an existing Uri without parsing a string again.
        /// </summary>
        public static bool IsValidUrl(Uri url)
        {
            if (url == null)
                return false;

            if (!Uri.CheckSchemeName(url.Scheme))
                return false;

            if (Uri.CheckHostName(url.Host) == UriHostNameType.Unknown)
                return false;

            return true;
        }
    }
}
