/*
 * Authorizes service calls from Windows-authenticated callers. Anonymous callers are always
 * refused. A non-anonymous caller is admitted when AllowedPrincipals is empty, or when the
 * caller's Windows principal is in the role of at least one listed security identifier.
 */
using System.Collections.Generic;
using System.Security.Principal;
using System.ServiceModel;

namespace Elderen.ServiceModel
{
    public class WindowsAuthorizationManager : ServiceAuthorizationManager
    {
        private List<SecurityIdentifier> _securityIdentifiers = new List<SecurityIdentifier>();

        /// <summary>
        /// Returns the live list, not a copy. Callers add identifiers to it directly, and an empty
        /// list admits every authenticated caller.
        /// </summary>
        public List<SecurityIdentifier> AllowedPrincipals
        {
            get { return _securityIdentifiers; }
        }

        #region Ctor
        public WindowsAuthorizationManager()
            : base()
        {

        }
        #endregion

        protected override bool CheckAccessCore(OperationContext operationContext)
        {
            WindowsPrincipal principal = new WindowsPrincipal(operationContext.ServiceSecurityContext.WindowsIdentity);
            if (operationContext.ServiceSecurityContext.IsAnonymous == false)
            {
                if (_securityIdentifiers.Count == 0)
                {
                    return true; // if the admin wasn't configured to check explictly for users to defined we succeed for everyone who is windows authenticated
                }
                foreach (var si in _securityIdentifiers)
                {
                    if (principal.IsInRole(si))
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
