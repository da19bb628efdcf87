/*
 * Calls CoreManagementAgent.ServerCertificateValidationCallback directly with the shared test
 * certificate and different SslPolicyErrors flags. Chain errors alone are accepted, while a name
 * mismatch is refused both alone and combined with chain errors.
 */
using System;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Elderen.Agent.Management;
using Security.Tests.Cryptography;
using Xunit;

namespace Security.Tests.Management
{
	/// <summary>The management server's certificate while chain validation is off.</summary>
	public class ServerCertificateValidationTests
	{
		[Fact]
		public void ASelfSignedServerIsAcceptedAndAMismatchedNameIsRefused()
		{
			// TestPfx is shared with XmlSignatureTests, and "p" is its password.
			var cert = new X509Certificate2(Convert.FromBase64String(XmlSignatureTests.TestPfx), "p");

			Assert.True(CoreManagementAgent.ServerCertificateValidationCallback(null, cert, null, SslPolicyErrors.RemoteCertificateChainErrors));
			Assert.False(CoreManagementAgent.ServerCertificateValidationCallback(null, cert, null, SslPolicyErrors.RemoteCertificateNameMismatch));
			Assert.False(CoreManagementAgent.ServerCertificateValidationCallback(null, cert, null, SslPolicyErrors.RemoteCertificateNameMismatch | SslPolicyErrors.RemoteCertificateChainErrors));
		}
	}
}
