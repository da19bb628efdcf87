// Stand-in for Windows PowerShell's System.Management.Automation (not the real thing): runs one
// cmdlet by its Verb-Noun name, found among the modules imported into the runspace and the cmdlet
// assemblies loaded in the AppDomain (Engine/CommandDiscovery.cs). It runs no script language and
// no pipelines of several commands. Warnings and command details the cmdlet writes are dropped.

using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Management.Automation.Runspaces;
using System.Management.Automation.StandIn;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace System.Management.Automation
{
	public sealed class PowerShell : IDisposable
	{
		private readonly object _sync = new object();
		private PSCommand _commands = new PSCommand();
		private Runspace _runspace;
		private PSInvocationStateInfo _state = new PSInvocationStateInfo(PSInvocationState.NotStarted, null);
		private CommandProcessor _processor;
		private AsyncResult _pending;
		private volatile bool _stopRequested;

		private PowerShell()
		{
		}

		public static PowerShell Create() => new PowerShell();

		public PSCommand Commands
		{
			get { return _commands; }
			set { _commands = value ?? throw new ArgumentNullException(nameof(value)); }
		}

		/// <summary>A private runspace is made on first use when none is set.</summary>
		public Runspace Runspace
		{
			get { return _runspace ?? (_runspace = new Runspace()); }
			set { _runspace = value; }
		}

		public PSInvocationStateInfo InvocationStateInfo => _state;

		public event EventHandler<PSInvocationStateChangedEventArgs> InvocationStateChanged;

		public PowerShell AddCommand(string cmdlet)
		{
			_commands.AddCommand(cmdlet);
			return this;
		}

		public PowerShell AddParameter(string parameterName, object value)
		{
			_commands.AddParameter(parameterName, value);
			return this;
		}

		/// <summary>A switch parameter.</summary>
		public PowerShell AddParameter(string parameterName)
		{
			_commands.AddParameter(parameterName);
			return this;
		}

		/// <summary>
		/// Throws CommandNotFoundException for an unknown command, NotSupportedException for a script
		/// or a pipeline of several commands, and CmdletInvocationException around what the cmdlet threw.
		/// </summary>
		public Collection<PSObject> Invoke()
		{
			var output = new Collection<PSObject>();
			Start();
			var reason = Run(output);
			if (reason != null)
			{
				ExceptionDispatchInfo.Capture(reason).Throw();
			}
			return output;
		}

		/// <summary>Runs on another thread; the output is not kept. Watch InvocationStateInfo for the result.</summary>
		public IAsyncResult BeginInvoke()
		{
			var pending = new AsyncResult();
			lock (_sync)
			{
				_pending = pending;
			}
			Start();
			var thread = new Thread(() =>
			{
				try
				{
					Run(new Collection<PSObject>());
				}
				finally
				{
					pending.Complete();
				}
			});
			thread.IsBackground = true;
			thread.Start();
			return pending;
		}

		/// <summary>Asks the running cmdlet to stop (StopProcessing; its next write throws) and waits for it.</summary>
		public void Stop()
		{
			CommandProcessor processor;
			AsyncResult pending;
			PSInvocationStateInfo stopping;
			lock (_sync)
			{
				if (_state.State != PSInvocationState.Running)
				{
					return;
				}
				_stopRequested = true;
				processor = _processor;
				pending = _pending;
				// Set here, so a completion after the lock is not overwritten by Stopping.
				_state = stopping = new PSInvocationStateInfo(PSInvocationState.Stopping, null);
			}
			InvocationStateChanged?.Invoke(this, new PSInvocationStateChangedEventArgs(stopping));
			processor?.Stop();
			pending?.AsyncWaitHandle.WaitOne();
		}

		public void Dispose()
		{
			Stop();
		}

		private void Start()
		{
			_stopRequested = false;
			SetState(PSInvocationState.Running, null);
		}

		/// <summary>Returns the failure (already wrapped as PowerShell would), or null.</summary>
		private Exception Run(Collection<PSObject> output)
		{
			try
			{
				var commands = _commands.Entries;
				if (commands.Count == 0)
				{
					throw new InvalidOperationException("No commands are specified.");
				}

				// Every command is looked up before anything runs, as PowerShell does when it builds
				// the pipeline.
				var types = new List<Type>();
				foreach (var command in commands)
				{
					if (command.IsScript)
					{
						throw new NotSupportedException("The PowerShell stand-in runs no script language, so it cannot run the script \"" + command.Text + "\".");
					}
					types.Add(CommandDiscovery.Find(Runspace, command.Text));
				}
				if (commands.Count > 1)
				{
					throw new NotSupportedException("The PowerShell stand-in runs one command at a time, not a pipeline of " + commands.Count + ".");
				}

				var processor = new CommandProcessor(types[0], commands[0].Arguments, Runspace, new CollectingSink(output));
				lock (_sync)
				{
					_processor = processor;
				}
				if (_stopRequested)
				{
					processor.Stop();
				}
				try
				{
					processor.Run();
				}
				catch (Exception ex) when (!(ex is ParameterBindingError || ex is PipelineStoppedException
					|| ex is CmdletInvocationException || ex is CommandNotFoundException))
				{
					throw new CmdletInvocationException(ex.Message, ex);
				}

				SetState(_stopRequested ? PSInvocationState.Stopped : PSInvocationState.Completed, null);
				return null;
			}
			catch (Exception ex)
			{
				SetState(_stopRequested ? PSInvocationState.Stopped : PSInvocationState.Failed, ex);
				return ex;
			}
			finally
			{
				lock (_sync)
				{
					_processor = null;
				}
			}
		}

		private void SetState(PSInvocationState state, Exception reason)
		{
			var info = new PSInvocationStateInfo(state, reason);
			lock (_sync)
			{
				_state = info;
			}
			InvocationStateChanged?.Invoke(this, new PSInvocationStateChangedEventArgs(info));
		}

		private sealed class CollectingSink : ICommandSink
		{
			private readonly Collection<PSObject> _output;

			public CollectingSink(Collection<PSObject> output)
			{
				_output = output;
			}

			public void WriteObject(object obj) => _output.Add(PSObject.AsPSObject(obj));

			public void WriteWarning(string text)
			{
			}

			public void WriteCommandDetail(string text)
			{
			}
		}

		private sealed class AsyncResult : IAsyncResult
		{
			private readonly ManualResetEvent _done = new ManualResetEvent(false);
			private volatile bool _completed;

			public object AsyncState => null;

			public WaitHandle AsyncWaitHandle => _done;

			public bool CompletedSynchronously => false;

			public bool IsCompleted => _completed;

			public void Complete()
			{
				_completed = true;
				_done.Set();
			}
		}
	}

	/// <summary>The commands a PowerShell object runs, each with its parameters.</summary>
	public sealed class PSCommand
	{
		internal List<CommandEntry> Entries { get; } = new List<CommandEntry>();

		public PSCommand AddCommand(string command)
		{
			Entries.Add(new CommandEntry(command ?? throw new ArgumentNullException(nameof(command)), false));
			return this;
		}

		/// <summary>Accepted so the command can be built; running it fails with NotSupportedException.</summary>
		public PSCommand AddScript(string script)
		{
			Entries.Add(new CommandEntry(script ?? throw new ArgumentNullException(nameof(script)), true));
			return this;
		}

		public PSCommand AddParameter(string parameterName, object value)
		{
			Last().Arguments.Add(new CommandArgument(parameterName ?? throw new ArgumentNullException(nameof(parameterName)), value));
			return this;
		}

		/// <summary>A switch parameter.</summary>
		public PSCommand AddParameter(string parameterName)
		{
			return AddParameter(parameterName, CommandArgument.NoValue);
		}

		private CommandEntry Last()
		{
			if (Entries.Count == 0)
			{
				throw new InvalidOperationException("A command is required to add a parameter. Add a command first.");
			}
			return Entries[Entries.Count - 1];
		}
	}

	public enum PSInvocationState
	{
		NotStarted = 0,
		Running = 1,
		Stopping = 2,
		Stopped = 3,
		Completed = 4,
		Failed = 5,
	}

	public sealed class PSInvocationStateInfo
	{
		internal PSInvocationStateInfo(PSInvocationState state, Exception reason)
		{
			State = state;
			Reason = reason;
		}

		public PSInvocationState State { get; }

		/// <summary>The exception when the state is Failed (or Stopped by one).</summary>
		public Exception Reason { get; }
	}

	public sealed class PSInvocationStateChangedEventArgs : EventArgs
	{
		internal PSInvocationStateChangedEventArgs(PSInvocationStateInfo invocationStateInfo)
		{
			InvocationStateInfo = invocationStateInfo;
		}

		public PSInvocationStateInfo InvocationStateInfo { get; }
	}
}
