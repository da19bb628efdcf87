/*
 * Delivers a finished asynchronous GetPendingTaskExecutionInstances call to its handler; the base
 * class keeps error, cancellation and user state, and Result casts the first results slot to the
 * pending instances.
 */
namespace Elderen.Agent.Services.AgentRegistration {
    /// <remarks/>
    public partial class GetPendingTaskExecutionInstancesCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        public GetPendingTaskExecutionInstancesCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public Elderen.Data.Contracts.Agent.PendingTaskExecutionInstance[] Result {
            get {
                // Throws instead of returning when the call failed or was cancelled.
                base.RaiseExceptionIfNecessary();
                // A null slot yields a null array, not an empty one, so callers should test for
                // null before taking Length.
                return ((Elderen.Data.Contracts.Agent.PendingTaskExecutionInstance[])(this.results[0]));
            }
        }
    }
}
