using System;
using System.Security.Principal;
using Zendedex.Logging;

namespace Elderen.Agent.ApplicationControl.Utils
{
	/// <summary>
	/// Holds the Windows identity of the thread that created it, so a worker thread can run under
	/// it later (a new thread does not inherit impersonation). If the identity cannot be captured,
	/// Impersonate does nothing and work runs under the worker's own identity.
	/// </summary>
	public sealed class WindowsImpersonationHelper : IDisposable
	{
		private readonly WindowsIdentity _identity;

		private WindowsImpersonationHelper(WindowsIdentity identity)
		{
			_identity = identity;
		}

		public static WindowsImpersonationHelper CaptureCurrent(IApplicationLog log)
		{
			try
			{
				return new WindowsImpersonationHelper(WindowsIdentity.GetCurrent(false));
			}
			catch (Exception ex)
			{
				log?.Exception(ex, "WindowsImpersonationHelper.CaptureCurrent() - WindowsIdentity.GetCurrent(false) failed.");
				return new WindowsImpersonationHelper(null);
			}
		}

		/// <summary>
		/// Returns the context to dispose when the work is done, or null when there is no identity.
		/// </summary>
		public IDisposable Impersonate()
		{
			return _identity?.Impersonate();
		}

		public void Dispose()
		{
			_identity?.Dispose();
		}
	}
}
