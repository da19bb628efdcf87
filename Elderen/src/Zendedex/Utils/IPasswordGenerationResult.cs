namespace Zendedex.Utils
{
    /// <summary>
    /// The Charsets snapshot records the sets in effect when the password was generated, so later
    /// changes to the generator do not alter it.
    /// </summary>
    public interface IPasswordGenerationResult
    {
        /// <summary>
        /// The generated password
        /// </summary>
        string Password { get; }

        /// <summary>
        /// A snapshot of the charsets when the password was generated
        /// </summary>
        PasswordCharsets Charsets { get; }
    }
}
