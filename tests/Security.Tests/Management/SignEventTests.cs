/*
 * Signs an XmlEvent with CoreManagementAgent.SignEvent and verifies the resulting XML with
 * XmlSignatureVerifier against the same certificate. Before signing, the signature algorithm
 * provider and an agent configuration that picks RSA-SHA256 for events are registered in
 * AgentResolver. The check on result.Id shows that the configured algorithm was used even though
 * RSA-SHA1 was also offered.
 */
using System;
using System.Collections.Immutable;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using Elderen.Agent;
using Elderen.Agent.Configuration;
using Elderen.Agent.Logging;
using Elderen.Agent.Management;
using Elderen.Data.Contracts.Agent.Events;
using Microsoft.Extensions.DependencyInjection;
using Security.Tests.Cryptography;
using Xunit;
using Zendedex.Security;
using Zendedex.Security.Cryptography.Algorithms;
using Zendedex.Security.Cryptography.Algorithms.Signatures;

namespace Security.Tests.Management
{
	/// <summary>An event is signed with the agent certificate before it is queued for the server.</summary>
	public class SignEventTests
	{
		[Fact]
		public void SignedEventVerifiesWithTheConfiguredAlgorithm()
		{
			var cert = new Certificate2(new X509Certificate2(Convert.FromBase64String(XmlSignatureTests.TestPfx), "p", X509KeyStorageFlags.Exportable));
			var log = new ApplicationLog();
			// Both algorithms are offered, so only the configuration decides which one signs the
			// event.
			var provider = new SignatureAlgorithmProvider(() => new ISignatureAlgorithm[] { new RsaSha1XmlSignatureAlgorithm(), new RsaSha256XmlSignatureAlgorithm() }, new DefaultSignatureAlgorithmProviderConfiguration(), log);
			AgentResolver.Initialize(new ServiceCollection()
				.AddSingleton<ISignatureAlgorithmProvider>(provider)
				.AddSingleton<IAgentConfiguration>(new Configuration())
				.BuildServiceProvider(), null);

			// The event carries only an agent id and a small XML body, and the returned string is
			// the signed document that is parsed below.
			var signed = CoreManagementAgent.SignEvent(new XmlEvent { AgentId = Guid.NewGuid(), EventXml = "<scan/>" }, cert);

			var doc = new XmlDocument();
			doc.LoadXml(signed);
			var result = new XmlSignatureVerifier(log, provider).Verify(doc.DocumentElement, new ICertificate2[] { cert });
			Assert.True(result.Valid, result.VerificationException?.ToString());
			Assert.Equal(SignatureAlgorithms.XmlRsaSha256Id, result.Id);
		}

		/// <summary>
		/// Only EventSignatureAlgorithmId is given; the other members return null.
		/// </summary>
		private sealed class Configuration : IAgentConfiguration
		{
			public IImmutableSet<Guid> AllowedClientItemSignatureAlgorithmIds => null;
			public Guid? EventSignatureAlgorithmId => SignatureAlgorithms.XmlRsaSha256Id;
			public IImmutableList<Guid> InventoryHashAlgorithmIds => null;
		}
	}
}
