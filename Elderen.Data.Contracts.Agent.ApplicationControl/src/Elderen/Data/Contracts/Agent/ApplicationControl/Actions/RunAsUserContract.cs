using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
namespace Elderen.Data.Contracts.Agent.ApplicationControl.Actions
{
    /// <summary>
    /// Run-as-user action. It has no legacy XML override.
    /// </summary>
    [DataContract(Namespace = "http://schemas.elderen.com/dc/Agent/ApplicationControl/Actions/")]
    [Guid("f3ea0138-4adb-484b-ad24-63fb8952e4aa")]
    public class RunAsUserContract : ApplicationActionContract
    {        
        private string _username;
        private bool _authenticate;
        private double _promptDelay;

        /// <summary>
        /// Run As username.
        /// </summary>
        [DataMember]
        public string Username
        {
            get { return _username; }
            set { _username = value; NotifyPropertyChanged("Username"); }
        }

        /// <summary>
        /// True to authenticate the user before completing the request.
        /// </summary>
        [DataMember]
        public bool AuthenticatePassword
        {
            get { return _authenticate; }
            // The change notification uses the name "Authenticate", not "AuthenticatePassword", so
            // bindings on the property name will not see this change.
            set { _authenticate = value; NotifyPropertyChanged("Authenticate"); }
        }

        /// <summary>
        /// Number of seconds before the password prompt displays. 0.0 will disable the password prompt.
        /// If 0.0 is entered, AuthenticatePassword must be set to false as well.
        /// </summary>
        [DataMember]
        public double PromptDelaySeconds
        {
            get { return _promptDelay; }
            set { _promptDelay = value; NotifyPropertyChanged("PromptDelaySeconds"); }
        }
        
        public RunAsUserContract()
        {
        }
    }
}
