// Stand-in for Windows PowerShell's System.Management.Automation (not the real thing): the cmdlet
// base classes. What a cmdlet writes goes to the command processor that runs it (the pshost
// program or PowerShell.Invoke); see Engine/CommandProcessor.cs.

using System.Collections;
using System.Collections.Generic;
using System.Management.Automation.StandIn;

namespace System.Management.Automation
{
	public abstract class Cmdlet
	{
		private InvocationInfo _myInvocation;

		/// <summary>Set by the command processor that runs this cmdlet; null when created directly.</summary>
		internal CommandProcessor Processor { get; set; }

		/// <summary>Empty when the cmdlet was created directly rather than run by a host.</summary>
		public InvocationInfo MyInvocation
		{
			get { return _myInvocation ?? (_myInvocation = new InvocationInfo(null)); }
			internal set { _myInvocation = value; }
		}

		protected virtual void BeginProcessing()
		{
		}

		protected virtual void ProcessRecord()
		{
		}

		protected virtual void EndProcessing()
		{
		}

		protected virtual void StopProcessing()
		{
		}

		internal void DoBeginProcessing() => BeginProcessing();

		internal void DoProcessRecord() => ProcessRecord();

		internal void DoEndProcessing() => EndProcessing();

		internal void DoStopProcessing() => StopProcessing();

		public void WriteObject(object sendToPipeline)
		{
			Sink(nameof(WriteObject)).WriteObject(sendToPipeline);
		}

		/// <summary>With enumerateCollection, each item of a collection (not a string or dictionary) is written on its own.</summary>
		public void WriteObject(object sendToPipeline, bool enumerateCollection)
		{
			if (enumerateCollection && CommandProcessor.AsCollection(sendToPipeline) is IEnumerable items)
			{
				foreach (var item in items)
				{
					WriteObject(item);
				}
			}
			else
			{
				WriteObject(sendToPipeline);
			}
		}

		public void WriteWarning(string text)
		{
			Sink(nameof(WriteWarning)).WriteWarning(text);
		}

		public void WriteCommandDetail(string text)
		{
			Sink(nameof(WriteCommandDetail)).WriteCommandDetail(text);
		}

		private ICommandSink Sink(string method)
		{
			// As in Windows PowerShell, writing needs a host: a cmdlet created with new has none.
			var processor = Processor ?? throw new NotImplementedException(method + " needs the cmdlet to be run by a PowerShell host.");
			if (processor.Stopping)
			{
				throw new PipelineStoppedException();
			}
			return processor.Sink;
		}
	}

	public abstract class PSCmdlet : Cmdlet
	{
		private SessionState _sessionState;

		/// <summary>The variables of the runspace the cmdlet runs in; empty when it was created directly.</summary>
		public SessionState SessionState
		{
			get
			{
				return _sessionState ?? (_sessionState = new SessionState(Processor?.Runspace.Variables
					?? new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)));
			}
		}
	}

	public class InvocationInfo
	{
		internal InvocationInfo(Dictionary<string, object> boundParameters)
		{
			BoundParameters = boundParameters ?? new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
		}

		/// <summary>Bound parameter values by parameter name (case-insensitive); switches as SwitchParameter.</summary>
		public Dictionary<string, object> BoundParameters { get; }
	}

	public sealed class SessionState
	{
		internal SessionState(IDictionary<string, object> variables)
		{
			PSVariable = new PSVariableIntrinsics(variables);
		}

		public PSVariableIntrinsics PSVariable { get; }
	}

	public sealed class PSVariableIntrinsics
	{
		private readonly IDictionary<string, object> _variables;

		internal PSVariableIntrinsics(IDictionary<string, object> variables)
		{
			_variables = variables;
		}

		/// <summary>Null when the variable is not set.</summary>
		public object GetValue(string name)
		{
			if (name == null)
			{
				throw new ArgumentNullException(nameof(name));
			}
			lock (_variables)
			{
				return _variables.TryGetValue(name, out var value) ? value : null;
			}
		}
	}
}
