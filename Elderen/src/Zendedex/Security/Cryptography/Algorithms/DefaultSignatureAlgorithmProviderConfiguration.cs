/*
 * Supplies an ISignatureAlgorithmProviderConfiguration that adds no members of its own.
 */
namespace Zendedex.Security.Cryptography.Algorithms
{
	public class DefaultSignatureAlgorithmProviderConfiguration : ISignatureAlgorithmProviderConfiguration
	{
    }
}
