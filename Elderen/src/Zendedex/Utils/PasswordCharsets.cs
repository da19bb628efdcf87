/*
 * Bit flags for password character classes; for example, UpperCase | Numbers equals 5.
 */
using System;

namespace Zendedex.Utils
{
    [Flags]
    public enum PasswordCharsets
    {
        None = 0,
        UpperCase = 1,
        LowerCase = 2,
        Numbers = 4,
        Symbols = 8
    }
}
