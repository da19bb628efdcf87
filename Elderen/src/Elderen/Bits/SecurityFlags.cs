using System;

namespace Elderen.Bits
{
	/// <summary>
	/// HTTP security flags of a BITS job (IBackgroundCopyJobHttpOptions.SetSecurityFlags).
	/// </summary>
	[Flags]
	public enum SecurityFlags : uint
	{
		/// <summary>
		/// BG_HTTP_REDIRECT_POLICY_ALLOW_REPORT: redirects are followed and the final URL is reported.
		/// </summary>
		RedirectPolicyAllowReport = 0x100,
	}
}
