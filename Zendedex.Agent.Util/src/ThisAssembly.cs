using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;

[GeneratedCode("Nerdbank.GitVersioning.Tasks", "3.9.50.28654")]
[ExcludeFromCodeCoverage]
internal static class ThisAssembly
{
    /// <summary>
    /// The Visual Studio build configuration with which the build was built.
    /// Typically either 'Debug' or 'Release'
    /// </summary>
    internal const string AssemblyConfiguration = "Release";

    /// <summary>
    /// The file version of the assembly.
    /// This is in [major].[minor].[build].[revision] form.
    /// </summary>
    internal const string AssemblyFileVersion = "13.0.3087.10660";

    /// <summary>
    /// The informational version which primarily helps you in identifying the NuGet package a local build comes from.
    /// </summary>
    internal const string AssemblyInformationalVersion = "13.0.3087+29a4f73c6c";

    /// <summary>
    /// The assembly name.
    /// </summary>
    internal const string AssemblyName = "Agent Utility";

    /// <summary>
    /// The assembly title.
    /// </summary>
    internal const string AssemblyTitle = "Agent Utility";

    /// <summary>
    /// The assembly version when strong naming .NET assemblies.
    /// </summary>
    /// <remarks>
    /// This must stay fixed at [major].0.0.0 for each major version of this library.
    /// Such versions are compatible with all minor and patch releases.
    /// This value should only change when the major version changes.
    /// </remarks>
    internal const string AssemblyVersion = "8.0.0.0";

    /// <summary>
    /// The full SHA of the git commit this build was produced from.
    /// </summary>
    internal const string GitCommitId = "29a4f73c6c7a7deb6d9589cf1f10e17f1978e36f";

    /// <summary>
    /// The author date of the HEAD git commit.
    /// </summary>
    internal static readonly DateTime GitCommitAuthorDate = new DateTime(639311347090000000L, DateTimeKind.Utc);

    /// <summary>
    /// The date of the HEAD git commit.
    /// </summary>
    internal static readonly DateTime GitCommitDate = new DateTime(639311347090000000L, DateTimeKind.Utc);

    internal const bool IsPrerelease = false;
    internal const bool IsPublicRelease = true;

    /// <summary>
    /// The public key used for strong-naming this assembly, or the empty string if this assembly is not strong-named.
    /// </summary>
    internal const string PublicKey = "0024000004800000940000000602000000240000525341310004000001000100c72952f47baa66be9b32452af2c956a150bdb4834be980961103e80eea66a078580ea39010d925562e2c4ad6ea3e420b7a37b1f7e81e6c30ba62aa51fd9b8b4d463bb26d8c40b297b9bdb57539c7ace9933a807c44d32b46f1c2e4decaca98f229f2d09743a0c4d2f4b0f183b7dfca701f5b0f9f6092ac3d7b93c247e27a58a5";

    /// <summary>
    /// The public key token to complement the <see cref="PublicKey"/>.
    /// This value is sometimes referenced separately in generated .editorconfig files like this:
    /// dotnet_diagnostic.RS0041.symbol_include.contributor = PublicKeyToken=3420a39adc2862cd
    /// </summary>
    internal const string PublicKeyToken = "3420a39adc2862cd";

    /// <summary>
    /// The prefix applied to non-default namespaces. This is normally the assembly name without "."s. Here for project references that can't set their own root namespace.
    /// </summary>
    internal const string RootNamespace = "Zendedex.Agent.Util";
}
