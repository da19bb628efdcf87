/*
 * Checks whether a URL answers an HTTP request, treating any status below 400 as reachable. The
 * string overload validates and parses through UrlHelper, the Uri overload supplies a ten-second
 * timeout, and the last overload sends the request.
 */
using System;
using System.Net;
using Elderen.Diagnostics;

namespace Elderen.Agent.Util
{
    internal static class ConnectivityTester
    {
        public static bool CanAccess(string url)
        {
            Uri urlParsed;
            return UrlHelper.TryValidateUrl(url, out urlParsed) && CanAccess(urlParsed);
        }
        public static bool CanAccess(Uri uri)
        {
            return CanAccess(uri, TimeSpan.FromSeconds(10));
        }

        public static bool CanAccess(Uri uri, TimeSpan timeout)
        {
            if (!UrlHelper.IsValidUrl(uri))
                return false;
            try
            {
                HttpWebRequest webRequest = (HttpWebRequest) WebRequest.Create(uri);
                // Redirects are not followed, so a 3xx reply counts as success on its own.
                webRequest.AllowAutoRedirect = false;
                webRequest.Timeout = (int) timeout.TotalMilliseconds;
                using (var httpWebResponse = (HttpWebResponse) webRequest.GetResponse())
                {
                    // GetResponse normally throws WebException for error status codes, so most
                    // failures reach the catch below.
                    if (((int)httpWebResponse.StatusCode) < 400)
                    {
                        return true;
                    }

                    Logger.Error($"ConnectivityTester falid to request the Url:{uri} with a Invalid HttpStatusCode:{httpWebResponse.StatusCode}.");
                }
            }
            catch (Exception ex)
            {
                // Errors are logged, not rethrown, so the caller only sees false.
                Logger.Exception(ex, $"ConnectivityTester falid to request the Url:{uri} with a error.");
            }
            return false;
        }
    }
}
