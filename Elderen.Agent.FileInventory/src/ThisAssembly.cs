using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Security;

/// <summary>
/// Provides access to specific properties of the executing assembly.
/// These properties are inferred from standard AssemblyInfo properties as well as the AssemblyInformationalVersion plus
/// additional Git properties injected by GitInfo.
/// </summary>
internal sealed class ThisAssembly
{
	/// <summary>
	/// The assembly identity version can stay fixed while the file and informational versions
	/// change with each build, so binding references need not be updated.
	/// </summary>
	internal const string AssemblyVersion = "8.0.0.0";
	internal const string AssemblyFileVersion = "12.0.5804.48905";
	internal const string AssemblyInformationalVersion = "12.0.5804+g09bfb4f63d";
	internal const string AssemblyName = "Elderen.Agent.FileInventory";
	/// <summary>
	/// The public key and its token must match the key the assembly is signed with, or references
	/// by strong name fail.
	/// </summary>
	internal const string PublicKey = "0024000004800000940000000602000000240000525341310004000001000100c72952f47baa66be9b32452af2c956a150bdb4834be980961103e80eea66a078580ea39010d925562e2c4ad6ea3e420b7a37b1f7e81e6c30ba62aa51fd9b8b4d463bb26d8c40b297b9bdb57539c7ace9933a807c44d32b46f1c2e4decaca98f229f2d09743a0c4d2f4b0f183b7dfca701f5b0f9f6092ac3d7b93c247e27a58a5";
	internal const string PublicKeyToken = "3420a39adc2862cd";
	internal const string AssemblyConfiguration = "Release";
	internal const string RootNamespace = "Elderen.Agent.FileInventory";

	/// <summary>
	/// The private constructor keeps this constants-only class from being instantiated.
	/// </summary>
	private ThisAssembly()
	{ }
}
