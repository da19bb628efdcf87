/*
 * Delivers a finished asynchronous GetExistingApproval call to its handler; Result gives the
 * single approval request held in the first slot of the results array.
 */
namespace Elderen.Agent.Services.AgentRegistration {
    /// <remarks/>
    public partial class GetExistingApprovalCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        public GetExistingApprovalCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public Elderen.Data.Contracts.Agent.Approval.ApprovalRequest Result {
            get {
                // Throws for a failed or cancelled call before the cast is attempted.
                base.RaiseExceptionIfNecessary();
                // A null slot comes back as null, which is how an empty answer reaches the
                // handler.
                return ((Elderen.Data.Contracts.Agent.Approval.ApprovalRequest)(this.results[0]));
            }
        }
    }
}
