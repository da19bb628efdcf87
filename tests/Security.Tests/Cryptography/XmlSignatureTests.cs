using System;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using Elderen.Agent.Logging;
using Zendedex.Security;
using Zendedex.Security.Cryptography.Algorithms;
using Zendedex.Security.Cryptography.Algorithms.Signatures;
using Xunit;

namespace Security.Tests.Cryptography
{
	/// <summary>An enveloped XML-DSig signature made and checked through the verifier.</summary>
	public class XmlSignatureTests
	{
		// A self-signed RSA-1024 test certificate (CN=Test Signer) with its key, as PKCS#12 with password "p".
		internal const string TestPfx =
				"MIIGAQIBAzCCBccGCSqGSIb3DQEHAaCCBbgEggW0MIIFsDCCAq8GCSqGSIb3DQEHBqCCAqAwggKcAgEAMIIClQYJKoZIhvcNAQcB" +
				"MBwGCiqGSIb3DQEMAQMwDgQIJp6HHVe1XpcCAggAgIICaBypkcJ7BSyku/89AniokIyd4d1eNTSClL6+2VmTEHUd6V+90tZlKLXs" +
				"/P7b9ctwg6z9v08nvH3jYuDVR4OTjBkpikVJN1IITW5gjxreSi2B4B3kH8g05RaEABkN5Hf56QEHyCA2xjfZ0QvYq5UvncSYclDH" +
				"yDDNqqaVQsrswgKzmsTIuLoKAfAxd2gKgvqKMqNGGV97BTWiiFOFgs1lcHQI95J6BvXITso6Zgnom6VwIWkll8HDS3gnFNRYnRoe" +
				"5sXvzG3fQLmk4m9EISY0XLVRaR2ggpsjSN/7mEPEA/bfNzN5cDHR4TdcA/4in8cBtLn3VPKXCiIrwOuhqnkcx0Mrdqfxp5w6BFvT" +
				"z649TpZI5ZlJ2K05H0Xpy2yhhBrvGMhk88QpHy22jgcU40UA6DndMHScmePpjHbqF+hQdFhDrTtSlbPa+EQjEs9Jq7s+qsdHFryD" +
				"xOcqmhY6CqnAdLyU5IzwmKDlLl+4/IaWRs6YdF6Gu8AIQCjxCBA9ZB+l57Y1FKVSqRJohokP+DP/vHty6/m4lz+K5qYkRhMCqCqR" +
				"oQnjR5Ed5fTCIUKoT5fpFNpzzBNpJbJBay1LhLwNpk2yGsENDKDad96u1jchURJ8qTxR6PLS3qZSVMLpbm+yWCuB9o7+a5XLcn4R" +
				"mQxPpxQ702wSSQVxfoldPlfZBpyVfnBl3Tz5PtshvYFyFM9I2Do9h63kbeU9tHewvMNd4HkJ2eYR25qj3PmyCxUzwgA6cgnroNd8" +
				"szFv1p4keF3qbAenLRYVi0tHSIHQIx+hf2Xcwje1MjJ75PSv9D25PBsmSI/VwcKajL8wggL5BgkqhkiG9w0BBwGgggLqBIIC5jCC" +
				"AuIwggLeBgsqhkiG9w0BDAoBAqCCAqYwggKiMBwGCiqGSIb3DQEMAQMwDgQIvuCcPZLO/wICAggABIICgA1AHqglbovxnsfHXwLO" +
				"vtdpD6TaOHDkMMLsrOLqwTRgjy9q+0F/fhxyQNR7YqGdEjb9IChGLuDsdwq/Kj4KoVIcg1lXaYwtRCV0aTIPTlXm6DWngUYO9qKT" +
				"PSW5sCSm3lK7RLW7ZHm7VcqzbI0KLQOX1RwoIih87apvfVm+3PClIUO1VkkrpJmPTu6iffN+cXzQlOfGjq1/O+lGHAsOTxmpV8Y5" +
				"G5jsqX/d19IPxDcrju5tgq6rb/6u3OEVMA2kkWYJ4aM+8N3Vxp475ne3N7Hz43Hy1nFazxysh4NiQFSv07sVQrOhVVQ4+a6rnJoG" +
				"+h7ixdONVoz3+ZjBiOMKEnqbYtr4M3G/EWGu2pvo/sKm7IA1Lh7KW5frfIUZZtsh9F0K07UJQAKKwhZ7xISrAOb+3JcHC82+ZpsR" +
				"ZQ1Y5cTpnpIOuom3j8lW4iedCtNE5Ymw7A3AQM9FDQimuC0UmKQSpzn3mUZBiIwl4t/Ucg8eUnXi09lDgDlfNBmmO4sdzJYG0Jwe" +
				"1UoRV+/8mHerwgy9Y5L9M2lqX86DueV8Qdbx5jqB8plHhCBbYP9LJKJFanHqURYGedhIxSEgHUS7x9l3Kz6h+oPSyaxwafuf1NpP" +
				"tnaodNxhlVqKaUeg2Pk9Ad2rohaM9Dlxo2RfsC1mU1DoltanPQT5GKINf3Kzmt8g+x8+M/vlgDpta9eyPhx51EzO0GSRSorSDsQD" +
				"AQLg2k0T2bF/MagU+cYsESkoGszcWCXsB9/WTzLTSUtGSGn5U7rwWXh4msp9dhyisx9EI519gwxE0hcoxZycvNHl8rF1hNavh1Mi" +
				"5Zbw14P2RVjRRmm7HNYtsdLEKdmm6Maa6y4xJTAjBgkqhkiG9w0BCRUxFgQU8/pFpUybOVcxY18Wf7Nk948wNzQwMTAhMAkGBSsO" +
				"AwIaBQAEFIxQAm4QlCpaFGboYg/9VN2PbmdBBAgcD6pLojJ5KAICCAA=";

		public static TheoryData<Guid> RsaAlgorithms => new TheoryData<Guid> { SignatureAlgorithms.XmlRsaSha256Id, SignatureAlgorithms.XmlRsaSha384Id };

		[Theory]
		[MemberData(nameof(RsaAlgorithms))]
		public void RsaSignatureVerifiesAndTamperingIsRefused(Guid algorithmId)
		{
			ICertificate2 cert = new Certificate2(new X509Certificate2(Convert.FromBase64String(TestPfx), "p", X509KeyStorageFlags.Exportable));
			var log = new ApplicationLog();
			var provider = new SignatureAlgorithmProvider(() => new ISignatureAlgorithm[] { new RsaSha1XmlSignatureAlgorithm(), new RsaSha256XmlSignatureAlgorithm(), new RsaSha384XmlSignatureAlgorithm() }, new DefaultSignatureAlgorithmProviderConfiguration(), log);
			var verifier = new XmlSignatureVerifier(log, provider);

			var doc = new XmlDocument();
			doc.LoadXml("<Event xmlns='urn:test'><Name>run</Name><Signature/></Event>");
			var signatureHolder = (XmlElement)doc.DocumentElement.LastChild;
			provider.GetAlgorithm<IXmlSignatureAlgorithm>(algorithmId).SignXml(doc.DocumentElement, signatureHolder, cert);

			var signed = new XmlDocument();
			signed.LoadXml(doc.OuterXml);
			var result = verifier.Verify(signed.DocumentElement, new[] { cert });
			Assert.True(result.Valid, result.VerificationException?.ToString());
			Assert.Equal(algorithmId, result.Id);

			signed.DocumentElement.FirstChild.InnerText = "stop";
			var tampered = verifier.Verify(signed.DocumentElement, new[] { cert });
			Assert.True(tampered.Found);
			Assert.False(tampered.Valid);
		}
	}
}
