/*
 * Extension methods that read parts of a SecurityIdentifier the public API does not expose: the
 * sub-authority count, the sub-authority array, the identifier authority and the RID. Each is read
 * by reflection on non-public members of the SID object, looked up by name at run time. The
 * predicates are built on these readers. They compare the identifier authority with constants from
 * Sids, or with the Administrators SID built from WellKnownSidType, and some also check the number
 * of sub-authorities.
 */
using System;
using System.Security.Principal;

namespace Elderen.Security
{
	public static class SecurityIdentifierExtensions
	{
        public static int GetSubAuthorityCount(this SecurityIdentifier sid)
		{
			System.Reflection.BindingFlags bf = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
			System.Reflection.PropertyInfo pi = sid.GetType().GetProperty("SubAuthorityCount", bf);
			return (int)pi.GetValue(sid, null);
		}
		
		public static int[] GetSubAuthorities(this SecurityIdentifier sid)
		{ 
			System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
			System.Reflection.FieldInfo fi = sid.GetType().GetField("_SubAuthorities", flags);
			return (int[])fi.GetValue(sid);
		}

        public static long GetIdentifierAuthority(this SecurityIdentifier sid)
		{
			System.Reflection.BindingFlags bf = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
            System.Reflection.PropertyInfo pi = sid.GetType().GetProperty("IdentifierAuthority", bf);
			return Convert.ToInt64(pi.GetValue(sid, null));
		}

        /// <summary>
        /// The RID is the final entry of the sub-authority array; a SID with no sub-authorities
        /// makes the index -1 and throws.
        /// </summary>
        public static int GetRid(this SecurityIdentifier sid)
		{
			System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
			System.Reflection.FieldInfo fi = sid.GetType().GetField("_SubAuthorities", flags);
			var subauths = (int[])fi.GetValue(sid);
            return subauths[subauths.Length - 1];
		}

        public static bool IsBuiltinDomainSid(this SecurityIdentifier sid)
        {
            // S-1-5-32-544 serves as the reference: a SID is in the builtin domain when its
            // authority is 5 and its first sub-authority is 32. S-1-5-32-545 passes; S-1-5-18
            // fails on its first sub-authority.
            var builtinDomainSid = new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null);
            return GetIdentifierAuthority(sid) == GetIdentifierAuthority(builtinDomainSid)
                && GetSubAuthorityCount(sid) >= 1
                && GetSubAuthorities(sid)[0] == GetSubAuthorities(builtinDomainSid)[0];
        }

		public static bool IsSecurityNTAuthority(this SecurityIdentifier _this)
		{
            return GetIdentifierAuthority(_this) == Sids.SECURITY_NT_AUTHORITY.ToLong();
		}

        public static bool IsMandatoryLabelAuthority(this SecurityIdentifier _this)
        {
            return GetIdentifierAuthority(_this) == Sids.SECURITY_MANDATORY_LABEL_AUTHORITY.ToLong();
        }

        public static bool IsSecurityNTAuthorityAlias(this SecurityIdentifier _this)
        {
            // Requires exactly one sub-authority under the NT authority, so S-1-5-18 passes while
            // S-1-5-21-x-y-z-500 fails.
            return (GetSubAuthorityCount(_this) == 1) && IsSecurityNTAuthority(_this);
        }

        public static bool IsSecurityMandatoryLabelAlias(this SecurityIdentifier _this)
        {
            // Same one-sub-authority test under the mandatory label authority; for example
            // S-1-16-12288 passes.
            return (GetSubAuthorityCount(_this) == 1) && IsMandatoryLabelAuthority(_this);
        }

    }
}
