/*
 * Checks the extension methods that name a scheduled command's task, describe its client item, and
 * build the exec action that runs it. The exec test points the SchedulerScript registry value at a
 * fixed path, then restores the prior value through TestRegistry.
 */
using System;
using Elderen.Agent.TaskScheduler;
using Elderen.Data.Contracts.Agent.ClientItems;
using Xunit;

namespace Security.Tests.TaskScheduler
{
	/// <summary>
	/// The Windows task a scheduled command is registered as. (The package's TaskService cannot
	/// be created without the Windows Task Scheduler, so triggers are not converted here.)
	/// </summary>
	public class TaskExtensionsTests
	{
		[Fact]
		public void TaskNameDropsPathCharactersAndDescriptionCarriesItemAndHash()
		{
			var command = new RemoteScheduledClientCommandContract { ItemId = Guid.NewGuid(), Name = @"Daily\scan: C:/x*?" };
			var item = new ClientItem(command.ItemId, Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid(), "<x/>", "abc123");

			// Each of \ : / * ? becomes one space, so "C:/x*?" ends as "C  x  ". A space and the
			// item id in parentheses follow.
			Assert.Equal("Daily scan  C  x   (" + command.ItemId + ")", command.BuildTaskName());
			// The description joins a fixed prefix, the item id and the last constructor argument
			// with dots.
			Assert.Equal("Privilege Manager." + command.ItemId + ".abc123", item.BuildTaskDescription());
		}

		[Fact]
		public void AQueuedCommandsTaskRunsTaskExecutorWithItsItemIdFromItsFolder()
		{
			var command = new RemoteScheduledClientCommandContract { ItemId = Guid.NewGuid(), Name = "Nightly" };
			var prior = TestRegistry.Set(@"SOFTWARE\Elderen\Agent", "SchedulerScript", "/opt/agent/TaskExecutor.exe");
			try
			{
				var action = command.BuildExecAction();

				Assert.Equal("/opt/agent/TaskExecutor.exe", action.Path);
				Assert.Equal("/ItemId:" + command.ItemId, action.Arguments);
				// The working directory is the executable's folder.
				Assert.Equal("/opt/agent", action.WorkingDirectory);
			}
			finally
			{
				// prior is null if the value did not exist before, and TestRegistry then deletes
				// the value.
				TestRegistry.Set(@"SOFTWARE\Elderen\Agent", "SchedulerScript", prior);
			}
		}
	}
}
