namespace Zendedex.Utils
{
    /// <summary>
    /// Factory pattern that creates password generators bound
    /// to an algorithm source
    /// </summary>
    public interface IPasswordGeneratorFactory
    {
        /// <summary>
        /// Creates a password generator bound to the provided character sets.
        /// </summary>
        /// <param name="charsets">The character sets to use</param>
        /// <param name="requiredCharsets">The required character sets that must be used</param>
        /// <param name="maxIterations">The optional maximum number of iterations</param>
        IPasswordGenerator Create(PasswordCharsets charsets, PasswordCharsets? requiredCharsets,
            int? maxIterations = null);
    }
}
