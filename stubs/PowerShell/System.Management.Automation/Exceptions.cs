// Stand-in for Windows PowerShell's System.Management.Automation (not the real thing): the
// exceptions PowerShell.Invoke throws.

using System.Runtime.Serialization;

namespace System.Management.Automation
{
	/// <summary>Wraps an exception a cmdlet threw while PowerShell.Invoke ran it.</summary>
	[Serializable]
	public class CmdletInvocationException : Exception
	{
		public CmdletInvocationException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		protected CmdletInvocationException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}

	/// <summary>No imported module nor loaded cmdlet assembly has a command of that name.</summary>
	[Serializable]
	public class CommandNotFoundException : Exception
	{
		public CommandNotFoundException(string message)
			: base(message)
		{
		}

		protected CommandNotFoundException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
