/*
 * Wraps the Guid string constructor so that any parse failure, including a null input, yields
 * false and Guid.Empty instead of an exception.
 */
using System;

namespace Elderen.Utils
{
    public static class GuidUtils
    {
        public static bool TryParse(string input, out Guid guid)
        {
            try
            {
                guid = new Guid(input);
                return true;
            }
            catch (Exception)
            {
                guid = default(Guid);
                return false;
            }
        }
    }
}
