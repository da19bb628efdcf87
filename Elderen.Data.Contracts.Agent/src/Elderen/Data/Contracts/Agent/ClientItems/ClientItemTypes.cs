using System;

namespace Elderen.Data.Contracts.Agent.ClientItems
{
    /// <summary>
    /// All strings are lowercase for simplicity and consistency. 
    /// </summary>
    public class ClientItemTypes
    {
        #region Constants
        /// <summary>
        /// The ids are const strings so they can appear in attributes and switch labels. Guid
        /// parsing accepts either case, so the lowercase rule only matters where these strings are
        /// compared as text.
        /// </summary>
        public const string FileFilterString = "78c51630-25b6-4222-9c4d-3441a98fc3fc";
        public const string WindowsExecutableApplicationActionString = "bfb235fe-e98c-4295-8dbd-089db971947b";
        /// <summary>
        /// This is an alias: ApplicationAction and WindowsExecutableApplicationAction are the same
        /// Guid.
        /// </summary>
        public const string ApplicationActionString = WindowsExecutableApplicationActionString;
        public const string WindowsGroupPolicyString = "a1555a42-6cac-4485-a009-d732dcc34a8c";
        public const string WindowsSecurityProvisionedString = "5608fb04-77fb-4eb0-94fd-ffd80b6509be";
        public const string AgentGaugeString = "2246226c-75b5-4ac7-bf84-dc98415d20bf";
        /// <summary>
        /// Unlike the other constants this one has no String suffix; its Guid form is
        /// AgentPolicyId.
        /// </summary>
        public const string AgentPolicy = "419974ad-fd7c-433e-bba0-8b69f1275508";
        #endregion Constants

        #region Filters
        /// <summary>
        /// Each getter parses a fresh Guid on every call; nothing is cached.
        /// </summary>
        public static Guid FileFilter
        {
            get { return new Guid(FileFilterString); }
        }

        /// <summary>
        /// This serves as a filter subtype.  It is the same as an application action, we flagged it as a module filter because we wanted
        /// to flag apps that are modules to apps with referenced binaries.
        /// </summary>
        [Obsolete("Who uses this? mailto:contact@mail.example")]
        public static Guid WindowsExecutableModuleFilter
        {
            // This id has no string constant, so it cannot be used where a compile-time constant
            // is required.
            get { return new Guid("2ffcb24a-5681-4485-9567-43333bd35ff3"); }
        }

        #endregion Filters

        #region Actions
        public static Guid WindowsExecutableApplicationAction
        {
            get { return new Guid(WindowsExecutableApplicationActionString); }
        }

        public static Guid ApplicationAction
        {
            get { return new Guid(ApplicationActionString); }
        } 
        #endregion Actions

        #region Others
        public static Guid WindowsGroupPolicy
        {
            get { return new Guid(WindowsGroupPolicyString); }
        }

        public static Guid WindowsSecurityProvisionedResource
        {
            get { return new Guid(WindowsSecurityProvisionedString); }
        }

        public static Guid AgentGauge
        {
            get { return new Guid(AgentGaugeString); }
        }
        public static Guid AgentPolicyId
        {
            get { return new Guid(AgentPolicy); }
        }
        #endregion Others
    }
}
