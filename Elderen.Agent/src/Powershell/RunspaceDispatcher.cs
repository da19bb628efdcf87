/*
 * Wraps a runspace that the caller supplies and runs set-up commands in it. Each public method
 * builds one PSCommand, and Invoke runs it through a new PowerShell object bound to that runspace,
 * then disposes that object.
 */
using System;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using Microsoft.PowerShell;

namespace Elderen.Agent.Powershell
{
    /// <summary>
    /// Runs the set-up commands of a runspace (execution policy, module imports) in that
    /// runspace, one at a time; a failing command throws.
    /// </summary>
    public sealed class RunspaceDispatcher : IDisposable
    {
        private readonly Runspace _runspace;

        public RunspaceDispatcher(Runspace runspace)
        {
            _runspace = runspace ?? throw new ArgumentNullException(nameof(runspace));
        }

        public void SetExecutionPolicy(ExecutionPolicy policy, ExecutionPolicyScope scope)
        {
            // Force suppresses the confirmation prompt, which a non-interactive host could not
            // answer.
            Invoke(new PSCommand().AddCommand("Set-ExecutionPolicy")
                .AddParameter("ExecutionPolicy", policy)
                .AddParameter("Scope", scope)
                .AddParameter("Force"));
        }

        public void ImportModule(string name)
        {
            Invoke(new PSCommand().AddCommand("Import-Module").AddParameter("Name", name));
        }

        private void Invoke(PSCommand command)
        {
            using (var ps = PowerShell.Create())
            {
                // Because the command is bound to the given runspace, modules imported here stay
                // available to later pipelines that use the same runspace.
                ps.Runspace = _runspace;
                ps.Commands = command;
                ps.Invoke();
            }
        }

        /// <summary>
        /// Releases nothing; the runspace stays open for the code that supplied it.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
