using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Elderen.Diagnostics;
using Xunit;

namespace Security.Tests.Diagnostics
{
	/// <summary>The static Logger writes LogEntry objects through the ILogger set as its writer.</summary>
	public class LoggerTests
	{
		private sealed class CapturingLogger : ILogger
		{
			public readonly List<LogEntry> Entries = new List<LogEntry>();
			public void Write(LogEntry logEntry) { lock (Entries) Entries.Add(logEntry); }
		}

		[Fact]
		public void EntriesCarrySeverityFormattedTextAndException()
		{
			var capture = new CapturingLogger();
			Logger.Writer = capture;
			try
			{
				Logger.Exception(new InvalidOperationException("boom"), TraceEventType.Warning, "LoggerTests {0} of {1}", 1, 2);
				Logger.Info("LoggerTests {braces} kept");
			}
			finally
			{
				Logger.Writer = null;
			}

			var entries = capture.Entries.Where(e => e.Message.StartsWith("LoggerTests")).ToList();
			Assert.Equal(TraceEventType.Warning, entries[0].Severity);
			Assert.StartsWith("LoggerTests 1 of 2" + Environment.NewLine + "System.InvalidOperationException: boom", entries[0].FormattedMessage);
			Assert.Equal("LoggerTests {braces} kept", entries[1].FormattedMessage);
		}
	}
}
