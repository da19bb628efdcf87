/*
 * Holds a generated password together with the character sets it was drawn from.
 */
using System;

namespace Zendedex.Utils
{
    public sealed class PasswordGenerationResult
        : IPasswordGenerationResult
    {
        public String Password { get; set; }

        public PasswordCharsets Charsets { get; set; }
    }
}
