using System;

/// <summary>
/// Reflects compile-time assembly information as well as constant values.
/// </summary>
[System.CodeDom.Compiler.GeneratedCode("Nerdbank.GitVersioning.Tasks", "3.9.50.28654")]
[global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
static class ThisAssembly
{
#pragma warning disable 1591 // Don't warn about missing doc comments

	internal const string AssemblyConfiguration = "Release";

	internal const string AssemblyFileVersion = "13.0.3087.10660";

	internal const string AssemblyInformationalVersion = "13.0.3087+29a4f73c6c";

	internal const string AssemblyName = "Elderen.Agent.Service";

	internal const string AssemblyTitle = "Elderen.Agent.Service";

	internal const string AssemblyVersion = "8.0.0.0";

	internal const string GitCommitId = "29a4f73c6c7a7deb6d9589cf1f10e17f1978e36f";

	internal static readonly DateTime GitCommitDate = new DateTime(639311347090000000, DateTimeKind.Utc);

	internal static readonly DateTime GitCommitAuthorDate = new DateTime(639311347090000000, DateTimeKind.Utc);

	internal const bool IsPrerelease = false;

	internal const bool IsPublicRelease = true;

	internal const string PublicKey = "0024000004800000940000000602000000240000525341310004000001000100c72952f47baa66be9b32452af2c956a150bdb4834be980961103e80eea66a078580ea39010d925562e2c4ad6ea3e420b7a37b1f7e81e6c30ba62aa51fd9b8b4d463bb26d8c40b297b9bdb57539c7ace9933a807c44d32b46f1c2e4decaca98f229f2d09743a0c4d2f4b0f183b7dfca701f5b0f9f6092ac3d7b93c247e27a58a5";

	internal const string PublicKeyToken = "3420a39adc2862cd";

	internal const string RootNamespace = "Elderen.Agent.Service";

#pragma warning restore 1591
}
