using System;

namespace Elderen.Attributes
{
    /// <summary>
    ///     The ID for the ClientData TypeViews
    /// </summary>
    public static class ClientItemTypeConstants
    {
        public class ClientItemTypes
        {
            /// <summary>
            /// Returns the same value as FileFilter, so old and new callers compare equal.
            /// </summary>
            [Obsolete("Use FileFilter instead")]
            public static Guid WindowsExecutableApplicationFilter
            {
                get { return FileFilter; }
            }


            public static Guid FileFilter
            {
                // A new Guid is parsed on each get; stored data depends on this exact value, so it
                // must not change.
                get { return new Guid("78c51630-25b6-4222-9c4d-3441a98fc3fc"); }
            }

            [Obsolete("Who uses this? mailto:maintainer@vendor.example")]
            public static Guid WindowsExecutableModuleFilter
            {
                get { return new Guid("2ffcb24a-5681-4485-9567-43333bd35ff3"); }
            }

            /// <summary>
            ///     Action are client actions. for instance installing security client
            /// </summary>
            public static Guid WindowsExecutableApplicationAction
            {
                // Same value as ApplicationAction; the two names are interchangeable in
                // comparisons.
                get { return new Guid("bfb235fe-e98c-4295-8dbd-089db971947b"); }
            }

            /// <summary>
            ///     Action are client actions. for instance installing security client
            /// </summary>
            public static Guid ApplicationAction
            {
                // Shares its value with WindowsExecutableApplicationAction, so a lookup by value
                // cannot tell the two apart.
                get { return new Guid("bfb235fe-e98c-4295-8dbd-089db971947b"); }
            }

            /// <summary>
            ///     Group Policies
            /// </summary>
            public static Guid WindowsGroupPolicy
            {
                get { return new Guid("a1555a42-6cac-4485-a009-d732dcc34a8c"); }
            }

            /// <summary>
            ///     security provisioning resources that are up to date and in compliance (conform to local security provisioner rules
            ///     or policies )
            /// </summary>
            public static Guid WindowsSecurityProvisionedResource
            {
                get { return new Guid("5608fb04-77fb-4eb0-94fd-ffd80b6509be"); }
            }

            /// <summary>
            ///     Version information to gauge how many agents are running a given version
            /// </summary>
            public static Guid AgentGauge
            {
                get { return new Guid("2246226c-75b5-4ac7-bf84-dc98415d20bf"); }
            }

            /// <summary>
            ///     Oval Entities
            /// </summary>
            public static Guid OvalEntity
            {
                get { return new Guid("0886dd00-5085-4e79-ba9b-3bb791c14856"); }
            }

            /// <summary>
            ///     ClientPolicy
            /// </summary>
            public static Guid ClientPolicy
            {
                get { return new Guid("84296579-224e-4919-ba98-abf3f3616af9"); }
            }

            /// <summary>
            /// Client item type for PowerShell items; PowerShellCommand and PowerShellScript are
            /// its subtypes.
            /// </summary>
            public static Guid Powershell
            {
                get { return new Guid("b78345f7-e743-404b-ab73-c25b8d410fee"); }
            }
        }

        public class ClientItemSubTypes
        {
            /// <summary>
            ///     Win32XE
            /// </summary>
            [Obsolete("Who uses this? mailto:maintainer@vendor.example")]
            public static Guid FileFilter_Win32Exe
            {
                // Values in this class are subtypes and are read together with a type from
                // ClientItemTypes.
                get { return new Guid("6fba5c35-b160-4e7e-9955-df065bcc78ff"); }
            }

            /// <summary>
            ///     For modules (Dll, GAC, etc)
            /// </summary>
            [Obsolete("Who uses this? mailto:maintainer@vendor.example")]
            public static Guid FileFilter_Win32Module
            {
                get { return new Guid("e9b157c1-2473-4b16-8364-34879d8a1613"); }
            }

            public static Guid FileFilter_Dynamic
            {
                get { return new Guid("bffed348-d357-46a9-b007-cb2b08b85b91"); }
            }

            /// <summary>
            ///     When a collections of filters was replicated from a remote source, the type and subtype are set to 'Collection'
            /// </summary>
            public static Guid FileFilter_Collection
            {
                get { return new Guid("ad770097-c2d6-4f77-875e-8b5c32cd9c0c"); }
            }

            /// <summary>
            ///     When a collections of process context was replicated tothe local database, this will be the subtype.
            /// </summary>
            public static Guid FileFilter_ProcessContext
            {
                // Same value as FileFilter_Collection, so a stored subtype cannot tell a
                // replicated filter collection from a process context.
                get { return new Guid("ad770097-c2d6-4f77-875e-8b5c32cd9c0c"); }
            }

            /// <summary>
            ///     if not specified then the subtype is user
            /// </summary>
            public static Guid WindowsSecurityProvisionedResource_User
            {
                get { return new Guid("d4586d3d-6888-4eaa-8e7d-b0de7c4ca651"); }
            }

            /// <summary>
            ///     The group subtype.
            /// </summary>
            public static Guid WindowsSecurityProvisionedResource_Group
            {
                get { return new Guid("d2452f1d-3926-4eba-a83f-ef7f3435ca3a"); }
            }


            public static Guid PowerShellCommand
            {
                // Same value as WindowsSecurityProvisionedResource_Group; only the paired type
                // from ClientItemTypes tells them apart.
                get { return new Guid("d2452f1d-3926-4eba-a83f-ef7f3435ca3a"); }
            }

            public static Guid PowerShellScript
            {
                get { return new Guid("fc7eec18-ac1c-4ace-8863-7f91718c0e89"); }
            }
        }
    }
}
