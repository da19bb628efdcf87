using System;
using Elderen.Security;
using Xunit;

namespace Security.Tests.Cryptography
{
	/// <summary>The offline approval code, valid in its five-minute time window only.</summary>
	public class SecureHashTests
	{
		[Fact]
		public void AuthCodeIsAcceptedInItsWindowAndRefusedOutside()
		{
			var computerId = Guid.NewGuid();
			string code = SecureHash.GenerateAuthCode(computerId, 8);
			Assert.Equal(code.Substring(0, 6), SecureHash.VerifyAuthCode(computerId, code));

			// The same nonce hashed for a time block half an hour ago.
			string nonce = code.Substring(6);
			string old = SecureHash.GetHashPart(computerId, SecureHash.RoundUp(DateTime.UtcNow.AddMinutes(-30), TimeSpan.FromMinutes(5)), nonce, 6) + nonce;
			Assert.Throws<SecureHashChallengeValidationFailedExceptionException>(() => SecureHash.VerifyAuthCode(computerId, old));
			Assert.Throws<SecureHashChallengeValidationFailedExceptionException>(() => SecureHash.VerifyAuthCode(Guid.NewGuid(), code));
		}
	}
}
