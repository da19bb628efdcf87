using System;
using System.IO;

namespace Elderen.Agent.ApplicationControl.Utils
{
	/// <summary>
	/// Splits a command line into tokens, each with the delimiter before it and its start index.
	/// </summary>
	public interface ICommandLineParser
	{
		void Parse(TextReader commandLineReader, Action<(string, char, int)> handler);
		void Parse(string commandLine, Action<(string, char, int)> handler);
	}
}
