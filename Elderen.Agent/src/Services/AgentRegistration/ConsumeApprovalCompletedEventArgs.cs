/*
 * Hands a finished asynchronous ConsumeApproval call to its completion handler: error,
 * cancellation and user state go to the base class, and the results array is stored as given.
 */
namespace Elderen.Agent.Services.AgentRegistration {
    /// <remarks/>
    public partial class ConsumeApprovalCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        public ConsumeApprovalCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
    }
}
