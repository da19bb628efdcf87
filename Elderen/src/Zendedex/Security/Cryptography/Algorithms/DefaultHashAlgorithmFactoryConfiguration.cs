/*
 * Holds three purpose entries, each listing hash algorithm ids in preference order, which
 * HashAlgorithmFactory matches against the registered factories.
 */
using System.Collections.Generic;

namespace Zendedex.Security.Cryptography.Algorithms
{
	/// <summary>
	/// If no IHashAlgorithmFactoryConfiguration is available then these values are used 
	/// </summary>
	public class DefaultHashAlgorithmFactoryConfiguration : IHashAlgorithmFactoryConfiguration
    {
        /// <summary>
        /// Starts as the shared static array, so every instance sees the same entries until the
        /// setter replaces the sequence.
        /// </summary>
        public IEnumerable<IHashAlgorithmPurposeConfiguration> AlgorithmConfiguration { get; set; } = DefaultHashAlgorithms;

        public static IEnumerable<IHashAlgorithmPurposeConfiguration> DefaultHashAlgorithms { get; } = new IHashAlgorithmPurposeConfiguration[]
        {
            new HashAlgorithmPurposeConfiguration()
            {
                // Signing prefers SHA256Id and falls back to SHA1Id; Identification tries SHA256,
                // then SHA512, then SHA1, then MD5.
                Purpose = HashAlgorithmPurposes.Signing,
                AlgorithmIds = new[] {HashAlgorithms.SHA256Id, HashAlgorithms.SHA1Id}
            },

            new HashAlgorithmPurposeConfiguration()
            {
                Purpose = HashAlgorithmPurposes.ModificationDetection,
                AlgorithmIds = new[] {HashAlgorithms.SHA1ForNonSecurityId}
            },

            new HashAlgorithmPurposeConfiguration()
            {
                Purpose = HashAlgorithmPurposes.Identification,
                AlgorithmIds = new[] {HashAlgorithms.SHA256Id, HashAlgorithms.SHA512Id, HashAlgorithms.SHA1Id, HashAlgorithms.MD5Id}
            }
        };
    }
}
