/*
 * Forwards to KeyGenerator.SecureRandomString, so all four character sets are used by default, the
 * length must be 1 to 32768, and disabling every set throws.
 */
namespace Elderen.Utils
{
    public static class RandomPasswordGenerator
    {
        public static string GenerateRandomPassword(int PasswordLength, bool bUpperCase = true, bool bLowerCase = true, bool bNumbers = true, bool bSymbols = true)
        {
            return KeyGenerator.SecureRandomString(PasswordLength, bUpperCase, bLowerCase, bNumbers, bSymbols);
        }
    }
}
