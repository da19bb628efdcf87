/*
 * Defines a serializable action that extends the custom XAML execution action with an
 * authenticator configuration, and raises a change notification whenever that configuration is
 * assigned.
 */
namespace Zendedex.Data.Contracts.Agent.ApplicationControl.Actions
{
    using Elderen.Data.Contracts.Agent.ApplicationControl.Actions;
    using System.Runtime.InteropServices;
    using System.Runtime.Serialization;

    [DataContract(Namespace = "http://schemas.elderen.com/dc/Agent/ApplicationControl/Actions/")]
    [Guid("2D2CCD60-E176-4058-96D1-01081929DFD0")]
    public class CustomXamlAuthenticatorExecutionAction : CustomXamlExecutionActionContract
    {
        AuthenticatorConfiguration _authenticatorConfiguration;

        [DataMember]
        public AuthenticatorConfiguration AuthenticatorConfiguration
        {
            get { return _authenticatorConfiguration; }
            set
            {
                _authenticatorConfiguration = value;
                // Runs after the field is written, so listeners that read the property see the new
                // value; it fires even when the same value is reassigned.
                NotifyPropertyChanged("AuthenticatorConfiguration");
            }
        }
    }
}
