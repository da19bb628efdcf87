/*
 * Delivers a finished asynchronous Register call to its handler; Result returns the platform
 * registration held in the first slot of the results array.
 */
namespace Elderen.Agent.Services.AgentRegistration {
    /// <remarks/>
    public partial class RegisterCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        public RegisterCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public Elderen.Data.Contracts.Agent.PlatformRegistration Result {
            get {
                // Throws for a failed or cancelled registration, so a handler reading Result
                // directly must be prepared to catch.
                base.RaiseExceptionIfNecessary();
                // A null slot yields null; a value of another type throws InvalidCastException.
                return ((Elderen.Data.Contracts.Agent.PlatformRegistration)(this.results[0]));
            }
        }
    }
}
