using System.Runtime.InteropServices;

namespace Elderen.Agent.Services
{
    /// <summary>
    /// Dual interface for COM clients; DispIds and method order are part of the binary contract, so
    /// add new members at the end with new DispIds and never renumber existing ones.
    /// </summary>
    [ComVisible(true)]
    [Guid("e549ad91-61a0-4135-9f6f-85c1c897b522")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ILocalControlCom
    {
        /// <summary>
        /// Determines whether the agent is currently registered.
        /// </summary>
        /// <returns><c>true</c> if the agent is registered, <c>false</c> otherwise.</returns>
        [DispId(1)]
        bool IsRegistered();

        /// <summary>
        /// Gets the registration URL.
        /// </summary>
        [DispId(2)]
        string GetRegistrationUrl();

        /// <summary>
        /// Attempts to register the agent.
        /// </summary>
        /// <returns><c>true</c> if the registration is successful, <c>false</c> if the registration is in-progress.</returns>
        [DispId(3)]
        bool Register();

        /// <summary>
        /// Requests the policies applicable to this agent and user.
        /// </summary>
        /// <returns>The <see cref="bool" /> representing if the applicable policies request was accepted.</returns>
        [DispId(4)]
        bool RequestApplicablePolicies();
    }
}
