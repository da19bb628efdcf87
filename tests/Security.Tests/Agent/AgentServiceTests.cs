/*
 * Tests the agent service's start and stop with agents listed in the registry. Each listed agent
 * is a value under AgentService.AgentsKeyName whose name is a type's full name and whose data is
 * its assembly name. RunWithAgentsListed writes these values, runs the test against a new
 * AgentService, then deletes the values and restores the logger writer. TestAgent signals through
 * static events when it starts and when its cancellation token fires, so each test resets those
 * events first.
 */
using System;
using System.Threading;
using Elderen.Agent;
using Elderen.Diagnostics;
using Microsoft.Win32;
using Xunit;

namespace Security.Tests.Agent
{
	/// <summary>The agent host run as Elderen.Agent.Service drives it (OnStart, OnStop).</summary>
	public class AgentServiceTests
	{
		public sealed class TestAgent : ElderenAgentBase
		{
			public static readonly ManualResetEventSlim Started = new ManualResetEventSlim();
			public static readonly ManualResetEventSlim Cancelled = new ManualResetEventSlim();

			protected override void OnRun()
			{
				Started.Set();
				// Blocks until the service cancels the agent, so Cancelled being set shows that
				// the token was reached.
				CancellationToken.WaitHandle.WaitOne();
				Cancelled.Set();
			}
		}

		private static void RunWithAgentsListed(string[][] agents, Action<AgentService> test)
		{
			// Saved and put back in finally, so a writer set while the service runs does not
			// outlast the test.
			var writer = Logger.Writer;
			using (var key = Registry.LocalMachine.CreateSubKey(AgentService.AgentsKeyName))
			{
				foreach (var agent in agents)
				{
					key.SetValue(agent[0], agent[1]);
				}
				try
				{
					using (var service = new AgentService())
					{
						test(service);
					}
				}
				finally
				{
					foreach (var agent in agents)
					{
						// Passing false means a value that is already gone is not an error.
						key.DeleteValue(agent[0], false);
					}
					Logger.Writer = writer;
				}
			}
		}

		[Fact]
		public void RunsAListedAgentAndCancelsItOnStop()
		{
			TestAgent.Started.Reset();
			TestAgent.Cancelled.Reset();
			RunWithAgentsListed(new[] { new[] { typeof(TestAgent).FullName, typeof(TestAgent).Assembly.GetName().Name } }, service =>
			{
				service.OnStart(new string[0]);
				Assert.True(TestAgent.Started.Wait(TimeSpan.FromSeconds(10)));
				Assert.False(TestAgent.Cancelled.IsSet);

				service.OnStop();
				// No wait here: OnStop must already have cancelled the agent by the time it
				// returns.
				Assert.True(TestAgent.Cancelled.IsSet);
			});
		}

		[Fact]
		public void AListedAgentThatDoesNotLoadIsSkippedAndTheOthersRun()
		{
			TestAgent.Started.Reset();
			// The first entry names a type and an assembly that do not exist; the test passes only
			// if the second agent still starts.
			RunWithAgentsListed(new[]
			{
				new[] { "Elderen.Agent.Missing.NoSuchAgent", "Elderen.Agent.Missing" },
				new[] { typeof(TestAgent).FullName, typeof(TestAgent).Assembly.GetName().Name },
			}, service =>
			{
				service.OnStart(new string[0]);
				Assert.True(TestAgent.Started.Wait(TimeSpan.FromSeconds(10)));
				service.OnStop();
			});
		}
	}
}
