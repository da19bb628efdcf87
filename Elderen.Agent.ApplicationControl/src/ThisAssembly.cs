[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Nerdbank.GitVersioning.Tasks", "3.9.50.28654")]
[global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverageAttribute]
internal static class ThisAssembly {
    /// <summary>The Git commit ID for the commit from which this assembly was built.</summary>
    internal const string GitCommitId = "29a4f73c6c7a7deb6d9589cf1f10e17f1978e36f";

    /// <summary>The authored date of the Git commit from which this assembly was built.</summary>
    internal static readonly global::System.DateTime GitCommitDate = new global::System.DateTime(639311347090000000L, global::System.DateTimeKind.Utc);

    /// <summary>
    /// The authored date of the most recent commit from which this assembly was built.
    /// </summary>
    /// <value>May be equal to <see cref="GitCommitDate" />.</value>
    internal static readonly global::System.DateTime GitCommitAuthorDate = new global::System.DateTime(639311347090000000L, global::System.DateTimeKind.Utc);

    /// <summary>Gets the file version of this assembly.</summary>
    internal const string AssemblyFileVersion = "13.0.3087.10660";

    /// <summary>Gets the informational version of this assembly.</summary>
    internal const string AssemblyInformationalVersion = "13.0.3087+29a4f73c6c";

    /// <summary>Gets the version of this assembly.</summary>
    internal const string AssemblyVersion = "8.0.0.0";

    /// <summary>The name of this assembly.</summary>
    internal const string AssemblyName = "Elderen.Agent.ApplicationControl";

    /// <summary>The title of this assembly.</summary>
    internal const string AssemblyTitle = "Elderen.Agent.ApplicationControl";

    /// <summary>The configuration (e.g. Debug or Release) of this assembly.</summary>
    internal const string AssemblyConfiguration = "Release";

    /// <summary>Whether this assembly was built as part of an official/release build.</summary>
    internal const bool IsPublicRelease = true;

    /// <summary>Whether this assembly was built from prerelease source code.</summary>
    internal const bool IsPrerelease = false;

    /// <summary>The public key used to sign this assembly (or an empty string if unsigned).</summary>
    internal const string PublicKey = "0024000004800000940000000602000000240000525341310004000001000100c72952f47baa66be9b32452af2c956a150bdb4834be980961103e80eea66a078580ea39010d925562e2c4ad6ea3e420b7a37b1f7e81e6c30ba62aa51fd9b8b4d463bb26d8c40b297b9bdb57539c7ace9933a807c44d32b46f1c2e4decaca98f229f2d09743a0c4d2f4b0f183b7dfca701f5b0f9f6092ac3d7b93c247e27a58a5";

    /// <summary>
    /// The RSA public key: SHA-1 hash (first 20 bytes) of the ECMA key: first 8 bytes
    /// of PublicKey used by the CLI for strong name verification.
    /// </summary>
    internal const string PublicKeyToken = "3420a39adc2862cd";

    /// <summary>The default namespace of files in this project.</summary>
    internal const string RootNamespace = "Elderen.Agent.ApplicationControl";
}
