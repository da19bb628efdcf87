/*
 * Implements the server's one-way callbacks to the agent. Registration results update the platform
 * and agent id held by CoreManagementAgent, policy digests feed the client-items cache, and queued
 * tasks become Windows scheduled tasks. A single instance serves concurrent calls, and its only
 * state is the injected client-items manager. The Begin/End pairs run each synchronous handler on
 * a thread-pool task and complete the async pattern from that task.
 */
using System;
using System.ServiceModel;
using Elderen.Agent.Management;
using Elderen.Agent.TaskScheduler;
using Elderen.Data.Contracts.Agent;
using Elderen.Data.Contracts.Agent.ClientItems;
using Elderen.Data.Contracts.Agent.Constants;
using Elderen.Diagnostics;
using Microsoft.Win32.TaskScheduler;
using Task = System.Threading.Tasks.Task;

namespace Elderen.Agent.Services.AgentRegistration
{
    /// <summary>
    /// What the management server calls back at the agent's listen URI: registration results,
    /// changed policies and queued tasks. Every operation is one-way, so failures are logged here.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public sealed class AgentRegistrationCallback : IAgentRegistrationCallback
    {
        /// <summary>
        /// The client-items cache: policies are registered and refreshed through it, and queued
        /// scheduled commands are read from it.
        /// </summary>
        private readonly IClientItemsManager _clientItems;

        public AgentRegistrationCallback(IClientItemsManager clientItems)
        {
            _clientItems = clientItems ?? throw new ArgumentNullException(nameof(clientItems));
        }

        public void OnRegistrationComplete(PlatformRegistration platformDetails)
        {
            try
            {
                Logger.Info("Registration complete: platform {0}", platformDetails.PlatformId);
                // The platform id is logged before it is stored, so it appears in the log even
                // when storing fails.
                CoreManagementAgent.SetPlatformDetails(platformDetails);
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, "Failed to store the platform of the completed registration");
            }
        }

        public void OnBadRegistration(Guid suggestedNewId)
        {
            try
            {
                // The old id is logged before it is replaced, so both ids appear in one line.
                Logger.Warning("The server rejected the registration of agent {0}; the agent id is now {1}", CoreManagementAgent.GetAmsAgentId(), suggestedNewId);
                CoreManagementAgent.SetAmsAgentId(suggestedNewId);
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, "Failed to change the agent id to {0}", suggestedNewId);
            }
        }

        /// <summary>
        /// The digests give each policy's current hash: those that differ from the cache are marked
        /// and fetched, and the cache reports them through ClientItemsChanged.
        /// </summary>
        public void OnApplicablePolicyChange(ClientItemDigest[] applicablePolicyDigests)
        {
            try
            {
                // A failure on one digest abandons the remaining digests and the update, unlike
                // the per-task handling in OnClientTaskQueued.
                foreach (var digest in applicablePolicyDigests)
                {
                    // Every digest is registered as an agent policy with its current hash, and the
                    // single update call afterwards fetches all marked items together instead of
                    // once per digest.
                    _clientItems.RegisterInterest(digest.ItemId, ClientItemTypes.AgentPolicyId, digest.Hash);
                }
                _clientItems.UpdateNeededClientItems();
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, "Failed to refresh the {0} changed applicable policies", applicablePolicyDigests.Length);
            }
        }

        /// <summary>
        /// Each queued task is written as a Windows scheduled task that runs TaskExecutor for its
        /// scheduled command.
        /// </summary>
        public void OnClientTaskQueued(PendingTaskExecutionInstance[] pendingTasks)
        {
            foreach (var pendingTask in pendingTasks)
            {
                // The try sits inside the loop, so a failing task is logged and the remaining
                // tasks are still scheduled.
                try
                {
                    var clientItem = _clientItems.GetRawClientItem(pendingTask.ItemId);
                    // A null result means the cache holds no item for that id; the task is skipped
                    // with a warning.
                    if (clientItem == null)
                    {
                        Logger.Warning("Queued task {0} is not a known scheduled command", pendingTask.ItemId);
                        continue;
                    }
                    // The TaskService connection to the Task Scheduler is opened for each task and
                    // disposed even when registration throws.
                    using (var taskService = new TaskService())
                    {
                        var task = taskService.RegisterElderenTask(clientItem);
                        Logger.Info("Scheduled task '{0}' written for queued task {1}", task.Name, pendingTask.ItemId);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Exception(ex, "Failed to schedule queued task {0}", pendingTask.ItemId);
                }
            }
        }

        public IAsyncResult BeginOnRegistrationComplete(PlatformRegistration platformDetails, AsyncCallback callback, object asyncState)
        {
            // Each Begin wraps its synchronous handler in a closure, and its End counterpart only
            // waits on the resulting task.
            return Begin(() => OnRegistrationComplete(platformDetails), callback, asyncState);
        }

        public void EndOnRegistrationComplete(IAsyncResult result)
        {
            End(result);
        }

        public IAsyncResult BeginOnBadRegistration(Guid suggestedNewId, AsyncCallback callback, object asyncState)
        {
            return Begin(() => OnBadRegistration(suggestedNewId), callback, asyncState);
        }

        public void EndOnBadRegistration(IAsyncResult result)
        {
            End(result);
        }

        public IAsyncResult BeginOnApplicablePolicyChange(ClientItemDigest[] applicablePolicyDigests, AsyncCallback callback, object asyncState)
        {
            return Begin(() => OnApplicablePolicyChange(applicablePolicyDigests), callback, asyncState);
        }

        public void EndOnApplicablePolicyChange(IAsyncResult result)
        {
            End(result);
        }

        public IAsyncResult BeginOnClientTaskQueued(PendingTaskExecutionInstance[] pendingTasks, AsyncCallback callback, object asyncState)
        {
            return Begin(() => OnClientTaskQueued(pendingTasks), callback, asyncState);
        }

        public void EndOnClientTaskQueued(IAsyncResult result)
        {
            End(result);
        }

        private static IAsyncResult Begin(System.Action operation, AsyncCallback callback, object asyncState)
        {
            // The async state is passed to StartNew so that the returned task's AsyncState is the
            // caller's object, as the Begin/End pattern expects.
            var task = Task.Factory.StartNew(_ => operation(), asyncState);
            if (callback != null)
            {
                // The callback receives the completed task itself as its IAsyncResult, which it
                // then hands to the matching End method.
                task.ContinueWith(t => callback(t));
            }
            return task;
        }

        /// <summary>
        /// GetResult blocks until the handler finishes and rethrows any exception directly, not
        /// wrapped in an AggregateException.
        /// </summary>
        private static void End(IAsyncResult result)
        {
            ((Task)result).GetAwaiter().GetResult();
        }
    }
}
