/*
 * Delivers a finished asynchronous GetApplicablePolicies call to its handler as client-item
 * digests, read from the first slot of the results array once the base class has checked for error
 * and cancellation.
 */
namespace Elderen.Agent.Services.AgentRegistration {
    /// <remarks/>
    public partial class GetApplicablePoliciesCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        public GetApplicablePoliciesCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public Elderen.Data.Contracts.Agent.ClientItems.ClientItemDigest[] Result {
            get {
                // Throws instead of returning when the call failed or was cancelled, so Result can
                // be read only after a success.
                base.RaiseExceptionIfNecessary();
                // A null first slot yields null; a value of another type throws
                // InvalidCastException.
                return ((Elderen.Data.Contracts.Agent.ClientItems.ClientItemDigest[])(this.results[0]));
            }
        }
    }
}
