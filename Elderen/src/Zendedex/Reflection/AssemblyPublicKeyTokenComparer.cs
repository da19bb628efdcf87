namespace Zendedex.Reflection
{
    /// <summary>
    /// Compares assembly public key tokens.
    /// </summary>
    public sealed class AssemblyPublicKeyTokenComparer : IAssemblyValueComparer<byte[]>
    {
        /// <summary>
        /// Gets the default public key token comparer.
        /// </summary>
        public static AssemblyPublicKeyTokenComparer Default { get; } = new AssemblyPublicKeyTokenComparer();

        #region IAssemblyValueComparer<byte[]> Implementation

        /// <inheritdoc/>
        /// <remarks>
        /// Public key tokens must be identical (by byte-wise equality) or null unless the requested key token is null (in which cast any is accepted).
        /// </remarks>
        public bool IsMatch(byte[] requested, byte[] check)
        {
            // are we able to ignore the public token.
            if (requested == null)
                return true;

            // no won't match if requested is non-null.
            if (check == null && requested != null)
                return false;

            // Beyond this point requested is non-null and check is non-null, so the lengths can be
            // compared safely.
            if (requested.Length != check.Length)
                return false;

            // The tokens are compared byte by byte, so two arrays with the same contents but
            // different references still match.
            for (int i = 0; i < requested.Length; i++)
            {
                if (requested[i] != check[i])
                    return false;
            }

            return true;
        }

        #endregion
    }
}
