/*
 * Checks that the agent's container serves the event-signing algorithm named in the registry and
 * picks SHA-256 for the ServerCommand hash purpose.
 */
using System;
using Elderen.Agent;
using Elderen.Agent.Security.Cryptography.Algorithms;
using Zendedex.Security.Cryptography.Algorithms;
using Zendedex.Security.Cryptography.Algorithms.Hashes;
using Xunit;

namespace Security.Tests.ClientItems
{
	/// <summary>The crypto services of CoreExportsProvider as the agent's container serves them.</summary>
	public class CoreExportsTests
	{
		[Fact]
		public void ConfiguredEventSigningAlgorithmAndHashPurposesAreServed()
		{
			AgentHostFixture.EnsureInitialized();
			// The algorithm id is stored as a string; the prior value is restored even if the
			// resolve fails.
			var prior = TestRegistry.Set(@"SOFTWARE\Elderen\Agent\Configuration", "eventSignatureAlgorithmId", SignatureAlgorithms.XmlRsaSha256Id.ToString());
			try
			{
				var signing = AgentResolver.Current.Resolve<ISignatureAlgorithmProvider>().GetDefaultSigningAlgorithm();

				Assert.Equal(SignatureAlgorithms.XmlRsaSha256Id, signing.Id);
			}
			finally
			{
				TestRegistry.Set(@"SOFTWARE\Elderen\Agent\Configuration", "eventSignatureAlgorithmId", prior);
			}

			// Create2 builds the hash for a purpose; ServerCommand is expected to map to SHA-256.
			using (var hash = AgentResolver.Current.Resolve<IHashAlgorithmFactory>().Create2(HashAlgorithmPurposes.ServerCommand))
			{
				Assert.Equal(HashAlgorithms.SHA256Id, hash.Id);
			}
		}
	}
}
