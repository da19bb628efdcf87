namespace Zendedex.Security.Cryptography.Algorithms
{
	/// <summary>
	/// Configuration of a <see cref="ISignatureAlgorithmProvider"/>; the default has no settings.
	/// </summary>
	public interface ISignatureAlgorithmProviderConfiguration
	{
	}
}
