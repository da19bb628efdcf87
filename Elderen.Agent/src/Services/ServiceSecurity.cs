/*
 * Builds the access control used for the agent's IPC objects. It denies network-logon callers and
 * grants full access to the built-in Administrators group and to one fixed SID.
 */
using System.Security.AccessControl;
using System.Security.Principal;

namespace Elderen.Agent.Services
{
	public static class ServiceSecurity
	{
		public const string TrustedNotificationAppSidStr =
			"S-1-5-80-389191478-196120634-2678690548-3192705118-1088164809";
		public static readonly SecurityIdentifier TrustedNotificationApplicationSid =
			new SecurityIdentifier(TrustedNotificationAppSidStr);

		public const string NetworkSidStr = "S-1-5-2";
		public static readonly SecurityIdentifier NetworkSid =
			new SecurityIdentifier(NetworkSidStr);

		public static readonly SecurityIdentifier AdministratorsSid =
			new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null);

		public static DiscretionaryAcl CreateDefaultIpcDacl()
		{
			// A non-container, non-directory ACL. The last argument is only an initial capacity.
			var dacl = new DiscretionaryAcl(false, false, 1);

			// An access mask of -1 sets every bit, so this is full access. A CommonAcl keeps deny
			// ACEs ahead of allow ACEs, so a network caller is refused even if it is an
			// administrator.
			dacl.AddAccess(AccessControlType.Deny, NetworkSid, -1, InheritanceFlags.None, PropagationFlags.None);
			dacl.AddAccess(AccessControlType.Allow, AdministratorsSid, -1, InheritanceFlags.None, PropagationFlags.None);
			dacl.AddAccess(AccessControlType.Allow, TrustedNotificationApplicationSid, -1, InheritanceFlags.None, PropagationFlags.None);

			return dacl;
		}

		public static CommonSecurityDescriptor CreateDefaultIpcSd()
		{
			var dacl = CreateDefaultIpcDacl();
			// Owner and group are left null with the Defaulted flags set, and there is no SACL.
			// Because DiscretionaryAclPresent is set, callers who match none of the three ACEs get
			// no access.
			return new CommonSecurityDescriptor(
				false, false,
				ControlFlags.OwnerDefaulted | ControlFlags.GroupDefaulted |
				ControlFlags.DiscretionaryAclPresent,
				null, null, null, dacl);
		}
	}
}
