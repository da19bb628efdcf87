/*
 * Syncs one or more group policy settings to the local registry as a PowerShell cmdlet. It
 * collects the requested setting ids without duplicates and registers interest in each with the
 * client-items manager. It refreshes client items when needed, loads each setting, registers
 * interest in the definition it refers to, and refreshes again if needed. Each definition/setting
 * pair is then evaluated by GroupPolicyAgent into a list of actions. Under -WhatIf those actions
 * are only written to the pipeline; otherwise each one is applied and then written.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Runtime.InteropServices;
using Elderen.Data.Contracts.Agent.ClientItems;
using Elderen.Data.Contracts.Agent.GroupPolicy;
using Elderen.Data.Contracts.GroupPolicy;
using Elderen.Agent.GroupPolicy.Handlers;
using Zendedex.Resolution;
using Elderen.Agent.Management;

namespace Elderen.Agent.GroupPolicy.Automation
{
    [Cmdlet(VerbsData.Sync, "GroupPolicySetting", DefaultParameterSetName = "Default", SupportsShouldProcess = true)]
    [GuidAttribute("5fd048c8-b582-4b5e-a708-1e73fc438eb3")]
        public class SyncGroupPolicySettingCmdlet : PSCmdlet
    {
        private Guid _settingId;
        private Guid[] _settingIds;
        private bool _forceUpdate;

        /// <summary>
        /// Runs once, before any instance of the cmdlet is created, so the agent is initialised
        /// before ProcessRecord resolves services through it.
        /// </summary>
        static SyncGroupPolicySettingCmdlet()
        {
            GroupPolicyAgent.EnsureInitialised();
        }

        [Parameter(Position = 1, Mandatory = true, ParameterSetName = "Default")]
        public Guid GroupPolicySettingId
        {
            get { return _settingId; }
            set { _settingId = value; }
        }

        [Parameter(Position = 1, Mandatory = true, ParameterSetName = "Multiple")]
        public Guid[] GroupPolicySettingIds
        {
            get { return _settingIds; }
            set { _settingIds = value; }
        }

        [Parameter(Position = 2, Mandatory = false)]
        public SwitchParameter ForceUpdate
        {
            get { return _forceUpdate; }
            set { _forceUpdate = value; }
        }

    
        /// <summary>
        /// SupportsShouldProcess adds the -WhatIf common parameter. This property reads it from the
        /// bound parameters and yields false when it was not supplied.
        /// </summary>
        public bool WhatIf
        {
            get
            {
                if (MyInvocation.BoundParameters.ContainsKey("WhatIf"))
                {
                    return ((SwitchParameter)MyInvocation.BoundParameters["WhatIf"]).ToBool();
                }

                return false;
            }
        }

        protected override void ProcessRecord()
        {
            var agentUrl = CoreManagementAgent.GetAmsBaseAgentUrl();
            var agentGuid = CoreManagementAgent.GetAmsAgentId();
            
            var clientItemsManager = AgentResolver.Current.Resolve<IClientItemsManager>();

            var gpSettingsNeeded = new HashSet<Guid>();

            // Only the "Multiple" parameter set fills _settingIds; otherwise the single id is
            // used. For the input A, B, A the set becomes {A, B} and one warning is written.
            if (this._settingIds != null)
            {
                foreach (var gpSettingId in this._settingIds)
                {
                    if (!gpSettingsNeeded.Contains(gpSettingId))
                    {
                        gpSettingsNeeded.Add(gpSettingId);
                    }
                    else
                    {
                        WriteWarning($"GroupPolicySettingId {gpSettingId} already present");
                    }
                }
            }
            else
            {
                gpSettingsNeeded.Add(this._settingId);
            }

         

            var requireRefresh = false;
            foreach (var id in gpSettingsNeeded)
            {
                // The compound | evaluates its right side every time, so each id is registered
                // even after one has already asked for a refresh. A single false result is enough
                // to trigger one refresh.
                requireRefresh |= !clientItemsManager.RegisterInterest(id);
            }

            if (requireRefresh || this._forceUpdate)
            {
                clientItemsManager.RefreshClientItems();
            }

            // Reset here, so the second refresh happens only if a referenced definition was not
            // yet registered.
            requireRefresh = false;
            var policySettings = new List<GroupPolicySettingsContract>();
            foreach (var id in gpSettingsNeeded)
            {
                var clientItem = clientItemsManager.GetRawClientItem(id);
                if (clientItem == null)
                {
                    // The cmdlet throws before any action has been applied, because actions are
                    // applied only after every setting and definition has been loaded.
                    throw new ArgumentException(String.Format("GroupPolicySettingId {0} does not exist", id));
                }

                var gpSetting = (GroupPolicySettingsContract)clientItem.InnerContract;
                policySettings.Add(gpSetting);
                // Definitions are discovered from the loaded settings, which is why they need
                // their own round of registration and refresh.
                requireRefresh |= !clientItemsManager.RegisterInterest(gpSetting.GroupPolicyDefinitionId);
            }

            if (requireRefresh)
            {
                clientItemsManager.RefreshClientItems();
            }

            var actions = new List<IGroupPolicyAction>();
            foreach (var gpSetting in policySettings)
            {
                var clientItem = clientItemsManager.GetRawClientItem(gpSetting.GroupPolicyDefinitionId);
                if (clientItem == null)
                {
                    throw new ArgumentException(String.Format("GroupPolicyDefinitionId {0} referred to by {1} does not exist", gpSetting.GroupPolicyDefinitionId, gpSetting.ItemId));
                }

                var gpDefinition = (GroupPolicyDefinitionContract)clientItem.InnerContract;

                // A null or empty result adds nothing, so a setting that produces no changes is
                // skipped without error.
                var processActions = GroupPolicyAgent.EvaluateGroupPolicySettings(gpDefinition, gpSetting);
                if (processActions != null && processActions.Count > 0)
                {
                    actions.AddRange(processActions);
                }
            }

            if (WhatIf)
            {
                // With enumerateCollection set to true, each action goes down the pipeline as its
                // own object rather than as a single list.
                this.WriteObject(actions, true);
            }
            else
            {
                this.WriteCommandDetail("Applying group policy settings");
                // Actions run in the order their settings were enumerated. If one throws, the
                // later ones are not run, and those already applied stay in place.
                foreach (var action in actions)
                {
                    action.ApplyAction();
                    this.WriteObject(action);
                }
            }
        }
    }
}
