// Stand-in for Windows PowerShell's System.Management.Automation (not the real thing): runs one
// cmdlet - create, bind, BeginProcessing/ProcessRecord/EndProcessing - for both PowerShell.Invoke
// and the pshost program, sending what it writes to a sink.

using System.Collections;
using System.Collections.Generic;
using System.Management.Automation.Runspaces;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace System.Management.Automation.StandIn
{
	/// <summary>Where a running cmdlet's writes go.</summary>
	internal interface ICommandSink
	{
		void WriteObject(object obj);

		void WriteWarning(string text);

		void WriteCommandDetail(string text);
	}

	/// <summary>One parameter or (Name null) positional argument of a command.</summary>
	internal sealed class CommandArgument
	{
		/// <summary>The value of a parameter given without one: a switch.</summary>
		internal static readonly object NoValue = new object();

		internal CommandArgument(string name, object value)
		{
			Name = name;
			Value = value;
		}

		internal string Name { get; }

		internal object Value { get; }
	}

	/// <summary>A command added to a PSCommand: a command name or a script text.</summary>
	internal sealed class CommandEntry
	{
		internal CommandEntry(string text, bool isScript)
		{
			Text = text;
			IsScript = isScript;
		}

		internal string Text { get; }

		internal bool IsScript { get; }

		internal List<CommandArgument> Arguments { get; } = new List<CommandArgument>();
	}

	/// <summary>Thrown by a cmdlet's writes once it has been asked to stop.</summary>
	internal sealed class PipelineStoppedException : Exception
	{
		internal PipelineStoppedException()
			: base("The pipeline has been stopped.")
		{
		}
	}

	internal sealed class CommandProcessor
	{
		private readonly Type _cmdletType;
		private readonly IList<CommandArgument> _arguments;
		private volatile Cmdlet _cmdlet;
		private volatile bool _stopping;

		internal CommandProcessor(Type cmdletType, IList<CommandArgument> arguments, Runspace runspace, ICommandSink sink)
		{
			_cmdletType = cmdletType;
			_arguments = arguments;
			Runspace = runspace;
			Sink = sink;
		}

		internal Runspace Runspace { get; }

		internal ICommandSink Sink { get; }

		internal bool Stopping => _stopping;

		/// <summary>Exceptions from the cmdlet's constructors or methods come out unwrapped.</summary>
		internal void Run()
		{
			Cmdlet cmdlet;
			try
			{
				// The static constructor runs here; its failure is a TypeInitializationException.
				cmdlet = (Cmdlet)Activator.CreateInstance(_cmdletType);
			}
			catch (TargetInvocationException ex) when (ex.InnerException != null)
			{
				ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
				throw;
			}
			cmdlet.Processor = this;
			cmdlet.MyInvocation = new InvocationInfo(ParameterBinder.Bind(cmdlet, _arguments));
			_cmdlet = cmdlet;
			if (_stopping)
			{
				throw new PipelineStoppedException();
			}

			cmdlet.DoBeginProcessing();
			cmdlet.DoProcessRecord();
			cmdlet.DoEndProcessing();
		}

		/// <summary>As PowerShell enumerates output: a collection other than a string or dictionary; else null.</summary>
		internal static IEnumerable AsCollection(object obj) => obj is IEnumerable items && !(obj is string) && !(obj is IDictionary) ? items : null;

		/// <summary>Calls the cmdlet's StopProcessing; its next write throws PipelineStoppedException.</summary>
		internal void Stop()
		{
			_stopping = true;
			try
			{
				_cmdlet?.DoStopProcessing();
			}
			catch (Exception)
			{
				// As in PowerShell, a failing StopProcessing does not stop the stop.
			}
		}
	}
}
