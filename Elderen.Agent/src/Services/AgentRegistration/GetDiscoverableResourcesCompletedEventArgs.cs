/*
 * Delivers a finished asynchronous GetDiscoverableResources call to its handler, keeping the raw
 * results array and exposing its first slot as DiscoverableResources entries through Result.
 */
namespace Elderen.Agent.Services.AgentRegistration {
    /// <remarks/>
    public partial class GetDiscoverableResourcesCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        public GetDiscoverableResourcesCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public Elderen.Data.Contracts.Agent.ResourceDiscovery.DiscoverableResources[] Result {
            get {
                // Reading Result on a failed or cancelled call throws here rather than returning
                // null, so handlers should check Error or Cancelled first.
                base.RaiseExceptionIfNecessary();
                return ((Elderen.Data.Contracts.Agent.ResourceDiscovery.DiscoverableResources[])(this.results[0]));
            }
        }
    }
}
