namespace Elderen.Data.Contracts.Agent.ApplicationControl
{
    /// <summary>
    /// The XML namespaces of the application-control data contracts; they must match the
    /// server's, or what it sends does not deserialize.
    /// </summary>
    public static class DataContractConstants
    {
        public static class Namespaces
        {
            public static class ApplicationControl
            {
                public const string Actions = "http://schemas.elderen.com/dc/Agent/ApplicationControl/Actions/";
                public const string ApplicationActions = "http://schemas.elderen.com/dc/Agent/ApplicationControl/ApplicationActions/";
                public const string AppCompat = "http://schemas.elderen.com/dc/Agent/ApplicationControl/AppCompat/";
                public const string Filters = "http://schemas.elderen.com/dc/Agent/ApplicationControl/Filters/";
                public const string Policies = "http://schemas.elderen.com/dc/Agent/ApplicationControl/Policies/";
            }
        }
    }
}
