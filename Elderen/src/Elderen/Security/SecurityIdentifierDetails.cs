/*
 * Wraps a SecurityIdentifier together with the account name, domain and SID type that
 * LookupAccountSid reports for it. Resolve turns the SID into bytes and calls LookupAccountSid
 * with default-capacity buffers. If the call reports that they are too small, it grows them and
 * retries once, then builds an instance through the private setters. A SID that maps to no account
 * still yields an instance, whose account name is the SID string; any other failure throws. The
 * derived properties read the SID through the extension methods in SecurityIdentifierExtensions.
 */
using System.Text;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using System.Security.Principal;

using Elderen.Win32;

namespace Elderen.Security	
{
	public class SecurityIdentifierDetails
	{
        private string _domain = null;
        private string _accountName = null;
		private SidNameUse _sidNameUse;
		private SecurityIdentifier _sid;

        /// <summary>
        /// Private, so instances are created only by Resolve.
        /// </summary>
        private SecurityIdentifierDetails()
		{
		}

        public string Domain
		{
            get { return _domain; }
            private set { _domain = value; }
		}

        public string AccountName
		{
            get { return _accountName; }
            private set { _accountName = value; }
		}

		public SidNameUse SidNameUse
        {
            get { return _sidNameUse; }
            private set { _sidNameUse = value; }
		}

		public SecurityIdentifier Sid
        {
            get { return _sid; }
            private set { _sid = value; }
		}

        /// <summary>
        /// Last sub-authority of the SID; for example S-1-5-32-544 gives 544.
        /// </summary>
        public int Rid
        {
            get { return _sid.GetRid(); }
        }

        public int SubAuthorityCount
        {
            get { return Sid.GetSubAuthorityCount(); }
        }

        public bool IsBuiltinDomainSid
        {
            get { return _sid.IsBuiltinDomainSid(); }
        }

        /// <summary>
        /// True for S-1-5-18, which has one sub-authority under the NT authority, and false for
        /// S-1-5-32-544, which has two.
        /// </summary>
        public bool IsSecurityNTAuthorityAlias
        {
            get { return _sid.IsSecurityNTAuthorityAlias(); }
        }

		public override string ToString()
		{
			return Sid.ToString();
		}

		public static SecurityIdentifierDetails Resolve(SecurityIdentifier sid, string computer = null)
		{
            // LookupAccountSid takes the SID as raw bytes, so the binary form is copied into an
            // array sized by BinaryLength.
            byte[] sidArray = new byte[sid.BinaryLength];
            sid.GetBinaryForm(sidArray, 0);

            StringBuilder name = new StringBuilder();
            // The length passed in is the builder's current capacity; when the buffer is too
            // small, the API writes the size it needs back into this variable, which the retry
            // below relies on.
            uint cchName = (uint)name.Capacity;

            StringBuilder referencedDomainName = new StringBuilder();
            uint cchReferencedDomainName = (uint)referencedDomainName.Capacity;

            Win32Native.SID_NAME_USE sidNameUse;
			int cbErrorCode = 0;

            if (!Win32Native.LookupAccountSid(computer, sidArray, name, ref cchName, referencedDomainName, ref cchReferencedDomainName, out sidNameUse))
            {
                cbErrorCode = Marshal.GetLastWin32Error();
                // A too-small buffer is the only failure that is retried, and it is retried once,
                // after both builders are grown to the sizes the first call returned.
                if (cbErrorCode == Win32Native.ERROR_INSUFFICIENT_BUFFER)
                {
                    name.EnsureCapacity((int)cchName);
                    referencedDomainName.EnsureCapacity((int)cchReferencedDomainName);
                    cbErrorCode = 0;
                    if (!Win32Native.LookupAccountSid(computer, sidArray, name, ref cchName, referencedDomainName, ref cchReferencedDomainName, out sidNameUse))
                    {
                        cbErrorCode = Marshal.GetLastWin32Error();
                    }
                }
            }

            // Zero here means that one of the two calls succeeded and both builders hold the
            // looked-up names.
            if (cbErrorCode == 0)
            {
                return new SecurityIdentifierDetails
				{
                    Sid = sid,
                    SidNameUse = (SidNameUse)sidNameUse,
					AccountName = name.ToString(),
					Domain = referencedDomainName.ToString()
				};
            }
            else if (cbErrorCode == Win32Native.ERROR_NONE_MAPPED)
            {
                // Since we're using what are well known SIDs to ask LookupAccountSid for a display name for a SID we're using unmodified 
                // ACEs have SIDs that don't resolve back to display names. An example is S-1-6-x which is 'AUTHORITY TO USE S4U TO LOGON WITH APPLICATION-SEIGNEURAGE'

                return new SecurityIdentifierDetails
                {
                    Sid = sid,
                    SidNameUse = SidNameUse.SidTypeUnknown,
                    AccountName = sid.ToString()
                };
            }

            // No luck, throw when we couldn't resolve a SID
            throw Marshal.GetExceptionForHR(Marshal.GetHRForLastWin32Error());
        }
	}
}
