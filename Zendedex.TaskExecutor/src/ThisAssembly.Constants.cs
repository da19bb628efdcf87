using System;

[System.CodeDom.Compiler.GeneratedCode("Nerdbank.GitVersioning.Tasks", "3.9.50.28654")]
[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
internal static class ThisAssembly
{
    internal const bool IsPrerelease = false;
    internal const bool IsPublicRelease = true;
    /// <summary>
    /// The version assigned to the current assembly.
    /// </summary>
    internal const string AssemblyVersion = "8.0.0.0";
    /// <summary>
    /// The informational version assigned to the assembly by the Nerdbank.GitVersioning project.
    /// </summary>
    internal const string AssemblyInformationalVersion = "13.0.3087+29a4f73c6c";
    /// <summary>
    /// The FileVersion assigned to the current assembly.
    /// </summary>
    internal const string AssemblyFileVersion = "13.0.3087.10660";
    /// <summary>
    /// The title assigned to the current assembly.
    /// </summary>
    internal const string AssemblyTitle = "TaskExecutor";
    /// <summary>
    /// The name assigned to the current assembly.
    /// </summary>
    internal const string AssemblyName = "TaskExecutor";
    /// <summary>
    /// The configuration assigned to the current assembly.
    /// </summary>
    internal const string AssemblyConfiguration = "Release";
    /// <summary>
    /// The root namespace assigned to the current compilation.
    /// </summary>
    internal const string RootNamespace = "Zendedex.Agent.TaskExecutor";
    /// <summary>
    /// The unique ID for the current Git commit.
    /// </summary>
    internal const string GitCommitId = "29a4f73c6c7a7deb6d9589cf1f10e17f1978e36f";
    /// <summary>
    /// The <see cref="DateTime"/> indicating when the current Git commit was authored.
    /// </summary>
    internal static readonly DateTime GitCommitDate = new DateTime(639311347090000000L, DateTimeKind.Utc);
    /// <summary>
    /// The <see cref="DateTime"/> indicating when the current Git commit was authored.
    /// </summary>
    internal static readonly DateTime GitCommitAuthorDate = new DateTime(639311347090000000L, DateTimeKind.Utc);
    /// <summary>
    /// The public key (if any) of the strong name that signs this assembly.
    /// </summary>
    internal const string PublicKey = "0024000004800000940000000602000000240000525341310004000001000100c72952f47baa66be9b32452af2c956a150bdb4834be980961103e80eea66a078580ea39010d925562e2c4ad6ea3e420b7a37b1f7e81e6c30ba62aa51fd9b8b4d463bb26d8c40b297b9bdb57539c7ace9933a807c44d32b46f1c2e4decaca98f229f2d09743a0c4d2f4b0f183b7dfca701f5b0f9f6092ac3d7b93c247e27a58a5";
    /// <summary>
    /// The 8-byte hex-encoded representation of the public key token of the strong name that signs this assembly.
    /// </summary>
    internal const string PublicKeyToken = "3420a39adc2862cd";
}
