namespace Zendedex.Data.Contracts.Agent.ApplicationControl.Filters
{
    /// <summary>
    /// The XML namespace of the application-control filter contracts.
    /// </summary>
    public static class ApplicationControlFiltersNamespace
    {
        public const string Namespace = Elderen.Data.Contracts.Agent.ApplicationControl.DataContractConstants.Namespaces.ApplicationControl.Filters;
    }
}
