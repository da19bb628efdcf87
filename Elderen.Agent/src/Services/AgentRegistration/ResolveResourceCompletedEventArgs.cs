/*
 * Delivers a finished asynchronous ResolveResource call to its handler; Result unboxes the first
 * results slot to a nullable Guid.
 */
namespace Elderen.Agent.Services.AgentRegistration {
    /// <remarks/>
    public partial class ResolveResourceCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        public ResolveResourceCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public System.Nullable<System.Guid> Result {
            get {
                // Throws for a failed or cancelled call.
                base.RaiseExceptionIfNecessary();
                // A null slot becomes a Guid? without a value, while a boxed Guid unboxes to one
                // that has it.
                return ((System.Nullable<System.Guid>)(this.results[0]));
            }
        }
    }
}
