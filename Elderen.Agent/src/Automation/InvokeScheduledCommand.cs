/*
 * Runs one scheduled client command as a PowerShell cmdlet. ProcessRecord can first launch a
 * debugger, then ExecuteCommand looks up the scheduled item by ItemId and the client command it
 * points to. It can sleep for a random time, then runs that command or script with the scheduled
 * parameter values in a fresh runspace. A CancellationTokenSource is created for each run and
 * shared with StopProcessing, which cancels it to cut short both the random sleep and the running
 * script. The source is set back to null when the run ends, and failures are logged and rethrown
 * to the caller.
 */
namespace Elderen.Agent.Automation
{
    using System;
    using System.Management.Automation;
    using System.Management.Automation.Runspaces;
    using System.Threading;

    using Elderen.Agent.Management;
    using Elderen.Agent.Powershell;
    using Elderen.Agent.Util;
    using Elderen.Data.Contracts.Agent.ClientItems;
    using Elderen.Diagnostics;
    using Elderen.Extensions;
    using Elderen.Parameters;
    using Elderen.TaskScheduler;

    using Microsoft.PowerShell;

    [Cmdlet(VerbsLifecycle.Invoke, "ScheduledCommand", DefaultParameterSetName = "Default")]
    public class InvokeScheduledCommand : BaseElderenAgentPSCmdlet
    {
        private Guid _itemId;

        private bool _debug = false;
        /// <summary>
        /// Created at the start of each ExecuteCommand and set back to null in its finally block;
        /// StopProcessing cancels it only while it is non-null, so a stop request outside a run
        /// does nothing.
        /// </summary>
        private CancellationTokenSource _runningToken;

        /// <summary>
        /// ItemId of the scheduled command
        /// </summary>
        [Parameter(ParameterSetName = "Default", Position = 0, Mandatory = true)]
        public Guid ItemId
        {
            get { return _itemId; }
            set { _itemId = value; }
        }

        /// <summary>
        /// Should the debugger launch?
        /// </summary>
        [Parameter(ParameterSetName = "Default", Position = 1, Mandatory = false)]
        public SwitchParameter LaunchDebugger
        {
            get { return _debug; }
            set { _debug = value; }
        }

        /// <summary>
        /// Public entry point for running the command outside the pipeline; it only calls
        /// ProcessRecord, so the debugger option and error handling behave the same.
        /// </summary>
        public void Execute()
        {
            this.ProcessRecord();
        }

        /// <summary>
        /// One generator per cmdlet instance, used only to pick the length of the random sleep.
        /// </summary>
        Random _random = new Random();

        protected override void ProcessRecord()
        {
            if (_debug)
            {
                // Any failure to launch the debugger is ignored so the command still runs.
                try
                {
                    System.Diagnostics.Debugger.Launch();
                }
                catch (Exception)
                {
                }
            }

            ExecuteCommand();
        }

        protected override void StopProcessing()
        {
            if (_runningToken != null)
            {
                // Exceptions from Cancel are swallowed so the stop request itself never fails.
                try
                {
                    _runningToken.Cancel();
                }
                catch (Exception)
                {
                }
            }
        }

        private void ExecuteCommand()
        {
            try
            {
                Logger.Verbose("Invoking scheduled command {0}", ItemId);
                _runningToken = new CancellationTokenSource();

                RemoteScheduledClientCommandContract theScheduledCommand;
                ClientItem theCommand;

                //Try and Get the scheduled command

                try
                {
                    // Two lookups happen in order: first the scheduled item, then the client
                    // command it references. When RegisterInterest returns false, a full refresh
                    // runs before the item is read.
                    var clientItems = AgentResolver.Current.Resolve<IClientItemsManager>();
                    try
                    {
                        if (!clientItems.RegisterInterest(ItemId))
                        {
                            clientItems.RefreshClientItems();
                        }

                        // The cast fails if the item is not a scheduled command; that, like any
                        // other lookup error, is rewrapped with the item id and the original
                        // message.
                        theScheduledCommand =
                            (RemoteScheduledClientCommandContract)clientItems
                                .GetRawClientItem(ItemId).InnerContract;
                    }
                    catch (Exception ex)
                    {
                        throw new Exception(string.Format("Failed to get ScheduledCommand {0} because of exception {1}",
                            ItemId, ex.Message), ex);
                    }

                    try
                    {
                        if (!clientItems.RegisterInterest(theScheduledCommand.ClientCommandId))
                        {
                            clientItems.RefreshClientItems();
                        }

                        theCommand = clientItems.GetRawClientItem(theScheduledCommand.ClientCommandId);

                        // A null command is turned into an exception here, which the catch below
                        // wraps again with both the scheduled item id and the command id.
                        if (theCommand == null)
                        {
                            throw new Exception(string.Format("Failed to get ClientCommand {0}",
                                theScheduledCommand.ClientCommandId));
                        }
                    }
                    catch (Exception ex)
                    {
                        throw new Exception(
                            string.Format("Failed to get ClientCommand {1} for scheduled action {0} because of exception {2}",
                            theScheduledCommand.ItemId, theScheduledCommand.ClientCommandId, ex.Message), ex);
                    }
                }
                catch (Exception)
                {
                    throw;
                }

                // trying to start the task within the maintenance window?
                bool RandomDelayWindow = CoreManagementAgent.GetIsRandomDelayEnabled();
                if (RandomDelayWindow && CoreManagementAgent.GetIsPendingAgentReboot())
                    RandomDelayWindow = false; // do not run in a random delay window if waiting for the agent to restart

                if (RandomDelayWindow)
                {
                    // get the first trigger with a random delay
                    double maxDelaySeconds = 60; // default delay window to 1 minute
                    bool foundTrigger = false;

                    // Only the first trigger of the five handled types with both StartBoundary and
                    // RandomDelay set decides the window; other trigger types are skipped and
                    // later triggers are ignored.
                    foreach (var trigger in theScheduledCommand.Triggers)
                    {
                        DateTime? startTime = null;
                        TimeSpan? delay = null;
                        if (trigger is DailyTrigger daily)
                        {
                            startTime = daily.StartBoundary;
                            delay = daily.RandomDelay;
                        }
                        else if (trigger is OnceTrigger once)
                        {
                            startTime = once.StartBoundary;
                            delay = once.RandomDelay;
                        }
                        else if (trigger is WeeklyTrigger weekly)
                        {
                            startTime = weekly.StartBoundary;
                            delay = weekly.RandomDelay;
                        }
                        else if (trigger is MonthlyTrigger monthly)
                        {
                            startTime = monthly.StartBoundary;
                            delay = monthly.RandomDelay;
                        }
                        else if (trigger is MonthlyDOWTrigger monthlydow)
                        {
                            startTime = monthlydow.StartBoundary;
                            delay = monthlydow.RandomDelay;
                        }

                        if (startTime != null && delay != null)
                        {
                            foundTrigger = true;
                            maxDelaySeconds = delay.Value.TotalSeconds;
                            break;
                        }
                    }

                    // found a trigger with a random delay? start delaying now
                    if (foundTrigger)
                    {
                        // if the delay is more than the execution time limit, cap it at the execution time limit less a minute
                        double CalculatedRandomDelay = maxDelaySeconds;
                        // If Settings or ExecutionTimeLimit is null, the lifted comparison is
                        // false and no cap applies. Example: a 30-minute delay (1800 s) with a
                        // 20-minute limit (1200 s) becomes 1140 s, and the 600 s ceiling below
                        // then makes it 600.
                        if (CalculatedRandomDelay > theScheduledCommand.Settings?.ExecutionTimeLimit?.TotalSeconds)
                        {
                            CalculatedRandomDelay = theScheduledCommand.Settings.ExecutionTimeLimit.Value.TotalSeconds - 60;
                        }

                        // The delay is clamped to 5..600 seconds; a limit under 65 s gives a small
                        // or negative value above, e.g. 30 - 60 = -30, which is raised to 5 here.
                        if (CalculatedRandomDelay < 5)
                            CalculatedRandomDelay = 5;

                        if (CalculatedRandomDelay > 600)
                            CalculatedRandomDelay = 600;

                        // The sleep is uniform in [0, CalculatedRandomDelay) seconds, so with 600
                        // the command starts anywhere in the next ten minutes.
                        double secsToSleep = _random.NextDouble() * CalculatedRandomDelay;
                        Logger.Info($"Scheduled Task {ItemId} sleeping for {secsToSleep} seconds");
                        // The cast truncates to whole seconds before multiplying, so 222.9 s
                        // sleeps for 222000 ms. This wait ends early if the cancellation token is cancelled.
                        _runningToken.Token.WaitHandle.WaitOne((int)secsToSleep * 1000);
                    }
                    else
                    {
                        // With random delay enabled but no matching trigger, the wait is 0 to 60
                        // seconds.
                        double secsToSleep = _random.NextDouble() * 60;
                        Logger.Info($"Scheduled Task {ItemId} does not have a random delay, sleeping for {secsToSleep} seconds");
                        _runningToken.Token.WaitHandle.WaitOne((int)secsToSleep * 1000);
                    }
                }

                // A stop during the sleep ends the run here, without error and before any runspace
                // is created.
                if (_runningToken.IsCancellationRequested)
                {
                    return;
                }

                // Each run gets its own runspace, and the item id is stored as a session variable
                // so the commands run inside it can read it.
                var runspaceConfig = RunspaceConfiguration.Create();
                var runspace = RunspaceFactory.CreateRunspace(runspaceConfig);
                runspace.Open();
                runspace.SessionStateProxy.SetVariable(PSVarName_InternalItemId, ItemId);

                // Disposal runs in reverse order: the dispatcher is disposed first, then the
                // Usable that calls runspace.Close().
                using (new Usable(() => runspace.Close()))
                using (var dispatcher = new RunspaceDispatcher(runspace))
                {
                    try
                    {
                        // Bypass at process scope lets the scripts and modules load regardless of
                        // the machine policy; if setting it fails, this is only logged at verbose
                        // level and the run goes on.
                        dispatcher.SetExecutionPolicy(ExecutionPolicy.Bypass, ExecutionPolicyScope.Process);
                    }
                    catch (Exception ex)
                    {
                        Logger.Exception(ex, System.Diagnostics.TraceEventType.Verbose, "Failed to set Execution policy");
                    }

                    dispatcher.ImportModule("Elderen.Agent");

                    PSCommand thePsCommand = new PSCommand();

                    // A command contract imports its own module only when it names one other than
                    // Elderen.Agent (compared case-insensitively), which is already imported
                    // above. A script contract is added as it is, and any other contract type
                    // aborts the run.
                    if (theCommand.InnerContract is AgentPowershellCommandContract)
                    {
                        AgentPowershellCommandContract pwsh = (AgentPowershellCommandContract)theCommand.InnerContract;

                        if (!string.IsNullOrEmpty(pwsh.Module) &&
                            !string.Equals(pwsh.Module, "Elderen.Agent",
                                StringComparison.InvariantCultureIgnoreCase))
                        {
                            dispatcher.ImportModule(pwsh.Module);
                        }

                        thePsCommand.AddCommand(pwsh.Command);
                    }
                    else if (theCommand.InnerContract is AgentPowershellScriptContract)
                    {
                        AgentPowershellScriptContract pwsh =
                            (AgentPowershellScriptContract)theCommand.InnerContract;

                        thePsCommand.AddScript(pwsh.Script);
                    }
                    else
                    {
                        throw new Exception(
                            string.Format("Unknown ClientItem Command type {0}- ({1})",
                                theCommand.InnerContract.GetType().FullName, theScheduledCommand.ClientCommandId));
                    }

                    // Each parameter is bound by name to the single command or script added above.
                    foreach (var parameter in theScheduledCommand.InputParameterValues)
                    {
                        thePsCommand.AddParameter(parameter.Name, parameter.Value);
                    }

                    using (var script = System.Management.Automation.PowerShell.Create())
                    {
                        var completed = new ManualResetEvent(false);

                        script.Runspace = runspace;
                        script.Commands = thePsCommand;
                        script.InvocationStateChanged += (sender, args) =>
                        {
                            if (args.InvocationStateInfo.State == PSInvocationState.Completed
                                || args.InvocationStateInfo.State == PSInvocationState.Failed
                                || args.InvocationStateInfo.State == PSInvocationState.Stopped)

                                completed.Set();
                        };

                        // The script runs asynchronously, and the wait ends on whichever comes
                        // first: completion or a cancel from StopProcessing.
                        var result = script.BeginInvoke();
                        if (!result.CompletedSynchronously)
                        {
                            WaitHandle.WaitAny(new[] { result.AsyncWaitHandle, _runningToken.Token.WaitHandle });
                        }

                        // On cancel the script is stopped and the method returns normally, so a
                        // stopped run is neither logged as failed nor rethrown.
                        if (_runningToken.IsCancellationRequested && !result.IsCompleted)
                        {
                            script.Stop();
                            return;
                        }

                        // Only the Failed state raises: the reason is logged with both ids and
                        // rethrown, and the outer catch then logs it again.
                        if (script.InvocationStateInfo.State == PSInvocationState.Failed)
                        {
                            Logger.Exception(script.InvocationStateInfo.Reason,
                                "Powershell scheduled command {0} errored for Client Command {1}",
                                theScheduledCommand.ItemId, theScheduledCommand.ClientCommandId);

                            throw script.InvocationStateInfo.Reason;
                        }
                    }
                }

                Logger.Verbose("Completed scheduled command {0}", ItemId);
            }
            catch (Exception ex)
            {
                // Every failure, including lookup and script errors, is logged with the item id
                // and rethrown to the caller.
                Logger.Exception(ex, "Failed invoking scheduled command {0}", ItemId);
                throw;
            }
            finally
            {
                _runningToken = null;
            }
        }
    }
}
