using System.Runtime.Serialization;

namespace Elderen.Data.Contracts.Agent
{
    /// <summary>
    /// What the server returns for a registration and passes to OnRegistrationComplete.
    /// </summary>
    [DataContract(Namespace = "http://schemas.elderen.com/dc/Agent/")]
    public class PlatformRegistration
    {
    }
}
