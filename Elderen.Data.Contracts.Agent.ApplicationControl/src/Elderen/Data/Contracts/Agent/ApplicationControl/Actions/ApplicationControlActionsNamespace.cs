namespace Elderen.Data.Contracts.Agent.ApplicationControl.Actions
{
    /// <summary>
    /// The XML namespace of the application-control action contracts.
    /// </summary>
    public static class ApplicationControlActionsNamespace
    {
        public const string Namespace = DataContractConstants.Namespaces.ApplicationControl.Actions;
    }
}
