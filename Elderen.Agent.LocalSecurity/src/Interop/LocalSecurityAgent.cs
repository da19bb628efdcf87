using System.Runtime.InteropServices;

namespace Elderen.Agent.LocalSecurity.Interop
{
    /// <summary>
    /// The coclass interface of the native local security agent: LocalSecurityAgentClass
    /// implements it.
    /// </summary>
    [ComImport]
    [Guid("14F00CF6-C382-41CE-B938-05268F0006F2")]
    [CoClass(typeof(LocalSecurityAgentClass))]
    public interface LocalSecurityAgent : ILocalSecurityAgent
    {
    }
}
