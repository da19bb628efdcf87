using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;

using Elderen.Agent.Management;
using Elderen.Agent.Services.AgentRegistration;
using Elderen.Data.Contracts.Agent;
using Elderen.Data.Contracts.Agent.Approval;
using Elderen.Data.Contracts.Agent.ClientItems;
using Elderen.Data.Contracts.Agent.Events;
using Elderen.Data.Contracts.Agent.ResourceDiscovery;
using Elderen.Diagnostics;
using Elderen.Parameters;
using Zendedex;

namespace Elderen.Agent.Services
{
    /// <summary>
    /// What the agent service serves local clients (the Agent Utility, AgentUtil, the cmdlets) at
    /// AgentController.LocalControlAddress: registration with the management server, the applicable
    /// policies of the agent controller, the client-item cache and the server's agent operations.
    /// A failing server call is logged; registration and policy refreshes keep its message for the
    /// matching Get...FailureMessage, the other operations return it as a fault.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class LocalControl : ILocalControl, ILocalControlCom
    {
        private readonly IClientItemsManager _clientItems;
        private readonly AgentController _controller;
        private readonly object _lock = new object();
        private volatile bool _isRegistering;
        private volatile bool _isGettingApplicablePolicies;
        private volatile string _registrationUrl;
        private volatile string _lastRegistrationFailureMessage;

        public LocalControl(IClientItemsManager clientItems, AgentController controller)
        {
            _clientItems = clientItems ?? throw new ArgumentNullException(nameof(clientItems));
            _controller = controller ?? throw new ArgumentNullException(nameof(controller));
            _registrationUrl = CoreManagementAgent.GetAmsBaseAgentUrl();
        }

        /// <summary>
        /// Serves a local control over the resolver's client-item cache (the one instance that the
        /// controller follows too) and the controller until the returned host is closed; null
        /// (logged) when it cannot be served.
        /// </summary>
        public static ServiceHost Serve(IResolver resolver, AgentController controller)
        {
            try
            {
                var host = new ServiceHost(new LocalControl(resolver.Resolve<IClientItemsManager>(), controller));
                host.AddServiceEndpoint(typeof(ILocalControl), new NetTcpBinding(), AgentController.LocalControlAddress);
                OnOwnThread(host.Open);
                Logger.Info("Serving the local control at {0}", AgentController.LocalControlAddress);
                return host;
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, "Failed to serve the local control at {0}", AgentController.LocalControlAddress);
                return null;
            }
        }

        public static void Close(ServiceHost host)
        {
            try
            {
                if (host != null)
                {
                    OnOwnThread(host.Close);
                }
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, "Failed to close the local control");
                host.Abort();
            }
        }

        /// <summary>
        /// Mono's net.tcp transaction-flow listener and channel factory leave a transaction scope on
        /// the thread that opens them (and complete it on the closing thread), which that thread's
        /// later SQLite connections would join or fail on; a thread of its own ends with it.
        /// </summary>
        internal static void OnOwnThread(Action action)
        {
            Exception error = null;
            var thread = new Thread(() =>
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    error = ex;
                }
            });
            thread.Start();
            thread.Join();
            if (error != null)
            {
                ExceptionDispatchInfo.Capture(error).Throw();
            }
        }

        public bool IsRegistered()
        {
            return CoreManagementAgent.AttachedPlatformId.HasValue;
        }

        public bool IsRegistering()
        {
            return _isRegistering;
        }

        public string GetRegistrationUrl()
        {
            return _registrationUrl;
        }

        public string GetLastRegistrationFailureMessage()
        {
            return _lastRegistrationFailureMessage;
        }

        /// <summary>
        /// Starts a registration; false when one is already in progress. IsRegistering tells when
        /// it has ended.
        /// </summary>
        public bool Register()
        {
            lock (_lock)
            {
                if (_isRegistering)
                {
                    return false;
                }
                _isRegistering = true;
            }
            Task.Run(() => RegisterWithServer());
            return true;
        }

        private void RegisterWithServer()
        {
            try
            {
                _registrationUrl = CoreManagementAgent.GetAmsBaseAgentUrl();
                var registration = new Data.Contracts.Agent.AgentRegistration
                {
                    AgentId = CoreManagementAgent.GetAmsAgentId(),
                    InstallCode = CoreManagementAgent.GetInstallCode(),
                };

                PlatformRegistration platform;
                using (var client = CreateClient())
                {
                    platform = client.Register(registration);
                }

                CoreManagementAgent.SetPlatformDetails(platform);
                CoreManagementAgent.ClearInstallCode();
                _lastRegistrationFailureMessage = null;
                Logger.Info("Agent registered with platform {0}", platform.PlatformId);

                _controller.RefreshApplicablePolicies();
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, "Failed to register the agent at {0}", _registrationUrl);
                _lastRegistrationFailureMessage = ex.Message;
            }
            finally
            {
                _isRegistering = false;
            }
        }

        /// <summary>
        /// Starts a refresh of the applicable policies; false when one is already in progress.
        /// </summary>
        public bool RequestApplicablePolicies()
        {
            lock (_lock)
            {
                if (_isGettingApplicablePolicies)
                {
                    return false;
                }
                _isGettingApplicablePolicies = true;
            }
            Task.Run(() =>
            {
                try
                {
                    _controller.RefreshApplicablePolicies();
                }
                finally
                {
                    _isGettingApplicablePolicies = false;
                }
            });
            return true;
        }

        public bool IsGettingApplicablePolicies()
        {
            return _isGettingApplicablePolicies;
        }

        public string GetLastApplicablePoliciesFailureMessage()
        {
            return _controller.LastApplicablePoliciesFailureMessage;
        }

        public ApplicablePolicy[] GetApplicablePolicies()
        {
            return _controller.GetApplicablePolicies();
        }

        public ICollection<ClientItem> RefreshClientItems(Guid? categoryId)
        {
            return Call("refresh the client items", () => _clientItems.RefreshClientItems(categoryId ?? Guid.Empty));
        }

        /// <summary>
        /// True when the server answered with the pending task instances.
        /// </summary>
        public bool CheckPendingTaskInstances()
        {
            try
            {
                var pending = CallServer("get the pending task instances", client => client.GetPendingTaskExecutionInstances(CoreManagementAgent.GetAmsAgentId()));
                Logger.Info("{0} pending task instances", pending?.Length ?? 0);
                return true;
            }
            catch (FaultException)
            {
                return false;
            }
        }

        public TaskExecutionInstanceStatus[] GetTaskInstances()
        {
            throw Unsupported(nameof(GetTaskInstances));
        }

        public ApprovalRequest RequestApproval(Guid approvalTypeId, MetadataValueCollection metadata)
        {
            return CallServer("request an approval", client => client.RequestApproval(CoreManagementAgent.GetAmsAgentId(), GetCallerSid(), approvalTypeId, metadata));
        }

        public ApprovalRequest[] GetApprovalRequests(Guid[] approvalRequestIds)
        {
            return CallServer("get the approval requests", client => client.GetApprovalRequests(CoreManagementAgent.GetAmsAgentId(), GetCallerSid(), approvalRequestIds));
        }

        public ApprovalRequest GetExistingApproval(Guid approvalTypeId, MetadataValueCollection metadata)
        {
            return CallServer("get an existing approval", client => client.GetExistingApproval(CoreManagementAgent.GetAmsAgentId(), GetCallerSid(), approvalTypeId, metadata));
        }

        public void ConsumeApproval(Guid approvalRequestId, MetadataValueCollection metadata)
        {
            CallServer<object>("consume an approval", client =>
            {
                client.ConsumeApproval(approvalRequestId, CoreManagementAgent.GetAmsAgentId(), GetCallerSid(), DateTimeOffset.Now, metadata);
                return null;
            });
        }

        public ApprovalRequest RequestOfflineApproval(Guid approvalTypeId, MetadataValueCollection metadata)
        {
            throw Unsupported(nameof(RequestOfflineApproval));
        }

        public ApprovalRequest VerifyApprovalAuthCode(Guid approvalRequestId, string verifyCode)
        {
            throw Unsupported(nameof(VerifyApprovalAuthCode));
        }

        public Guid? LookupApprovalRequestId(string processPath, int processId)
        {
            throw Unsupported(nameof(LookupApprovalRequestId));
        }

        public DiscoverableResources[] GetDiscoverableResources()
        {
            return CallServer("get the discoverable resources", client => client.GetDiscoverableResources(CoreManagementAgent.GetAmsAgentId()));
        }

        public Guid? ResolveResource(Guid resourceTypeId, Guid resourceTypeKeyId, MetadataValueCollection keyValues, bool matchDerivedTypes, bool createResource, string newResourceName, string newResourceDescription)
        {
            var parameters = new ParameterValueCollection(keyValues.Select(value => new ParameterValue(value.Name.ToString(), value.Value)));
            return CallServer("resolve a resource", client => client.ResolveResourceSecured(CoreManagementAgent.GetAmsAgentId(), resourceTypeId, resourceTypeKeyId, parameters, matchDerivedTypes, createResource, newResourceName, newResourceDescription));
        }

        public void SendEvent(string messageBody, Guid targetId)
        {
            Call<object>("send an event", () =>
            {
                CoreManagementAgent.SendEvent(new XmlEvent { AgentId = CoreManagementAgent.GetAmsAgentId(), EventXml = messageBody, TargetId = targetId, PolicyId = targetId });
                return null;
            });
        }

        /// <summary>
        /// Sends the events queued on this device.
        /// </summary>
        public bool CheckEvents()
        {
            return RetryEvents();
        }

        public bool RetryEvents()
        {
            try
            {
                Call<object>("send the queued events", () =>
                {
                    CoreManagementAgent.SendQueuedEvents();
                    return null;
                });
                return true;
            }
            catch (FaultException)
            {
                return false;
            }
        }

        /// <summary>
        /// The management server's registration client for this agent: its base URL, the listen URI
        /// of the callbacks the service serves (none while the listener is off), its certificate
        /// and the server certificate validator.
        /// </summary>
        private static AgentRegistration2Client CreateClient()
        {
            return AgentRegistration2Client.CreateClient(new Uri(CoreManagementAgent.GetAmsBaseUrl()), AgentRegistrationCallbackHost.ListenUri, CoreManagementAgent.GetCertificate(), new AmsServerCertValidator());
        }

        private static T CallServer<T>(string what, Func<AgentRegistration2Client, T> call)
        {
            return Call(what, () =>
            {
                using (var client = CreateClient())
                {
                    return call(client);
                }
            });
        }

        /// <summary>
        /// A failure (e.g. Mono's missing WSHttpContextBinding, which fails every certificate
        /// client) is logged and goes back to the caller as a fault with its message.
        /// </summary>
        private static T Call<T>(string what, Func<T> call)
        {
            try
            {
                return call();
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, "Failed to {0}", what);
                throw new FaultException(ex.Message);
            }
        }

        private static FaultException Unsupported(string operation)
        {
            return new FaultException(string.Format("{0} is not supported: the management server has no operation for it", operation));
        }

        /// <summary>
        /// The Windows account of the local caller, when the binding authenticated it.
        /// </summary>
        private static string GetCallerSid()
        {
            return ServiceSecurityContext.Current?.WindowsIdentity?.User?.Value;
        }
    }
}
