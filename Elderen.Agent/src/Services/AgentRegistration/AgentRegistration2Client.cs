/*
 * Client proxy for the IAgentRegistration2 service operations, built on the channel that
 * ClientBase supplies. It offers up to four call styles per operation: a blocking call, a
 * Begin/End pair, an event-based Async call that raises a Completed event, and, for three
 * operations, a Task wrapper. CreateClient chooses between a relay endpoint and a standard
 * endpoint from the configured base URL and leaves construction to ClientBaseFactory. Every style
 * ends up on base.Channel. The Task wrappers call the Begin/End pair. The event-based methods pack
 * their arguments into an object array, which private OnBegin methods unpack for the Begin call;
 * OnEnd methods repack the End result for the Completed handlers. The cached delegate fields are
 * the only per-instance state, and each is created on the first event-based call of its operation.
 */
using System;
using System.IdentityModel.Selectors;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Elderen.Agent.Management;
using Elderen.ServiceModel;
using Elderen.Utils;

namespace Elderen.Agent.Services.AgentRegistration {
    /// <remarks/>
    public class AgentRegistration2Client : System.ServiceModel.ClientBase<IAgentRegistration2>, IAgentRegistration2 
    {
        /// <summary>
        /// Each operation used through the event-based pattern keeps three cached delegates: a
        /// BeginOperationDelegate bound to its OnBegin method, an EndOperationDelegate bound to its
        /// OnEnd method, and a SendOrPostCallback bound to its completion method. All of them start
        /// null and are filled in by the matching Async method that takes a userState. Later calls
        /// reuse the same delegate objects instead of allocating new ones.
        /// </summary>
        private System.ServiceModel.ClientBase<IAgentRegistration2>.BeginOperationDelegate onBeginRegisterDelegate;
        
        /// <summary>
        /// End half of the Register trio; it turns the finished IAsyncResult into the result array
        /// that RegisterCompletedEventArgs later reads.
        /// </summary>
        private System.ServiceModel.ClientBase<IAgentRegistration2>.EndOperationDelegate onEndRegisterDelegate;
        
        /// <summary>
        /// Completion half of the Register trio; InvokeAsync posts it once the call has ended, and
        /// it raises RegisterCompleted.
        /// </summary>
        private System.Threading.SendOrPostCallback onRegisterCompletedDelegate;
        
        /// <summary>
        /// Begin delegate for GetApplicablePolicies; it unpacks the single agent identifier from
        /// the argument array.
        /// </summary>
        private System.ServiceModel.ClientBase<IAgentRegistration2>.BeginOperationDelegate onBeginGetApplicablePoliciesDelegate;
        
        private System.ServiceModel.ClientBase<IAgentRegistration2>.EndOperationDelegate onEndGetApplicablePoliciesDelegate;
        
        private System.Threading.SendOrPostCallback onGetApplicablePoliciesCompletedDelegate;
        
        /// <summary>
        /// Begin delegate for GetPendingTaskExecutionInstances, filled in lazily like the others
        /// and keyed on the agent identifier alone.
        /// </summary>
        private System.ServiceModel.ClientBase<IAgentRegistration2>.BeginOperationDelegate onBeginGetPendingTaskExecutionInstancesDelegate;
        
        private System.ServiceModel.ClientBase<IAgentRegistration2>.EndOperationDelegate onEndGetPendingTaskExecutionInstancesDelegate;
        
        private System.Threading.SendOrPostCallback onGetPendingTaskExecutionInstancesCompletedDelegate;
        
        /// <summary>
        /// NotifyTaskStatus trio. Its end delegate yields no result array, because the operation
        /// returns nothing.
        /// </summary>
        private System.ServiceModel.ClientBase<IAgentRegistration2>.BeginOperationDelegate onBeginNotifyTaskStatusDelegate;
        
        private System.ServiceModel.ClientBase<IAgentRegistration2>.EndOperationDelegate onEndNotifyTaskStatusDelegate;
        
        private System.Threading.SendOrPostCallback onNotifyTaskStatusCompletedDelegate;
        
        /// <summary>
        /// The completion callbacks for RequestApproval, GetExistingApproval and ConsumeApproval
        /// are declared here, apart from their begin and end delegates further down. Each still
        /// belongs to a trio that only its own Async method fills in.
        /// </summary>
        private System.Threading.SendOrPostCallback onRequestApprovalCompletedDelegate;
        
        private System.Threading.SendOrPostCallback onGetExistingApprovalCompletedDelegate;
        
        private System.Threading.SendOrPostCallback onConsumeApprovalCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IAgentRegistration2>.BeginOperationDelegate onBeginRequestApprovalDelegate;
        
        private System.ServiceModel.ClientBase<IAgentRegistration2>.EndOperationDelegate onEndRequestApprovalDelegate;
        
        private System.ServiceModel.ClientBase<IAgentRegistration2>.BeginOperationDelegate onBeginGetExistingApprovalDelegate;
        
        private System.ServiceModel.ClientBase<IAgentRegistration2>.EndOperationDelegate onEndGetExistingApprovalDelegate;
        
        private System.ServiceModel.ClientBase<IAgentRegistration2>.BeginOperationDelegate onBeginConsumeApprovalDelegate;
        
        private System.ServiceModel.ClientBase<IAgentRegistration2>.EndOperationDelegate onEndConsumeApprovalDelegate;
        
        /// <summary>
        /// Completion callback for GetApprovalRequests. Its begin and end delegates follow directly
        /// below.
        /// </summary>
        private System.Threading.SendOrPostCallback onGetApprovalRequestsCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IAgentRegistration2>.BeginOperationDelegate onBeginGetApprovalRequestsDelegate;
        
        private System.ServiceModel.ClientBase<IAgentRegistration2>.EndOperationDelegate onEndGetApprovalRequestsDelegate;

        /// <summary>
        /// Trio for GetDiscoverableResources. It carries only the agent identifier through the
        /// argument array.
        /// </summary>
        private System.Threading.SendOrPostCallback onGetDiscoverableResourcesCompletedDelegate;

        private System.ServiceModel.ClientBase<IAgentRegistration2>.BeginOperationDelegate onBeginGetDiscoverableResourcesDelegate;

        private System.ServiceModel.ClientBase<IAgentRegistration2>.EndOperationDelegate onEndGetDiscoverableResourcesDelegate;

        /// <summary>
        /// Trio for ResolveResource. It packs seven arguments, the largest array in this class.
        /// </summary>
        private System.Threading.SendOrPostCallback onResolveResourceCompletedDelegate;

        private System.ServiceModel.ClientBase<IAgentRegistration2>.BeginOperationDelegate onBeginResolveResourceDelegate;

        private System.ServiceModel.ClientBase<IAgentRegistration2>.EndOperationDelegate onEndResolveResourceDelegate;

        /// <remarks/>
        public AgentRegistration2Client() {
        }

        /// <summary>
        /// Factory method used to create a client with automatically inferred bindings
        /// and addresses.
        /// </summary>
        public static AgentRegistration2Client CreateClient(System.Uri baseUri, System.Uri listenUri, X509Certificate2 cert, X509CertificateValidator validator)
        {
            //These URI are used to decide whether to relay or not
            Uri baseAms = new Uri(CoreManagementAgent.GetAmsBaseUrl());
            // Both base URLs are read up front, but only one is passed on: the AMS base goes to
            // the relay branch and the agent base goes to the standard branch.
            Uri baseAgent = new Uri(CoreManagementAgent.GetAmsBaseAgentUrl());
            // IsInternetClientUri on the AMS base is the only switch. When it returns true, the
            // client goes through the relay; otherwise it connects to the agent endpoint directly
            // and uses the supplied listen URI.
            if (CoreManagementAgent.IsInternetClientUri(baseAms))
            {
                // A relay client gets no listen URI and no clock skew; only the certificate and
                // the validator are forwarded.
                return CreateRelayClient(baseAms, cert, validator);
            }
            else
            {
                // The standard branch forwards the caller's listen URI, certificate and validator
                // unchanged, together with the agent base URL read above.
                return CreateStandardClient(baseAgent, listenUri, cert, validator);
            }
        }

        /// <summary>
        /// Creates a standard AMS client
        /// </summary>
        private static AgentRegistration2Client CreateStandardClient(Uri baseUri, Uri listenUri, X509Certificate2 cert, X509CertificateValidator validator)
        {
            // The service file name is resolved relative to the base, so a trailing slash matters.
            // A base path ending in /ams/ yields /ams/AgentRegistration4.svc, while a base path
            // ending in /ams without the slash replaces that last segment and yields
            // /AgentRegistration4.svc.
            Uri uri = new Uri(baseUri, "AgentRegistration4.svc");
            // The clock skew is read from CoreManagementAgent on every client creation rather than
            // stored in this class, so each new client picks up the current setting.
            TimeSpan clockSkew = CoreManagementAgent.GetClockSkew();
            // The factory builds the client from the endpoint URI, certificate, validator, clock
            // skew and listen URI; the two boolean flags are both passed as false here.
            return ClientBaseFactory.CreateClient<AgentRegistration2Client, IAgentRegistration2>(uri, cert, false, validator, clockSkew, listenUri, false);
        }

        /// <summary>
        /// Creates an AMS client
        /// </summary>
        private static AgentRegistration2Client CreateRelayClient(Uri baseUri, X509Certificate2 cert, X509CertificateValidator validator)
        {
            // The namespace identifier is computed from GuidGenerator's DNS namespace constant and
            // a fixed string. No argument of this method feeds into it, so it differs between
            // clients only if GuidGenerator gives different output for the same input.
            Guid namespaceIdentifier = GuidGenerator.Create(GuidGenerator.DnsNamespace, "http://schemas.vendor.example/agent/services/");

            // The relative segment has the form "{identifier}:IAgentRegistration2/", using the
            // contract interface's type name. It is resolved against the AMS base with the usual
            // relative-URI rules, so the base's trailing slash decides whether its last segment is
            // kept.
            Uri relayUri = new Uri(baseUri, string.Format("{0}:{1}/", namespaceIdentifier, typeof(IAgentRegistration2).Name));

            // The relay client is built from the composed relay URI, the certificate and the
            // validator only.
            return ClientBaseFactory.CreateRelayClient<AgentRegistration2Client, IAgentRegistration2>(relayUri, cert, validator);
        }

        /// <summary>
        /// Task wrapper over the Begin/End pair. FromAsync starts BeginRegister at once with its
        /// own callback and state, then calls EndRegister when the call completes. An exception
        /// thrown by EndRegister therefore faults the returned task instead of being thrown to the
        /// caller.
        /// </summary>
        public Task<Elderen.Data.Contracts.Agent.PlatformRegistration> RegisterAsyncTask(Elderen.Data.Contracts.Agent.AgentRegistration agentRegistration)
        {
            // The final argument passes this client as the task's AsyncState, so continuations can
            // reach the proxy through Task.AsyncState.
            return Task<Elderen.Data.Contracts.Agent.PlatformRegistration>.Factory.FromAsync(
                (s_callback, s_state) => this.BeginRegister(agentRegistration, s_callback, s_state),
                (r) => { return this.EndRegister(r); }, this);
        }

        /// <summary>
        /// Same FromAsync shape as RegisterAsyncTask. The agentId captured by the lambda is the
        /// value passed to BeginGetApplicablePolicies when the task starts.
        /// </summary>
        public Task<Elderen.Data.Contracts.Agent.ClientItems.ClientItemDigest[]> GetApplicablePoliciesAsyncTask(System.Guid agentId)
        {
            // The array returned by EndGetApplicablePolicies becomes the task result as it is; no
            // copy or null check is made here.
            return Task<Elderen.Data.Contracts.Agent.ClientItems.ClientItemDigest[]>.Factory.FromAsync(
                (s_callback, s_state) => this.BeginGetApplicablePolicies(agentId, s_callback, s_state),
                (r) => { return this.EndGetApplicablePolicies(r); }, this);
        }

        /// <summary>
        /// Task form of GetPendingTaskExecutionInstances. Faults from
        /// EndGetPendingTaskExecutionInstances surface as a faulted task.
        /// </summary>
        public Task<Elderen.Data.Contracts.Agent.PendingTaskExecutionInstance[]> GetPendingTaskExecutionInstancesAsyncTask(System.Guid agentId)
        {
            return Task<Elderen.Data.Contracts.Agent.PendingTaskExecutionInstance[]>.Factory.FromAsync(
                (s_callback, s_state) => this.BeginGetPendingTaskExecutionInstances(agentId, s_callback, s_state),
                (r) => { return this.EndGetPendingTaskExecutionInstances(r); }, this);
        }

        /// <remarks/>
        public AgentRegistration2Client(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        /// <remarks/>
        public event System.EventHandler<RegisterCompletedEventArgs> RegisterCompleted;
        
        /// <remarks/>
        public event System.EventHandler<GetApplicablePoliciesCompletedEventArgs> GetApplicablePoliciesCompleted;
        
        /// <remarks/>
        public event System.EventHandler<GetPendingTaskExecutionInstancesCompletedEventArgs> GetPendingTaskExecutionInstancesCompleted;
        
        /// <remarks/>
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> NotifyTaskStatusCompleted;
        
        /// <remarks/>
        public event System.EventHandler<RequestApprovalCompletedEventArgs> RequestApprovalCompleted;
        
        /// <remarks/>
        public event System.EventHandler<GetExistingApprovalCompletedEventArgs> GetExistingApprovalCompleted;
        
        /// <remarks/>
        public event System.EventHandler<ConsumeApprovalCompletedEventArgs> ConsumeApprovalCompleted;
        
        /// <remarks/>
        public event System.EventHandler<GetApprovalRequestsCompletedEventArgs> GetApprovalRequestsCompleted;

        /// <remarks/>
        public event System.EventHandler<GetDiscoverableResourcesCompletedEventArgs> GetDiscoverableResourcesCompleted;

        /// <remarks/>
        public event System.EventHandler<ResolveResourceCompletedEventArgs> ResolveResourceCompleted;

        /// <remarks/>
        public Elderen.Data.Contracts.Agent.PlatformRegistration Register(Elderen.Data.Contracts.Agent.AgentRegistration agentRegistration) {
            // Blocking call: it waits on the channel until the reply arrives. Communication errors
            // and service faults come back as exceptions thrown from the channel.
            return base.Channel.Register(agentRegistration);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginRegister(Elderen.Data.Contracts.Agent.AgentRegistration agentRegistration, System.AsyncCallback callback, object asyncState) {
            // The returned IAsyncResult must later be handed to EndRegister; that is the only
            // place the result or the failure is retrieved.
            return base.Channel.BeginRegister(agentRegistration, callback, asyncState);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public Elderen.Data.Contracts.Agent.PlatformRegistration EndRegister(System.IAsyncResult result) {
            // Completes a call started by BeginRegister. It blocks if the call is still in
            // progress and rethrows any failure from the channel.
            return base.Channel.EndRegister(result);
        }
        
        /// <summary>
        /// Adapter for InvokeAsync. Slot 0 of inValues must hold the registration, matching the
        /// one-element array that RegisterAsync builds.
        /// </summary>
        private System.IAsyncResult OnBeginRegister(object[] inValues, System.AsyncCallback callback, object asyncState) {
            // The cast accepts a null registration; only a value of another type would fail here.
            Elderen.Data.Contracts.Agent.AgentRegistration agentRegistration = ((Elderen.Data.Contracts.Agent.AgentRegistration)(inValues[0]));
            return this.BeginRegister(agentRegistration, callback, asyncState);
        }
        
        /// <summary>
        /// Wraps the single result in a one-element array, which InvokeAsync delivers as e.Results
        /// to OnRegisterCompleted.
        /// </summary>
        private object[] OnEndRegister(System.IAsyncResult result) {
            Elderen.Data.Contracts.Agent.PlatformRegistration retVal = this.EndRegister(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// InvokeAsync posts this with an InvokeAsyncCompletedEventArgs as state. With no
        /// subscriber, nothing happens and the result is dropped. With a subscriber, Results,
        /// Error, Cancelled and UserState are copied over, so a failed call reaches the handler as
        /// Error rather than as a thrown exception.
        /// </summary>
        private void OnRegisterCompleted(object state) {
            if ((this.RegisterCompleted != null)) {
                System.ServiceModel.ClientBase<IAgentRegistration2>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IAgentRegistration2>.InvokeAsyncCompletedEventArgs)(state));
                this.RegisterCompleted(this, new RegisterCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <remarks/>
        public void RegisterAsync(Elderen.Data.Contracts.Agent.AgentRegistration agentRegistration) {
            // Passes a null userState, so handlers cannot tell overlapping calls started this way
            // apart through UserState.
            this.RegisterAsync(agentRegistration, null);
        }
        
        /// <remarks/>
        public void RegisterAsync(Elderen.Data.Contracts.Agent.AgentRegistration agentRegistration, object userState) {
            // Each of the three delegates is created only when still null, so only the first
            // RegisterAsync call on an instance allocates them.
            if ((this.onBeginRegisterDelegate == null)) {
                this.onBeginRegisterDelegate = new System.ServiceModel.ClientBase<IAgentRegistration2>.BeginOperationDelegate(this.OnBeginRegister);
            }
            if ((this.onEndRegisterDelegate == null)) {
                this.onEndRegisterDelegate = new System.ServiceModel.ClientBase<IAgentRegistration2>.EndOperationDelegate(this.OnEndRegister);
            }
            if ((this.onRegisterCompletedDelegate == null)) {
                this.onRegisterCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnRegisterCompleted);
            }
            // InvokeAsync calls the begin delegate with the packed array, runs the end delegate
            // when the call finishes, and posts the completion callback through the
            // synchronization context captured when InvokeAsync was called. Handlers therefore run
            // on the caller's context where one exists.
            base.InvokeAsync(this.onBeginRegisterDelegate,
                new object[] {
                        agentRegistration}, this.onEndRegisterDelegate, this.onRegisterCompletedDelegate, userState);
        }
        
        /// <remarks/>
        public Elderen.Data.Contracts.Agent.ClientItems.ClientItemDigest[] GetApplicablePolicies(System.Guid agentId) {
            // Blocking fetch of the policy digests for one agent. The array comes straight from
            // the channel.
            return base.Channel.GetApplicablePolicies(agentId);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetApplicablePolicies(System.Guid agentId, System.AsyncCallback callback, object asyncState) {
            // Begin half for GetApplicablePolicies. Pair it with EndGetApplicablePolicies on the
            // same IAsyncResult.
            return base.Channel.BeginGetApplicablePolicies(agentId, callback, asyncState);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public Elderen.Data.Contracts.Agent.ClientItems.ClientItemDigest[] EndGetApplicablePolicies(System.IAsyncResult result) {
            return base.Channel.EndGetApplicablePolicies(result);
        }
        
        /// <summary>
        /// Slot 0 must be a boxed Guid; the unboxing cast cannot see null because
        /// GetApplicablePoliciesAsync packs it from a Guid parameter.
        /// </summary>
        private System.IAsyncResult OnBeginGetApplicablePolicies(object[] inValues, System.AsyncCallback callback, object asyncState) {
            System.Guid agentId = ((System.Guid)(inValues[0]));
            return this.BeginGetApplicablePolicies(agentId, callback, asyncState);
        }
        
        /// <summary>
        /// Single-slot result array, read by GetApplicablePoliciesCompletedEventArgs through
        /// e.Results.
        /// </summary>
        private object[] OnEndGetApplicablePolicies(System.IAsyncResult result) {
            Elderen.Data.Contracts.Agent.ClientItems.ClientItemDigest[] retVal = this.EndGetApplicablePolicies(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// Raises GetApplicablePoliciesCompleted only when a handler is attached. The event args
        /// carry the result array or the error, but not both.
        /// </summary>
        private void OnGetApplicablePoliciesCompleted(object state) {
            if ((this.GetApplicablePoliciesCompleted != null)) {
                System.ServiceModel.ClientBase<IAgentRegistration2>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IAgentRegistration2>.InvokeAsyncCompletedEventArgs)(state));
                this.GetApplicablePoliciesCompleted(this, new GetApplicablePoliciesCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <remarks/>
        public void GetApplicablePoliciesAsync(System.Guid agentId) {
            // Convenience overload that passes a null userState.
            this.GetApplicablePoliciesAsync(agentId, null);
        }
        
        /// <remarks/>
        public void GetApplicablePoliciesAsync(System.Guid agentId, object userState) {
            // Lazy, one-time creation of the three GetApplicablePolicies delegates, shared by
            // every later call on this instance.
            if ((this.onBeginGetApplicablePoliciesDelegate == null)) {
                this.onBeginGetApplicablePoliciesDelegate = new System.ServiceModel.ClientBase<IAgentRegistration2>.BeginOperationDelegate(this.OnBeginGetApplicablePolicies);
            }
            if ((this.onEndGetApplicablePoliciesDelegate == null)) {
                this.onEndGetApplicablePoliciesDelegate = new System.ServiceModel.ClientBase<IAgentRegistration2>.EndOperationDelegate(this.OnEndGetApplicablePolicies);
            }
            if ((this.onGetApplicablePoliciesCompletedDelegate == null)) {
                this.onGetApplicablePoliciesCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetApplicablePoliciesCompleted);
            }
            // Packs the agent identifier at index 0, the index that OnBeginGetApplicablePolicies
            // reads back.
            base.InvokeAsync(this.onBeginGetApplicablePoliciesDelegate,
                new object[] {
                        agentId}, this.onEndGetApplicablePoliciesDelegate, this.onGetApplicablePoliciesCompletedDelegate, userState);
        }
        
        /// <remarks/>
        public Elderen.Data.Contracts.Agent.PendingTaskExecutionInstance[] GetPendingTaskExecutionInstances(System.Guid agentId) {
            // Blocking retrieval of the pending task execution instances for one agent.
            return base.Channel.GetPendingTaskExecutionInstances(agentId);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetPendingTaskExecutionInstances(System.Guid agentId, System.AsyncCallback callback, object asyncState) {
            // Starts the same request without blocking. The caller owns the IAsyncResult and must
            // finish it with EndGetPendingTaskExecutionInstances.
            return base.Channel.BeginGetPendingTaskExecutionInstances(agentId, callback, asyncState);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public Elderen.Data.Contracts.Agent.PendingTaskExecutionInstance[] EndGetPendingTaskExecutionInstances(System.IAsyncResult result) {
            return base.Channel.EndGetPendingTaskExecutionInstances(result);
        }
        
        /// <summary>
        /// Reads the agent identifier back from slot 0, which GetPendingTaskExecutionInstancesAsync
        /// packs from a Guid parameter.
        /// </summary>
        private System.IAsyncResult OnBeginGetPendingTaskExecutionInstances(object[] inValues, System.AsyncCallback callback, object asyncState) {
            System.Guid agentId = ((System.Guid)(inValues[0]));
            return this.BeginGetPendingTaskExecutionInstances(agentId, callback, asyncState);
        }
        
        /// <summary>
        /// The returned array, null or not, is wrapped as the single result slot.
        /// </summary>
        private object[] OnEndGetPendingTaskExecutionInstances(System.IAsyncResult result) {
            Elderen.Data.Contracts.Agent.PendingTaskExecutionInstance[] retVal = this.EndGetPendingTaskExecutionInstances(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// Converts the completion state into GetPendingTaskExecutionInstancesCompletedEventArgs.
        /// It skips all work when nobody is subscribed.
        /// </summary>
        private void OnGetPendingTaskExecutionInstancesCompleted(object state) {
            if ((this.GetPendingTaskExecutionInstancesCompleted != null)) {
                System.ServiceModel.ClientBase<IAgentRegistration2>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IAgentRegistration2>.InvokeAsyncCompletedEventArgs)(state));
                this.GetPendingTaskExecutionInstancesCompleted(this, new GetPendingTaskExecutionInstancesCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <remarks/>
        public void GetPendingTaskExecutionInstancesAsync(System.Guid agentId) {
            this.GetPendingTaskExecutionInstancesAsync(agentId, null);
        }
        
        /// <remarks/>
        public void GetPendingTaskExecutionInstancesAsync(System.Guid agentId, object userState) {
            // Same lazy delegate set-up as the other Async methods, keyed to the pending-instances
            // handlers.
            if ((this.onBeginGetPendingTaskExecutionInstancesDelegate == null)) {
                this.onBeginGetPendingTaskExecutionInstancesDelegate = new System.ServiceModel.ClientBase<IAgentRegistration2>.BeginOperationDelegate(this.OnBeginGetPendingTaskExecutionInstances);
            }
            if ((this.onEndGetPendingTaskExecutionInstancesDelegate == null)) {
                this.onEndGetPendingTaskExecutionInstancesDelegate = new System.ServiceModel.ClientBase<IAgentRegistration2>.EndOperationDelegate(this.OnEndGetPendingTaskExecutionInstances);
            }
            if ((this.onGetPendingTaskExecutionInstancesCompletedDelegate == null)) {
                this.onGetPendingTaskExecutionInstancesCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetPendingTaskExecutionInstancesCompleted);
            }
            // Packs only agentId; userState travels separately and comes back on the event args as
            // UserState.
            base.InvokeAsync(this.onBeginGetPendingTaskExecutionInstancesDelegate,
                new object[] {
                        agentId}, this.onEndGetPendingTaskExecutionInstancesDelegate, this.onGetPendingTaskExecutionInstancesCompletedDelegate, userState);
        }
        
        /// <remarks/>
        public void NotifyTaskStatus(System.Guid resourceId, Elderen.Data.Contracts.Agent.TaskExecutionInstanceStatus[] taskStatus) {
            // One-way style call with no return value. The resource identifier and the status
            // array go to the channel unchanged.
            base.Channel.NotifyTaskStatus(resourceId, taskStatus);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginNotifyTaskStatus(System.Guid resourceId, Elderen.Data.Contracts.Agent.TaskExecutionInstanceStatus[] taskStatus, System.AsyncCallback callback, object asyncState) {
            // Begin half of NotifyTaskStatus. The IAsyncResult carries no payload, only completion
            // and any error.
            return base.Channel.BeginNotifyTaskStatus(resourceId, taskStatus, callback, asyncState);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public void EndNotifyTaskStatus(System.IAsyncResult result) {
            // Must still be called after BeginNotifyTaskStatus, even with no result, so that a
            // failure of the call is observed and thrown.
            base.Channel.EndNotifyTaskStatus(result);
        }
        
        /// <summary>
        /// Slot 0 holds the resource identifier and slot 1 the status array, in the order
        /// NotifyTaskStatusAsync packs them.
        /// </summary>
        private System.IAsyncResult OnBeginNotifyTaskStatus(object[] inValues, System.AsyncCallback callback, object asyncState) {
            System.Guid resourceId = ((System.Guid)(inValues[0]));
            Elderen.Data.Contracts.Agent.TaskExecutionInstanceStatus[] taskStatus = ((Elderen.Data.Contracts.Agent.TaskExecutionInstanceStatus[])(inValues[1]));
            return this.BeginNotifyTaskStatus(resourceId, taskStatus, callback, asyncState);
        }
        
        /// <summary>
        /// Calling EndNotifyTaskStatus is what turns a failed call into an error on the completion
        /// args.
        /// </summary>
        private object[] OnEndNotifyTaskStatus(System.IAsyncResult result) {
            this.EndNotifyTaskStatus(result);
            // Returns null because the operation has no result; the completion handler never reads
            // Results.
            return null;
        }
        
        private void OnNotifyTaskStatusCompleted(object state) {
            if ((this.NotifyTaskStatusCompleted != null)) {
                System.ServiceModel.ClientBase<IAgentRegistration2>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IAgentRegistration2>.InvokeAsyncCompletedEventArgs)(state));
                // Uses plain AsyncCompletedEventArgs, since there is no result to expose, and
                // copies only Error, Cancelled and UserState.
                this.NotifyTaskStatusCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <remarks/>
        public void NotifyTaskStatusAsync(System.Guid resourceId, Elderen.Data.Contracts.Agent.TaskExecutionInstanceStatus[] taskStatus) {
            this.NotifyTaskStatusAsync(resourceId, taskStatus, null);
        }
        
        /// <remarks/>
        public void NotifyTaskStatusAsync(System.Guid resourceId, Elderen.Data.Contracts.Agent.TaskExecutionInstanceStatus[] taskStatus, object userState) {
            // Lazily creates the NotifyTaskStatus delegates on the first asynchronous notification
            // from this instance.
            if ((this.onBeginNotifyTaskStatusDelegate == null)) {
                this.onBeginNotifyTaskStatusDelegate = new System.ServiceModel.ClientBase<IAgentRegistration2>.BeginOperationDelegate(this.OnBeginNotifyTaskStatus);
            }
            if ((this.onEndNotifyTaskStatusDelegate == null)) {
                this.onEndNotifyTaskStatusDelegate = new System.ServiceModel.ClientBase<IAgentRegistration2>.EndOperationDelegate(this.OnEndNotifyTaskStatus);
            }
            if ((this.onNotifyTaskStatusCompletedDelegate == null)) {
                this.onNotifyTaskStatusCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnNotifyTaskStatusCompleted);
            }
            // Two-element array: resourceId first, then taskStatus. OnBeginNotifyTaskStatus
            // depends on this order.
            base.InvokeAsync(this.onBeginNotifyTaskStatusDelegate,
                new object[] {
                        resourceId,
                        taskStatus}, this.onEndNotifyTaskStatusDelegate, this.onNotifyTaskStatusCompletedDelegate, userState);
        }
        
        /// <remarks/>
        public Elderen.Data.Contracts.Agent.Approval.ApprovalRequest RequestApproval(System.Guid agentId, string userSid, System.Guid approvalTypeId, Elderen.Parameters.MetadataValueCollection metadata) {
            // Blocking request that passes agent, user SID, approval type and metadata in that
            // order and returns the ApprovalRequest from the channel.
            return base.Channel.RequestApproval(agentId, userSid, approvalTypeId, metadata);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginRequestApproval(System.Guid agentId, string userSid, System.Guid approvalTypeId, Elderen.Parameters.MetadataValueCollection metadata, System.AsyncCallback callback, object asyncState) {
            // Begin half for RequestApproval. Its four arguments match the blocking overload.
            return base.Channel.BeginRequestApproval(agentId, userSid, approvalTypeId, metadata, callback, asyncState);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public Elderen.Data.Contracts.Agent.Approval.ApprovalRequest EndRequestApproval(System.IAsyncResult result) {
            // Completes RequestApproval and returns the ApprovalRequest, or rethrows the failure.
            return base.Channel.EndRequestApproval(result);
        }
        
        /// <summary>
        /// Unpacks the four RequestApproval arguments by position; the order must match
        /// RequestApprovalAsync.
        /// </summary>
        private System.IAsyncResult OnBeginRequestApproval(object[] inValues, System.AsyncCallback callback, object asyncState) {
            System.Guid agentId = ((System.Guid)(inValues[0]));
            // The string cast lets a null SID through unchanged to BeginRequestApproval.
            string userSid = ((string)(inValues[1]));
            // Unboxing casts for the Guid slots cannot see null, because RequestApprovalAsync
            // packs them from Guid parameters.
            System.Guid approvalTypeId = ((System.Guid)(inValues[2]));
            Elderen.Parameters.MetadataValueCollection metadata = ((Elderen.Parameters.MetadataValueCollection)(inValues[3]));
            return this.BeginRequestApproval(agentId, userSid, approvalTypeId, metadata, callback, asyncState);
        }
        
        /// <summary>
        /// Wraps the ApprovalRequest as the single result slot.
        /// </summary>
        private object[] OnEndRequestApproval(System.IAsyncResult result) {
            Elderen.Data.Contracts.Agent.Approval.ApprovalRequest retVal = this.EndRequestApproval(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// Raises RequestApprovalCompleted with the result or the error, and does nothing when no
        /// handler is attached.
        /// </summary>
        private void OnRequestApprovalCompleted(object state) {
            if ((this.RequestApprovalCompleted != null)) {
                System.ServiceModel.ClientBase<IAgentRegistration2>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IAgentRegistration2>.InvokeAsyncCompletedEventArgs)(state));
                this.RequestApprovalCompleted(this, new RequestApprovalCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <remarks/>
        public void RequestApprovalAsync(System.Guid agentId, string userSid, System.Guid approvalTypeId, Elderen.Parameters.MetadataValueCollection metadata) {
            // Overload that passes a null userState.
            this.RequestApprovalAsync(agentId, userSid, approvalTypeId, metadata, null);
        }
        
        /// <remarks/>
        public void RequestApprovalAsync(System.Guid agentId, string userSid, System.Guid approvalTypeId, Elderen.Parameters.MetadataValueCollection metadata, object userState) {
            // One-time creation of the RequestApproval begin, end and completion delegates.
            if ((this.onBeginRequestApprovalDelegate == null)) {
                this.onBeginRequestApprovalDelegate = new System.ServiceModel.ClientBase<IAgentRegistration2>.BeginOperationDelegate(this.OnBeginRequestApproval);
            }
            if ((this.onEndRequestApprovalDelegate == null)) {
                this.onEndRequestApprovalDelegate = new System.ServiceModel.ClientBase<IAgentRegistration2>.EndOperationDelegate(this.OnEndRequestApproval);
            }
            if ((this.onRequestApprovalCompletedDelegate == null)) {
                this.onRequestApprovalCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnRequestApprovalCompleted);
            }
            // Array order: agentId, userSid, approvalTypeId, metadata.
            base.InvokeAsync(this.onBeginRequestApprovalDelegate,
                new object[] {
                        agentId,
                        userSid,
                        approvalTypeId,
                        metadata}, this.onEndRequestApprovalDelegate, this.onRequestApprovalCompletedDelegate, userState);
        }
        
        /// <remarks/>
        public Elderen.Data.Contracts.Agent.Approval.ApprovalRequest[] GetApprovalRequests(System.Guid agentId, string userSid, System.Guid[] approvalRequestIds) {
            // Blocking fetch of approval requests for an agent and user, filtered by the given
            // identifiers.
            return base.Channel.GetApprovalRequests(agentId, userSid, approvalRequestIds);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetApprovalRequests(System.Guid agentId, string userSid, System.Guid[] approvalRequestIds, System.AsyncCallback callback, object asyncState) {
            // Begin half for GetApprovalRequests. Finish it with EndGetApprovalRequests.
            return base.Channel.BeginGetApprovalRequests(agentId, userSid, approvalRequestIds, callback, asyncState);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public Elderen.Data.Contracts.Agent.Approval.ApprovalRequest[] EndGetApprovalRequests(System.IAsyncResult result) {
            // Returns the ApprovalRequest array from the channel, or rethrows the failure.
            return base.Channel.EndGetApprovalRequests(result);
        }
        
        /// <summary>
        /// Three positional slots: agent identifier, user SID and the array of request identifiers.
        /// </summary>
        private System.IAsyncResult OnBeginGetApprovalRequests(object[] inValues, System.AsyncCallback callback, object asyncState) {
            System.Guid agentId = ((System.Guid)(inValues[0]));
            string userSid = ((string)(inValues[1]));
            // The Guid[] cast passes a null array through unchanged; only a value of another type
            // would throw.
            System.Guid[] approvalRequestIds = ((System.Guid[])(inValues[2]));
            return this.BeginGetApprovalRequests(agentId, userSid, approvalRequestIds, callback, asyncState);
        }
        
        /// <summary>
        /// The whole array becomes the single result slot; it is not spread over several slots.
        /// </summary>
        private object[] OnEndGetApprovalRequests(System.IAsyncResult result) {
            Elderen.Data.Contracts.Agent.Approval.ApprovalRequest[] retVal = this.EndGetApprovalRequests(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// Raises GetApprovalRequestsCompleted only when subscribed, carrying Results, Error,
        /// Cancelled and UserState.
        /// </summary>
        private void OnGetApprovalRequestsCompleted(object state) {
            if ((this.GetApprovalRequestsCompleted != null)) {
                System.ServiceModel.ClientBase<IAgentRegistration2>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IAgentRegistration2>.InvokeAsyncCompletedEventArgs)(state));
                this.GetApprovalRequestsCompleted(this, new GetApprovalRequestsCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <remarks/>
        public void GetApprovalRequestsAsync(System.Guid agentId, string userSid, System.Guid[] approvalRequestIds) {
            // Convenience overload; userState is null.
            this.GetApprovalRequestsAsync(agentId, userSid, approvalRequestIds, null);
        }
        
        /// <remarks/>
        public void GetApprovalRequestsAsync(System.Guid agentId, string userSid, System.Guid[] approvalRequestIds, object userState) {
            // Lazy creation of the GetApprovalRequests delegates, reused afterwards.
            if ((this.onBeginGetApprovalRequestsDelegate == null)) {
                this.onBeginGetApprovalRequestsDelegate = new System.ServiceModel.ClientBase<IAgentRegistration2>.BeginOperationDelegate(this.OnBeginGetApprovalRequests);
            }
            if ((this.onEndGetApprovalRequestsDelegate == null)) {
                this.onEndGetApprovalRequestsDelegate = new System.ServiceModel.ClientBase<IAgentRegistration2>.EndOperationDelegate(this.OnEndGetApprovalRequests);
            }
            if ((this.onGetApprovalRequestsCompletedDelegate == null)) {
                this.onGetApprovalRequestsCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetApprovalRequestsCompleted);
            }
            // Packs agentId, userSid and approvalRequestIds, in the order
            // OnBeginGetApprovalRequests reads them.
            base.InvokeAsync(this.onBeginGetApprovalRequestsDelegate,
                new object[] {
                        agentId,
                        userSid,
                        approvalRequestIds}, this.onEndGetApprovalRequestsDelegate, this.onGetApprovalRequestsCompletedDelegate, userState);
        }

        /// <summary>
        /// Blocking fetch of the discoverable resources for one agent.
        /// </summary>
        public Elderen.Data.Contracts.Agent.ResourceDiscovery.DiscoverableResources[] GetDiscoverableResources(System.Guid agentId)
        {
            return base.Channel.GetDiscoverableResources(agentId);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetDiscoverableResources(System.Guid agentId, System.AsyncCallback callback, object asyncState)
        {
            // Begin half for GetDiscoverableResources. The caller must later pass the IAsyncResult
            // to EndGetDiscoverableResources.
            return base.Channel.BeginGetDiscoverableResources(agentId, callback, asyncState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public Elderen.Data.Contracts.Agent.ResourceDiscovery.DiscoverableResources[] EndGetDiscoverableResources(System.IAsyncResult result)
        {
            // Finishes the discovery call and returns the resource array, or rethrows.
            return base.Channel.EndGetDiscoverableResources(result);
        }

        /// <summary>
        /// Reads only the agent identifier from slot 0.
        /// </summary>
        private System.IAsyncResult OnBeginGetDiscoverableResources(object[] inValues, System.AsyncCallback callback, object asyncState)
        {
            System.Guid agentId = ((System.Guid)(inValues[0]));
            return this.BeginGetDiscoverableResources(agentId, callback, asyncState);
        }

        /// <summary>
        /// Result array wrapped as the single slot for GetDiscoverableResourcesCompletedEventArgs.
        /// </summary>
        private object[] OnEndGetDiscoverableResources(System.IAsyncResult result)
        {
            Elderen.Data.Contracts.Agent.ResourceDiscovery.DiscoverableResources[] retVal = this.EndGetDiscoverableResources(result);
            return new object[] {
                    retVal};
        }

        /// <summary>
        /// Completion step for discovery. It converts the posted state into typed event args when a
        /// handler exists.
        /// </summary>
        private void OnGetDiscoverableResourcesCompleted(object state)
        {
            if ((this.GetDiscoverableResourcesCompleted != null))
            {
                System.ServiceModel.ClientBase<IAgentRegistration2>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IAgentRegistration2>.InvokeAsyncCompletedEventArgs)(state));
                this.GetDiscoverableResourcesCompleted(this, new GetDiscoverableResourcesCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        /// <remarks/>
        public void GetDiscoverableResourcesAsync(System.Guid agentId, string userSid, System.Guid[] approvalRequestIds)
        {
            this.GetDiscoverableResourcesAsync(agentId, null);
        }

        /// <remarks/>
        public void GetDiscoverableResourcesAsync(System.Guid agentId, object userState)
        {
            // Lazily creates the three discovery delegates on first use.
            if ((this.onBeginGetDiscoverableResourcesDelegate == null))
            {
                this.onBeginGetDiscoverableResourcesDelegate = new System.ServiceModel.ClientBase<IAgentRegistration2>.BeginOperationDelegate(this.OnBeginGetDiscoverableResources);
            }
            if ((this.onEndGetDiscoverableResourcesDelegate == null))
            {
                this.onEndGetDiscoverableResourcesDelegate = new System.ServiceModel.ClientBase<IAgentRegistration2>.EndOperationDelegate(this.OnEndGetDiscoverableResources);
            }
            if ((this.onGetDiscoverableResourcesCompletedDelegate == null))
            {
                this.onGetDiscoverableResourcesCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetDiscoverableResourcesCompleted);
            }
            // One-element argument array; the userState supplied here is returned on the
            // completion args.
            base.InvokeAsync(this.onBeginGetDiscoverableResourcesDelegate,
                new object[] {
                        agentId}, this.onEndGetDiscoverableResourcesDelegate, this.onGetDiscoverableResourcesCompletedDelegate, userState);
        }

        /// <remarks/>
        public Elderen.Data.Contracts.Agent.Approval.ApprovalRequest GetExistingApproval(System.Guid agentId, string userSid, System.Guid approvalTypeId, Elderen.Parameters.MetadataValueCollection metadata) {
            // Blocking lookup of an existing approval with the same four arguments as
            // RequestApproval, returning an ApprovalRequest from the channel.
            return base.Channel.GetExistingApproval(agentId, userSid, approvalTypeId, metadata);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetExistingApproval(System.Guid agentId, string userSid, System.Guid approvalTypeId, Elderen.Parameters.MetadataValueCollection metadata, System.AsyncCallback callback, object asyncState) {
            // Begin half for GetExistingApproval. Pair it with EndGetExistingApproval.
            return base.Channel.BeginGetExistingApproval(agentId, userSid, approvalTypeId, metadata, callback, asyncState);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public Elderen.Data.Contracts.Agent.Approval.ApprovalRequest EndGetExistingApproval(System.IAsyncResult result) {
            // Completes GetExistingApproval and returns its ApprovalRequest, or rethrows.
            return base.Channel.EndGetExistingApproval(result);
        }
        
        /// <summary>
        /// Same four-slot layout as OnBeginRequestApproval: agent, SID, approval type, metadata.
        /// </summary>
        private System.IAsyncResult OnBeginGetExistingApproval(object[] inValues, System.AsyncCallback callback, object asyncState) {
            System.Guid agentId = ((System.Guid)(inValues[0]));
            string userSid = ((string)(inValues[1]));
            System.Guid approvalTypeId = ((System.Guid)(inValues[2]));
            Elderen.Parameters.MetadataValueCollection metadata = ((Elderen.Parameters.MetadataValueCollection)(inValues[3]));
            return this.BeginGetExistingApproval(agentId, userSid, approvalTypeId, metadata, callback, asyncState);
        }
        
        /// <summary>
        /// Wraps the ApprovalRequest as the single result slot.
        /// </summary>
        private object[] OnEndGetExistingApproval(System.IAsyncResult result) {
            Elderen.Data.Contracts.Agent.Approval.ApprovalRequest retVal = this.EndGetExistingApproval(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// Raises GetExistingApprovalCompleted when subscribed; errors arrive as Error instead of
        /// being thrown.
        /// </summary>
        private void OnGetExistingApprovalCompleted(object state) {
            if ((this.GetExistingApprovalCompleted != null)) {
                System.ServiceModel.ClientBase<IAgentRegistration2>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IAgentRegistration2>.InvokeAsyncCompletedEventArgs)(state));
                this.GetExistingApprovalCompleted(this, new GetExistingApprovalCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <remarks/>
        public void GetExistingApprovalAsync(System.Guid agentId, string userSid, System.Guid approvalTypeId, Elderen.Parameters.MetadataValueCollection metadata) {
            this.GetExistingApprovalAsync(agentId, userSid, approvalTypeId, metadata, null);
        }
        
        /// <remarks/>
        public void GetExistingApprovalAsync(System.Guid agentId, string userSid, System.Guid approvalTypeId, Elderen.Parameters.MetadataValueCollection metadata, object userState) {
            // One-time creation of the GetExistingApproval delegates.
            if ((this.onBeginGetExistingApprovalDelegate == null)) {
                this.onBeginGetExistingApprovalDelegate = new System.ServiceModel.ClientBase<IAgentRegistration2>.BeginOperationDelegate(this.OnBeginGetExistingApproval);
            }
            if ((this.onEndGetExistingApprovalDelegate == null)) {
                this.onEndGetExistingApprovalDelegate = new System.ServiceModel.ClientBase<IAgentRegistration2>.EndOperationDelegate(this.OnEndGetExistingApproval);
            }
            if ((this.onGetExistingApprovalCompletedDelegate == null)) {
                this.onGetExistingApprovalCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetExistingApprovalCompleted);
            }
            // Argument order: agentId, userSid, approvalTypeId, metadata.
            base.InvokeAsync(this.onBeginGetExistingApprovalDelegate,
                new object[] {
                        agentId,
                        userSid,
                        approvalTypeId,
                        metadata}, this.onEndGetExistingApprovalDelegate, this.onGetExistingApprovalCompletedDelegate, userState);
        }
        
        /// <remarks/>
        public void ConsumeApproval(System.Guid approvalRequestId, System.Guid agentId, string userSid, System.DateTimeOffset eventTime, Elderen.Parameters.MetadataValueCollection metadata) {
            // Call with no return value; it passes the request identifier, agent, user SID, event
            // time and metadata in order.
            base.Channel.ConsumeApproval(approvalRequestId, agentId, userSid, eventTime, metadata);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginConsumeApproval(System.Guid approvalRequestId, System.Guid agentId, string userSid, System.DateTimeOffset eventTime, Elderen.Parameters.MetadataValueCollection metadata, System.AsyncCallback callback, object asyncState) {
            // Begin half for ConsumeApproval. The IAsyncResult yields no value.
            return base.Channel.BeginConsumeApproval(approvalRequestId, agentId, userSid, eventTime, metadata, callback, asyncState);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public void EndConsumeApproval(System.IAsyncResult result) {
            // Must follow BeginConsumeApproval so that a failure is observed and rethrown.
            base.Channel.EndConsumeApproval(result);
        }
        
        /// <summary>
        /// Five positional slots, starting with the approval request identifier and ending with the
        /// metadata.
        /// </summary>
        private System.IAsyncResult OnBeginConsumeApproval(object[] inValues, System.AsyncCallback callback, object asyncState) {
            System.Guid approvalRequestId = ((System.Guid)(inValues[0]));
            System.Guid agentId = ((System.Guid)(inValues[1]));
            string userSid = ((string)(inValues[2]));
            // Unboxes the DateTimeOffset; it cannot be null because ConsumeApprovalAsync packs it
            // from a value-typed parameter.
            System.DateTimeOffset eventTime = ((System.DateTimeOffset)(inValues[3]));
            Elderen.Parameters.MetadataValueCollection metadata = ((Elderen.Parameters.MetadataValueCollection)(inValues[4]));
            return this.BeginConsumeApproval(approvalRequestId, agentId, userSid, eventTime, metadata, callback, asyncState);
        }
        
        /// <summary>
        /// Calls EndConsumeApproval so that failures become the completion error.
        /// </summary>
        private object[] OnEndConsumeApproval(System.IAsyncResult result) {
            this.EndConsumeApproval(result);
            // Returns an empty array rather than null; OnConsumeApprovalCompleted passes that
            // empty array on as e.Results.
            return new object[0];
        }
        
        /// <summary>
        /// Builds ConsumeApprovalCompletedEventArgs from Results, Error, Cancelled and UserState
        /// when a handler is attached.
        /// </summary>
        private void OnConsumeApprovalCompleted(object state) {
            if ((this.ConsumeApprovalCompleted != null)) {
                System.ServiceModel.ClientBase<IAgentRegistration2>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IAgentRegistration2>.InvokeAsyncCompletedEventArgs)(state));
                this.ConsumeApprovalCompleted(this, new ConsumeApprovalCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <remarks/>
        public void ConsumeApprovalAsync(System.Guid approvalRequestId, System.Guid agentId, string userSid, System.DateTimeOffset eventTime, Elderen.Parameters.MetadataValueCollection metadata) {
            // Overload that passes a null userState.
            this.ConsumeApprovalAsync(approvalRequestId, agentId, userSid, eventTime, metadata, null);
        }
        
        /// <remarks/>
        public void ConsumeApprovalAsync(System.Guid approvalRequestId, System.Guid agentId, string userSid, System.DateTimeOffset eventTime, Elderen.Parameters.MetadataValueCollection metadata, object userState) {
            // Lazy, one-time creation of the ConsumeApproval delegates.
            if ((this.onBeginConsumeApprovalDelegate == null)) {
                this.onBeginConsumeApprovalDelegate = new System.ServiceModel.ClientBase<IAgentRegistration2>.BeginOperationDelegate(this.OnBeginConsumeApproval);
            }
            if ((this.onEndConsumeApprovalDelegate == null)) {
                this.onEndConsumeApprovalDelegate = new System.ServiceModel.ClientBase<IAgentRegistration2>.EndOperationDelegate(this.OnEndConsumeApproval);
            }
            if ((this.onConsumeApprovalCompletedDelegate == null)) {
                this.onConsumeApprovalCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnConsumeApprovalCompleted);
            }
            // Array order: approvalRequestId, agentId, userSid, eventTime, metadata.
            base.InvokeAsync(this.onBeginConsumeApprovalDelegate,
                new object[] {
                        approvalRequestId,
                        agentId,
                        userSid,
                        eventTime,
                        metadata}, this.onEndConsumeApprovalDelegate, this.onConsumeApprovalCompletedDelegate, userState);
        }
        
        /// <remarks/>
        public System.Nullable<System.Guid> ResolveResource(System.Guid resourceTypeId, System.Guid resourceTypeKeyId, Elderen.Parameters.ParameterValueCollection keyValues, bool matchDerivedTypes, bool createResource, string newResourceName, string newResourceDescription) {
            // Blocking call that forwards all seven arguments to the channel in order and returns
            // its nullable Guid.
            return base.Channel.ResolveResource(resourceTypeId, resourceTypeKeyId, keyValues, matchDerivedTypes, createResource, newResourceName, newResourceDescription);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginResolveResource(System.Guid resourceTypeId, System.Guid resourceTypeKeyId, Elderen.Parameters.ParameterValueCollection keyValues, bool matchDerivedTypes, bool createResource, string newResourceName, string newResourceDescription, System.AsyncCallback callback, object asyncState) {
            // Begin half for ResolveResource. It takes the same seven arguments plus the callback
            // and state.
            return base.Channel.BeginResolveResource(resourceTypeId, resourceTypeKeyId, keyValues, matchDerivedTypes, createResource, newResourceName, newResourceDescription, callback, asyncState);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.Nullable<System.Guid> EndResolveResource(System.IAsyncResult result) {
            // Completes ResolveResource; the nullable Guid comes from the channel unchanged.
            return base.Channel.EndResolveResource(result);
        }
        
        /// <summary>
        /// Unpacks seven positional slots; the order must match the array built in
        /// ResolveResourceAsync.
        /// </summary>
        private System.IAsyncResult OnBeginResolveResource(object[] inValues, System.AsyncCallback callback, object asyncState) {
            System.Guid resourceTypeId = ((System.Guid)(inValues[0]));
            System.Guid resourceTypeKeyId = ((System.Guid)(inValues[1]));
            Elderen.Parameters.ParameterValueCollection keyValues = ((Elderen.Parameters.ParameterValueCollection)(inValues[2]));
            // Unboxing casts for the two flags cannot see null, because ResolveResourceAsync packs
            // them from bool parameters.
            bool matchDerivedTypes = ((bool)(inValues[3]));
            bool createResource = ((bool)(inValues[4]));
            string newResourceName = ((string)(inValues[5]));
            string newResourceDescription = ((string)(inValues[6]));
            return this.BeginResolveResource(resourceTypeId, resourceTypeKeyId, keyValues, matchDerivedTypes, createResource, newResourceName, newResourceDescription, callback, asyncState);
        }
        
        private object[] OnEndResolveResource(System.IAsyncResult result) {
            // Boxing a Nullable<Guid> gives a null reference when it has no value and a boxed Guid
            // otherwise, so Results[0] holds one or the other.
            System.Nullable<System.Guid> retVal = this.EndResolveResource(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// Raises ResolveResourceCompleted when subscribed, passing the result slot or the error.
        /// </summary>
        private void OnResolveResourceCompleted(object state) {
            if ((this.ResolveResourceCompleted != null)) {
                System.ServiceModel.ClientBase<IAgentRegistration2>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IAgentRegistration2>.InvokeAsyncCompletedEventArgs)(state));
                this.ResolveResourceCompleted(this, new ResolveResourceCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <remarks/>
        public void ResolveResourceAsync(System.Guid resourceTypeId, System.Guid resourceTypeKeyId, Elderen.Parameters.ParameterValueCollection keyValues, bool matchDerivedTypes, bool createResource, string newResourceName, string newResourceDescription) {
            this.ResolveResourceAsync(resourceTypeId, resourceTypeKeyId, keyValues, matchDerivedTypes, createResource, newResourceName, newResourceDescription, null);
        }
        
        /// <remarks/>
        public void ResolveResourceAsync(System.Guid resourceTypeId, System.Guid resourceTypeKeyId, Elderen.Parameters.ParameterValueCollection keyValues, bool matchDerivedTypes, bool createResource, string newResourceName, string newResourceDescription, object userState) {
            // One-time creation of the ResolveResource delegates.
            if ((this.onBeginResolveResourceDelegate == null)) {
                this.onBeginResolveResourceDelegate = new System.ServiceModel.ClientBase<IAgentRegistration2>.BeginOperationDelegate(this.OnBeginResolveResource);
            }
            if ((this.onEndResolveResourceDelegate == null)) {
                this.onEndResolveResourceDelegate = new System.ServiceModel.ClientBase<IAgentRegistration2>.EndOperationDelegate(this.OnEndResolveResource);
            }
            if ((this.onResolveResourceCompletedDelegate == null)) {
                this.onResolveResourceCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnResolveResourceCompleted);
            }
            // Seven-element array: type, key type, key values, both flags, then name and
            // description.
            base.InvokeAsync(this.onBeginResolveResourceDelegate,
                new object[] {
                        resourceTypeId,
                        resourceTypeKeyId,
                        keyValues,
                        matchDerivedTypes,
                        createResource,
                        newResourceName,
                        newResourceDescription}, this.onEndResolveResourceDelegate, this.onResolveResourceCompletedDelegate, userState);
        }
        
        /// <remarks/>
        public System.Nullable<System.Guid> ResolveResourceSecured(System.Guid agentId, System.Guid resourceTypeId, System.Guid resourceTypeKeyId, Elderen.Parameters.ParameterValueCollection keyValues, bool matchDerivedTypes, bool createResource, string newResourceName, string newResourceDescription) {
            // Like ResolveResource, but with the agent identifier as a leading argument. It is
            // offered as a blocking call and as a Begin/End pair.
            return base.Channel.ResolveResourceSecured(agentId, resourceTypeId, resourceTypeKeyId, keyValues, matchDerivedTypes, createResource, newResourceName, newResourceDescription);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginResolveResourceSecured(System.Guid agentId, System.Guid resourceTypeId, System.Guid resourceTypeKeyId, Elderen.Parameters.ParameterValueCollection keyValues, bool matchDerivedTypes, bool createResource, string newResourceName, string newResourceDescription, System.AsyncCallback callback, object asyncState) {
            // Begin half of the resolve variant with the leading agent identifier; all eight
            // arguments go to the channel in order.
            return base.Channel.BeginResolveResourceSecured(agentId, resourceTypeId, resourceTypeKeyId, keyValues, matchDerivedTypes, createResource, newResourceName, newResourceDescription, callback, asyncState);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.Nullable<System.Guid> EndResolveResourceSecured(System.IAsyncResult result) {
            // Finishes the resolve variant and returns its nullable Guid, or rethrows.
            return base.Channel.EndResolveResourceSecured(result);
        }

        /// <summary>
        /// Blocking fetch of a credential contract by credential identifier and agent identifier.
        /// </summary>
        public Zendedex.Data.Contracts.Agent.Security.CredentialContract GetCredential(System.Guid credentialId, System.Guid agentId)
        {
            return base.Channel.GetCredential(credentialId, agentId);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetCredential(System.Guid credentialId, System.Guid agentId, System.AsyncCallback callback, object asyncState)
        {
            // Begin half for GetCredential; the two identifiers are passed in the same order as in
            // the blocking call.
            return base.Channel.BeginGetCredential(credentialId, agentId, callback, asyncState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public Zendedex.Data.Contracts.Agent.Security.CredentialContract EndGetCredential(System.IAsyncResult result)
        {
            // Completes GetCredential and returns the credential contract from the channel, or
            // rethrows the call's failure.
            return base.Channel.EndGetCredential(result);
        }
    }
}
