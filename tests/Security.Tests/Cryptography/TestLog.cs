using System;
using System.Diagnostics;
using Zendedex.Logging;

namespace Security.Tests.Cryptography
{
	/// <summary>An application log that drops everything, for the factories' constructors.</summary>
	internal sealed class TestLog : IApplicationLog
	{
		public void Critical(string message) { }
		public void Error(string message, params object[] args) { }
		public void Exception(Exception ex, string message) { }
		public void Exception(Exception ex, TraceEventType severity, string message) { }
		public void Exception(Exception exception, TraceEventType sev, string message, params object[] args) { }
		public void Exception(Exception exception, string message, params object[] args) { }
		public void Info(string message, params object[] args) { }
		public void Log(TraceEventType severity, string message) { }
		public void Log(TraceEventType sev, string message, params object[] args) { }
		public void Verbose(string message, params object[] args) { }
		public void Warning(string message, params object[] args) { }
	}
}
