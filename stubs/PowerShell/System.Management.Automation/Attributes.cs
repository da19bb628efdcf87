// Stand-in for Windows PowerShell's System.Management.Automation (not the real thing): the cmdlet
// and parameter attributes and the verb names that the project's cmdlets use.

namespace System.Management.Automation
{
	/// <summary>Marks a class as the cmdlet named <c>Verb-Noun</c>.</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class CmdletAttribute : Attribute
	{
		public CmdletAttribute(string verbName, string nounName)
		{
			VerbName = verbName ?? throw new ArgumentNullException(nameof(verbName));
			NounName = nounName ?? throw new ArgumentNullException(nameof(nounName));
		}

		public string VerbName { get; }

		public string NounName { get; }

		public string DefaultParameterSetName { get; set; }

		/// <summary>Adds the common switches -WhatIf and -Confirm.</summary>
		public bool SupportsShouldProcess { get; set; }
	}

	/// <summary>Marks a public property of a cmdlet as a parameter.</summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true)]
	public sealed class ParameterAttribute : Attribute
	{
		internal const string AllParameterSets = "__AllParameterSets";

		/// <summary>int.MinValue, the default, means the parameter is named only.</summary>
		public int Position { get; set; } = int.MinValue;

		public bool Mandatory { get; set; }

		public string ParameterSetName { get; set; } = AllParameterSets;
	}

	public static class VerbsCommon
	{
		public const string Get = "Get";
		public const string Set = "Set";
	}

	public static class VerbsData
	{
		public const string Sync = "Sync";

		/// <summary>
		/// Windows PowerShell has Send in VerbsCommunications, not here; it is here because
		/// Send-ApplicationControlEvents names it VerbsData.Send.
		/// </summary>
		public const string Send = "Send";
	}

	public static class VerbsLifecycle
	{
		public const string Invoke = "Invoke";
	}

	public static class VerbsDiagnostic
	{
		public const string Test = "Test";
	}
}
