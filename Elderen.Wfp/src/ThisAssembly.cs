[System.CodeDom.Compiler.GeneratedCode("Nerdbank.GitVersioning.Tasks", "3.9.50.28654")]
[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
internal static class ThisAssembly
{
    /// <summary>
    /// The commit date of the deployed source code, if version control metadata is available.
    /// </summary>
    internal static readonly System.DateTime GitCommitDate = new System.DateTime(639295112370000000L, System.DateTimeKind.Utc);
    /// <summary>
    /// The author date of the deployed source code, if version control metadata is available.
    /// </summary>
    internal static readonly System.DateTime GitCommitAuthorDate = new System.DateTime(639295112370000000L, System.DateTimeKind.Utc);
    /// <summary>
    /// The full git commit hash that last touched the source files that produced this assembly,
    /// if version control metadata is available.
    /// </summary>
    internal const string GitCommitId = "6798bcd838118fbaed791a06529fcc1b589b8f2c";

    /// <summary>
    /// Configuration that produced this assembly (e.g. Release or Debug).
    /// </summary>
    internal const string AssemblyConfiguration = "Release";

    internal const bool IsPrerelease = false;

    internal const bool IsPublicRelease = true;

    /// <inheritdoc cref="System.Reflection.AssemblyFileVersionAttribute.Version" />
    internal const string AssemblyFileVersion = "13.1.1007.26520";

    /// <inheritdoc cref="System.Reflection.AssemblyInformationalVersionAttribute.InformationalVersion" />
    internal const string AssemblyInformationalVersion = "13.1.1007+6798bcd838";

    /// <inheritdoc cref="System.Reflection.AssemblyName.Name" />
    internal const string AssemblyName = "Elderen.Wfp";

    /// <inheritdoc cref="System.Reflection.AssemblyTitleAttribute.Title" />
    internal const string AssemblyTitle = "Elderen.Wfp";

    /// <inheritdoc cref="System.Reflection.AssemblyVersionAttribute.Version" />
    internal const string AssemblyVersion = "8.0.0.0";

    /// <inheritdoc cref="System.Reflection.AssemblyName.GetPublicKey" />
    internal const string PublicKey = "00240000048000009400000006020000002400005253413100040000010001000d174ab4396c4180e4119b56ba0a1481064fb77782b97107aaa77c55f63990bade0442358afe921c5c9234b427736958d99046e180eab6dbfc643b48aa3d5b564f612d1d54b22cb4961bb0dd551c02e6f55c76c678c1eba12f99a65b553cc6ea6e4e9e6e7d38bad3cc4750a991b62b3a6b0f44e3d4341637c38d8b96e8a015c5";

    /// <inheritdoc cref="System.Reflection.AssemblyName.GetPublicKeyToken" />
    internal const string PublicKeyToken = "9b6d727d0d042dc4";

    internal const string RootNamespace = "Zendedex";
}
