namespace Elderen.Data.Contracts.Agent.ApplicationControl.Policies
{
    /// <summary>
    /// The XML namespace of the application-control policy contracts.
    /// </summary>
    public static class ApplicationControlPoliciesNamespace
    {
        public const string Namespace = DataContractConstants.Namespaces.ApplicationControl.Policies;
    }
}
