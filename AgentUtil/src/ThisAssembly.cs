/// <summary>
/// Compile-time constants giving this assembly's name, title, version strings, build configuration
/// and root namespace, available to code compiled into the same assembly.
/// </summary>
static class ThisAssembly {
    internal const string AssemblyVersion = "8.0.0.0";
    internal const string AssemblyFileVersion = "10.6.1118.48565";
    internal const string AssemblyInformationalVersion = "10.6.1118+gb5bde9d6ad";
    internal const string AssemblyName = "AgentUtil";
    internal const string AssemblyTitle = "AgentUtil";
    internal const string AssemblyConfiguration = "ReleaseIBM";
    internal const string RootNamespace = "AgentUtil";

}
