/*
 * Checks that Set-AcsConfigChanged returns false while no event named Global\AtrsASRefresh exists,
 * and returns true and signals it once the test has created the event.
 */
using System.Linq;
using System.Management.Automation;
using System.Threading;
using Security.Tests.ClientItems;
using Xunit;

namespace Security.Tests.ApplicationControl
{
	/// <summary>Set-AcsConfigChanged signals the service's named refresh event.</summary>
	public class SetAcsConfigChangedTests
	{
		[Fact]
		public void SignalsTheRefreshEventOnlyWhenTheServiceCreatedIt()
		{
			AgentHostFixture.EnsureInitialized();
			Assert.False((bool)PowerShell.Create().AddCommand("Set-AcsConfigChanged").Invoke().Single().BaseObject);

			// Creating the named auto-reset event here is what makes the second call find it.
			using (var refresh = new EventWaitHandle(false, EventResetMode.AutoReset, @"Global\AtrsASRefresh"))
			{
				Assert.True((bool)PowerShell.Create().AddCommand("Set-AcsConfigChanged").Invoke().Single().BaseObject);
				// WaitOne(0) tests the signal without blocking and, on an auto-reset event,
				// consumes it.
				Assert.True(refresh.WaitOne(0));
			}
		}
	}
}
