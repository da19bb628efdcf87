/*
 * Contract for CMS signing and verification with certificates. SignCms embeds or detaches the
 * content, and verification takes encoded bytes, a separate signature with its data, or a decoded
 * SignedCms.
 */
using System.Collections.Generic;
using System.Security.Cryptography.Pkcs;

namespace Zendedex.Security.Cryptography.Algorithms
{
	public interface ICmsSignatureAlgorithm : ISignatureAlgorithmWithOid, ISignatureAlgorithm<byte[], ICertificate2>
	{
		byte[] SignCms(byte[] data, ICertificate2 certificate, bool detached);
		void VerifyCms(byte[] data, IEnumerable<ICertificate2> certificates);
		void VerifyCms(byte[] signature, byte[] data, IEnumerable<ICertificate2> certificates);
		void VerifySignedCms(SignedCms signedCms, IEnumerable<ICertificate2> certificates);
	}
}
