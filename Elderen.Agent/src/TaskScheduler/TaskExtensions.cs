/*
 * Maps scheduled client commands onto Windows Task Scheduler tasks kept in one agent-owned folder,
 * and reads those tasks back. RegisterElderenTask builds a TaskDefinition through
 * SetTaskDefinition. That call resets the settings to attribute defaults, applies the server's
 * overrides according to scheduler version, converts each contract trigger through the
 * ToTaskSchedulerTrigger overloads, and adds one exec action from BuildExecAction. The description
 * written by BuildTaskDescription carries the item id and hash, which TryParseElderenTask and
 * GetExistingTasks use to match registered tasks to items. GetElderenFolder resolves the folder,
 * preferring the canonical name to the legacy ones, and MigrateLegacyFolderIfNeeded moves tasks
 * out of legacy folders so that lookup settles on the canonical one.
 */
using Elderen.Agent.Management;
using Elderen.Data.Contracts.Agent.ClientItems;
using Elderen.Diagnostics;
using Elderen.Extensions;
using Microsoft.Win32;
using Microsoft.Win32.TaskScheduler;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;

using TScheduler = Elderen.TaskScheduler;

namespace Elderen.Agent.TaskScheduler
{
	/// <summary>
	/// Extension methods that bridge two sets of types. Unqualified Trigger, Task and TaskSettings
	/// come from Microsoft.Win32.TaskScheduler, while names behind the TScheduler alias are the
	/// agent's contract-side trigger and settings classes.
	/// </summary>
	public static class TaskExtensions
	{
		/// <summary>
		/// Serves both as the folder name and as the first segment of every description that
		/// BuildTaskDescription writes. Changing it renames the folder and the prefix together, so
		/// already registered tasks still parse only if the old value stays in
		/// AllTaskDescriptionPrefixes.
		/// </summary>
		public const string TaskFolderName = "Privilege Manager";
		/// <summary>
		/// Searched in this order by GetElderenFolder and emptied in this order by
		/// MigrateLegacyFolderIfNeeded.
		/// </summary>
		private static readonly string[] LegacyTaskFolderNames = new[] { "Zendedex", "Elderen" };
		/// <summary>
		/// Any of these is accepted as the first description segment by TryParseElderenTask, so
		/// tasks registered under an older prefix still match their item.
		/// </summary>
		private static readonly string[] AllTaskDescriptionPrefixes = new[] { TaskFolderName, "Zendedex", "Elderen" };

		/// <summary>
		/// API version thresholds compared with HighestSupportedVersion. The IsTaskService20,
		/// IsTaskService21 and IsTaskService22 checks use 1.2, 1.3 and 1.4 respectively.
		/// </summary>
		private static Version _version12 = new Version(1, 2);
		private static Version _version13 = new Version(1, 3);
		private static Version _version14 = new Version(1, 4);

		/// <summary>
		/// True when the service supports at least API 1.2. Below that, this class places
		/// everything in the root folder and skips the settings gated on 1.2 and later.
		/// </summary>
		public static bool IsVersion2(this TaskService _this)
		{
			return _this.HighestSupportedVersion >= _version12;
		}

		/// <summary>
		/// Same threshold as IsVersion2, but applied to a version already read from the service, as
		/// SetTaskSettings does once per call.
		/// </summary>
		public static bool IsTaskService20(this Version _this)
		{
			return _this >= _version12;
		}

		public static bool IsTaskService21(this Version _this)
		{
			return _this >= _version13;
		}

		public static bool IsTaskService22(this Version _this)
		{
			return _this >= _version14;
		}

		/// <summary>
		/// Gets or creates the "Privilege Manager" folder in the Task Scheduler.
		/// On v1.2+ schedulers, returns a subfolder; on older schedulers (pre-Vista)
		/// returns the root folder.
		/// </summary>
		public static TaskFolder GetElderenFolder(this TaskService _this)
		{
			// Without folder support, every task lives in the root folder, so no lookup or
			// creation happens.
			if (!_this.IsVersion2())
				return _this.RootFolder;

			// Check for the canonical name first (Privilege Manager)
			var folder = _this.RootFolder.SubFolders.SingleOrDefault(t => t.Name == TaskFolderName);
			if (folder != null)
				return folder;

			// Fallback: check legacy folder names (Zendedex, Elderen) in case migration hasn't run yet
			foreach (var legacyName in LegacyTaskFolderNames)
			{
				// The first legacy folder that exists wins; later legacy names are not consulted
				// once one is found.
				folder = _this.RootFolder.SubFolders.SingleOrDefault(t => t.Name == legacyName);
				if (folder != null)
					return folder;
			}

			// Reached only when neither the canonical folder nor any legacy folder exists, so a
			// freshly created canonical folder never hides tasks still sitting in a legacy one.
			return _this.RootFolder.CreateFolder(TaskFolderName);
		}

		/// <summary>
		/// Migrates any legacy task scheduler folders (Zendedex, Elderen) into the
		/// canonical "Privilege Manager" folder, then deletes the old empty folder.
		/// No-op on pre-v2 schedulers or if no legacy folder exists.
		/// </summary>
		public static void MigrateLegacyFolderIfNeeded(this TaskService _this)
		{
			if (!_this.IsVersion2())
				return;

			// Looked up once and reused for every legacy folder. If it is created inside the loop,
			// the next legacy folder reuses that instance instead of creating it again.
			var newFolder = _this.RootFolder.SubFolders.SingleOrDefault(t => t.Name == TaskFolderName);

			foreach (var legacyName in LegacyTaskFolderNames)
			{
				var legacyFolder = _this.RootFolder.SubFolders.SingleOrDefault(t => t.Name == legacyName);
				if (legacyFolder == null)
					continue;

				// Create the new folder if it doesn't exist yet
				if (newFolder == null)
				{
					try
					{
						newFolder = _this.RootFolder.CreateFolder(TaskFolderName);
					}
					catch (Exception ex)
					{
						Logger.Exception(ex, "Failed to create task folder '{0}' for legacy migration", TaskFolderName);
						// Migration stops for all legacy folders. Their tasks stay where they are,
						// and GetElderenFolder still resolves to the legacy folder because the
						// canonical one does not exist.
						return;
					}
				}

				// Move all tasks from legacy folder to new folder
				foreach (var task in legacyFolder.Tasks.ToList())
				{
					// ToList snapshots the tasks, so deleting from legacyFolder does not disturb
					// the enumeration. Registration comes before deletion, so a failed copy leaves
					// the task in its legacy folder, and the per-task catch lets the remaining
					// tasks carry on.
					try
					{
						// Copy the task definition to the new folder
						newFolder.RegisterTaskDefinition(task.Name, task.Definition);
						// Delete from old location
						legacyFolder.DeleteTask(task.Name);
						Logger.Info("Migrated task '{0}' from folder '{1}' to '{2}'", task.Name, legacyName, TaskFolderName);
					}
					catch (Exception ex)
					{
						Logger.Exception(ex, "Failed to migrate task '{0}' from folder '{1}' to '{2}'", task.Name, legacyName, TaskFolderName);
					}
				}

				// Delete the empty legacy folder
				try
				{
					// Re-checked after the moves. Any task that failed to migrate, or any
					// subfolder, keeps the legacy folder in place; GetElderenFolder still prefers
					// the canonical folder in that case.
					if (!legacyFolder.Tasks.Any() && !legacyFolder.SubFolders.Any())
					{
						_this.RootFolder.DeleteFolder(legacyName);
					}
				}
				catch (Exception ex)
				{
					Logger.Exception(ex, "Failed to delete empty legacy task folder '{0}'", legacyName);
				}
			}
		}

		/// <summary>
		/// Resolves the scheduler script path from the registry, falling back to
		/// the default agent installation directory if not configured.
		/// </summary>
		public static string ResolveSchedulerScriptPath()
		{
			using (var registry = CoreManagementAgent.GetAmsSettingsKey(false))
			{
				// A missing, empty or non-string value falls back to TaskExecutor.exe under the
				// agent install path. A configured value is returned as stored, and its extension
				// later decides whether PowerShell runs it.
				var schedulerScript = registry.GetValue("SchedulerScript", null) as string;

				if (string.IsNullOrEmpty(schedulerScript))
				{
					schedulerScript = Path.Combine(CoreManagementAgent.GetAgentBaseInstallPath(), @"Agents\Agent\TaskExecutor.exe");
				}

				return schedulerScript;
			}
		}

		/// <summary>
		/// Deletes by name from the resolved agent folder rather than from the task's own folder.
		/// It therefore relies on the task living there, as the tasks enumerated by
		/// GetExistingTasks do.
		/// </summary>
		public static void DeleteElderenTask(this Task _this)
		{
			_this.TaskService.GetElderenFolder().DeleteTask(_this.Name);
		}

		/// <summary>
		/// Misspelled alias that forwards unchanged to GetExistingTasks.
		/// </summary>
		[Obsolete("Use `GetExistingTasks(this TaskService ts)`")]
		public static Dictionary<Guid, Task> GetExisitingTasks(this TaskService ts)
		{
			return ts.GetExistingTasks();
		}

		/// <summary>
		/// Builds a map from item id to task out of the agent folder. On a pre-1.2 scheduler that
		/// folder is the root, where unrelated tasks are expected, so unparseable tasks are skipped
		/// silently; on newer schedulers each unparseable task is logged.
		/// </summary>
		public static Dictionary<Guid, Task> GetExistingTasks(this TaskService ts)
		{
			var ret = new Dictionary<Guid, Task>();
			var isV2 = ts.IsVersion2();
			foreach (var task in ts.GetElderenFolder().Tasks)
			{
				Guid itemId;
				string hash;
				if (task.TryParseElderenTask(out itemId, out hash))
				{
					// The first task enumerated for an id is kept. Later tasks with the same id
					// are deleted from the scheduler, not merely skipped, so the map and the
					// folder both end up with one task per item.
					if (ret.ContainsKey(itemId))
					{
						var found = ret[itemId];
						Logger.Warning("Task '{0}' is a duplicate of task {1} ( {2} ). Deleting", task.Name, found.Name, itemId);
						task.DeleteElderenTask();
					}
					else
					{
						ret.Add(itemId, task);
					}
				}
				else if (isV2)
				{
					Logger.Warning("Task {0} is not a synchronized task", task.Name);
				}
			}

			return ret;
		}

		/// <summary>
		/// Example: the description "&lt;prefix&gt;.3f2504e0-4f89-11d3-9a0c-0305e82c3301.abc"
		/// splits into three parts. The prefix must appear in AllTaskDescriptionPrefixes, the
		/// middle part parses as itemId, and "abc" becomes hash.
		/// </summary>
		public static bool TryParseElderenTask(this Task task, out Guid itemId, out string hash)
		{
			//Parse the itemid and hash from the description
			var desc = task.Definition.RegistrationInfo.Description;
			if (!string.IsNullOrWhiteSpace(desc))
			{
				// RemoveEmptyEntries drops the empty pieces left by doubled or edge dots. A hash
				// that itself contains a dot yields four parts, and the task is then reported as
				// not parsed.
				var split = desc.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
				if (split.Length == 3 && AllTaskDescriptionPrefixes.Contains(split[0]) && Guid.TryParse(split[1], out itemId))
				{
					hash = split[2];
					return true;
				}
			}

			// Both out values are reset on every failing path, so callers never see a half-parsed
			// id or hash.
			itemId = Guid.Empty;
			hash = null;
			return false;
		}

		/// <summary>
		/// The ItemId suffix keeps names distinct when two items share a display name. Example:
		/// Name "a/b:c" with ItemId X becomes "a b c (X)".
		/// </summary>
		public static string BuildTaskName(this RemoteScheduledClientCommandContract clientItem)
		{
			// Illegal path characters in Windows: Task name "xxx\yyy/zzz<>|*?:" throws "the task XML is empty"
			var name = clientItem.Name;
			name = name.Replace('\\', ' ');
			name = name.Replace('/', ' ');
			name = name.Replace('<', ' ');
			name = name.Replace('>', ' ');
			name = name.Replace('|', ' ');
			name = name.Replace('*', ' ');
			name = name.Replace('?', ' ');
			name = name.Replace(':', ' ');
			return string.Format("{0} ({1})", name, clientItem.ItemId);
		}

		public static string BuildTaskDescription(this ClientItem clientItem)
		{
			// Produces the "prefix.ItemId.Hash" form that TryParseElderenTask reads back, always
			// with the canonical prefix. Hash must contain no '.' for that parse to succeed.
			return string.Format("{0}.{1}.{2}", TaskFolderName, clientItem.ItemId, clientItem.Hash);
		}

		/// <summary>
		/// Compares the first exec action's program with the one BuildExecAction would set now,
		/// ignoring case. Example: with SchedulerScript "C:\x\run.ps1" the expected program is
		/// PowerShell, so an action still pointing at TaskExecutor.exe returns true with both paths
		/// filled in. A task without an exec action is never stale, and existingPath stays null for
		/// it.
		/// </summary>
		public static bool HasStaleExecutablePath(this Task task, out string existingPath, out string expectedPath)
		{
			existingPath = null;
			expectedPath = ResolveSchedulerScriptPath();

			var execAction = task.Definition.Actions.OfType<ExecAction>().FirstOrDefault();
			if (execAction == null) return false;

			existingPath = execAction.Path;

			var expectedTaskPath = expectedPath;
			// Same case-sensitive extension test as in BuildExecAction, so both agree on which
			// program an up-to-date action runs, while expectedPath still reports the configured
			// script.
			if (expectedPath.EndsWith(".ps1"))
				expectedTaskPath = @"%SystemRoot%\system32\WindowsPowerShell\v1.0\powershell.exe";

			if (string.IsNullOrEmpty(existingPath))
				return true;

			if (string.Equals(existingPath, expectedTaskPath, StringComparison.OrdinalIgnoreCase))
				return false;

			return true;
		}

		//Task XML Format info here: http://msdn.microsoft.com/en-us/library/windows/desktop/hh410332(v=vs.85).aspx

		public static void SetTaskDefinition(this RemoteScheduledClientCommandContract _this, TaskService ts, TaskDefinition td)
		{
			// Clear existing triggers & actions before adding new ones
			td.Triggers.Clear();
			// Because both collections are emptied, the result holds exactly the converted
			// triggers and a single action, even when td already came with entries.
			td.Actions.Clear();
			// Settings go first. SetTaskSettings resets td.Settings to attribute defaults and then
			// overlays the server's values before any trigger is added.
			SetTaskSettings(_this, ts, td);

			//Triggers
			foreach (var xmlTrigger in _this.Triggers)
			{
				// The outer catch covers conversion and the inner one covers Add. A failed trigger
				// is logged and skipped, so the task is still built with the triggers that did
				// convert.
				try
				{
					var trg = xmlTrigger.ToTaskSchedulerTrigger(ts);
					try
					{
						// Null means ToTaskSchedulerTrigger matched no known trigger type.
						if (trg != null)
						{
							td.Triggers.Add(trg);
						}
						else
						{
							Logger.Warning("No support for trigger type {3} for {0} - {1}. Xml = {2}", _this.Name, _this.ItemId, xmlTrigger.DataContractSerialize(), xmlTrigger.GetType().Name);
						}
					}
					catch (Exception ex)
					{
						// If Add threw but the trigger did land in the collection, it stays there
						// and the error is logged only as a warning.
						if (td.Triggers.Contains(trg))
						{
							Logger.Warning("Non fatal error adding trigger for {0} - {1}: '{2}'. Xml = {3}", _this.Name, _this.ItemId, ex.Message, xmlTrigger.DataContractSerialize());
						}
						else
						{
							Logger.Exception(ex, "Failed to add trigger for {0} - {1}. Xml = {2}", _this.Name, _this.ItemId, xmlTrigger.DataContractSerialize());
						}
					}
				}
				catch (Exception ex)
				{
					Logger.Exception(ex, "Failed to convert task trigger for {0} - {1}. Xml = {2}", _this.Name, _this.ItemId, xmlTrigger.DataContractSerialize());
				}
			}

			//Actions
			td.Actions.Add(_this.BuildExecAction());

			//Default to SYSTEM
			td.Principal.LogonType = TaskLogonType.ServiceAccount;
			// Together with the ServiceAccount logon type, the task runs under the local System
			// account, so no password is stored with it.
			td.Principal.UserId = "System";
		}

		/// <summary>
		/// The action of a scheduled command's task: TaskExecutor.exe /ItemId:&lt;id&gt; (or the PowerShell
		/// script that SchedulerScript names), run from its folder.
		/// </summary>
		public static ExecAction BuildExecAction(this RemoteScheduledClientCommandContract _this)
		{
			// Example: SchedulerScript "C:\a\TaskExecutor.exe" with ItemId X gives Path
			// "C:\a\TaskExecutor.exe", Arguments "/ItemId:X" and WorkingDirectory "C:\a". For
			// "C:\a\s.ps1", PowerShell runs ".\s.ps1", and that relative path resolves only
			// because WorkingDirectory is set to "C:\a".
			var exec = new ExecAction();
			var schedulerScript = ResolveSchedulerScriptPath();
			var workingDir = Path.GetDirectoryName(schedulerScript);
			var scriptFileName = Path.GetFileName(schedulerScript);
			if (schedulerScript.EndsWith(".ps1"))
			{
				exec.Path = @"%SystemRoot%\system32\WindowsPowerShell\v1.0\powershell.exe";
				exec.Arguments = string.Format("-ExecutionPolicy RemoteSigned -NonInteractive -File \".\\{0}\" -ItemId {1}", scriptFileName, _this.ItemId);
			}
			else
			{
				exec.Path = schedulerScript;
				exec.Arguments = string.Format("/ItemId:{0}", _this.ItemId);
			}
			exec.WorkingDirectory = workingDir;
			return exec;
		}

		/// <summary>
		/// Writes a scheduled command client item as a task of the agent's task folder, replacing the
		/// task of the same name.
		/// </summary>
		public static Task RegisterElderenTask(this TaskService ts, ClientItem clientItem)
		{
			// The direct cast throws InvalidCastException for any other contract type, so only
			// scheduled command items can be registered here.
			var command = (RemoteScheduledClientCommandContract)clientItem.InnerContract;
			var td = ts.NewTask();
			command.SetTaskDefinition(ts, td);
			// Set after SetTaskDefinition. This description is what TryParseElderenTask later
			// reads to link the task back to its item and hash.
			td.RegistrationInfo.Description = clientItem.BuildTaskDescription();
			return ts.GetElderenFolder().RegisterTaskDefinition(command.BuildTaskName(), td);
		}

		private static void SetTaskSettings(this RemoteScheduledClientCommandContract _this, TaskService ts, TaskDefinition td)
		{
			// Read once and reused for every version gate below.
			var version = ts.HighestSupportedVersion;

			//Unset all properties that need default values
			try
			{
				// A failed reset is only logged; Enabled and the server overrides are still
				// applied afterwards.
				SetDefaultValues(td.Settings, typeof(TScheduler.TaskSettings), version);
			}
			catch (Exception ex)
			{
				Logger.Exception(ex, "Failed to set default settings for {0} - {1}.", _this.Name, _this.ItemId);
			}

			//The Agent must explicitly set Enabled to true as the default is false
			td.Settings.Enabled = true;

			// Each nullable server field is copied only when it has a value, so an absent field
			// keeps the default set above.
			if (_this.Settings != null)
			{
				//Any valid settings supplied by the server will override the defaults
				var srcSet = _this.Settings;
				var destSet = td.Settings;

				if (srcSet.DeleteExpiredTaskAfter != null) destSet.DeleteExpiredTaskAfter = srcSet.DeleteExpiredTaskAfter.Value;
				if (srcSet.DisallowStartIfOnBatteries != null) destSet.DisallowStartIfOnBatteries = srcSet.DisallowStartIfOnBatteries.Value;
				if (srcSet.Priority != null) destSet.Priority = srcSet.Priority.Value;
				if (srcSet.ExecutionTimeLimit != null) destSet.ExecutionTimeLimit = srcSet.ExecutionTimeLimit.Value;
				if (srcSet.Hidden != null) destSet.Hidden = srcSet.Hidden.Value;
				if (srcSet.RunOnlyIfIdle != null) destSet.RunOnlyIfIdle = srcSet.RunOnlyIfIdle.Value;
				if (srcSet.RunOnlyIfNetworkAvailable != null) destSet.RunOnlyIfNetworkAvailable = srcSet.RunOnlyIfNetworkAvailable.Value;
				if (srcSet.StopIfGoingOnBatteries != null) destSet.StopIfGoingOnBatteries = srcSet.StopIfGoingOnBatteries.Value;
				if (srcSet.WakeToRun != null) destSet.WakeToRun = srcSet.WakeToRun.Value;

				//Task Scheduler 2.0 only (not supported on XP)
				if (IsTaskService20(version))
				{
					if (srcSet.AllowDemandStart != null) destSet.AllowDemandStart = srcSet.AllowDemandStart.Value;
					if (srcSet.AllowHardTerminate != null) destSet.AllowHardTerminate = srcSet.AllowHardTerminate.Value;
					// Cast straight to the library enum, so the contract values must line up
					// numerically with TaskInstancesPolicy.
					if (srcSet.MultipleInstances != null) destSet.MultipleInstances = (TaskInstancesPolicy)srcSet.MultipleInstances.Value;
					if (srcSet.RestartCount != null) destSet.RestartCount = srcSet.RestartCount.Value;
					if (srcSet.RestartInterval != null) destSet.RestartInterval = srcSet.RestartInterval.Value;
					if (srcSet.StartWhenAvailable != null) destSet.StartWhenAvailable = srcSet.StartWhenAvailable.Value;
				}

				//Task Scheduler 2.1 only (not supported on Vista)
				if (IsTaskService21(version))
				{
					if (srcSet.DisallowStartOnRemoteAppSession != null) destSet.DisallowStartOnRemoteAppSession = srcSet.DisallowStartOnRemoteAppSession.Value;
					if (srcSet.UseUnifiedSchedulingEngine != null) destSet.UseUnifiedSchedulingEngine = srcSet.UseUnifiedSchedulingEngine.Value;
				}

				//Task Scheduler 2.2 only (not supported on Win7 and earlier)
				if (IsTaskService22(version))
				{
					if (srcSet.Volatile != null) destSet.Volatile = srcSet.Volatile.Value;
				}

				//IdleSettings is null if the Scheduler version is older than v1.2
				if (srcSet.IdleSettings != null && destSet.IdleSettings != null)
				{
					var srcIdle = srcSet.IdleSettings;
					var destIdle = destSet.IdleSettings;

					if (srcIdle.IdleDuration != null) destIdle.IdleDuration = srcIdle.IdleDuration.Value;
					if (srcIdle.RestartOnIdle != null) destIdle.RestartOnIdle = srcIdle.RestartOnIdle.Value;
					if (srcIdle.StopOnIdleEnd != null) destIdle.StopOnIdleEnd = srcIdle.StopOnIdleEnd.Value;
					if (srcIdle.WaitTimeout != null) destIdle.WaitTimeout = srcIdle.WaitTimeout.Value;
				}
			}
		}

		/// <summary>
		/// Walks the public properties of type that carry DefaultValueAttribute and, per
		/// TaskCompatibilityAttribute, apply to version. It writes each default into the same-named
		/// property of obj when the two values differ. The three not-supported exceptions are
		/// swallowed per property; any other exception ends the walk and reaches the catch in
		/// SetTaskSettings.
		/// </summary>
		private static void SetDefaultValues(object obj, Type type, Version version)
		{
			Type srcType = obj.GetType();
			foreach (PropertyInfo prop in type.GetProperties())
			{
				var defaultValueAttribute = prop.GetFirstCustomAttribute<DefaultValueAttribute>(false);
				if (defaultValueAttribute != null)
				{
					try
					{
						//Should this property be set?
						var compatAttribute = prop.GetFirstCustomAttribute<TScheduler.TaskCompatibilityAttribute>(false);
						if (compatAttribute != null && !compatAttribute.IsApplicable(version))
							continue;

						// Looked up by name on obj's runtime type, so the contract class and the
						// library class are matched only by property name; names missing on obj
						// are skipped.
						var srcProp = srcType.GetProperty(prop.Name);
						// Only set if Value doesn't match the default value
						if (srcProp != null && !srcProp.GetValue(obj, null).Equals(defaultValueAttribute.Value))
							srcProp.SetValue(obj, defaultValueAttribute.Value, null);
					}
					catch (NotV2SupportedException)
					{
					}
					catch (NotV1SupportedException)
					{
					}
					catch (NotSupportedPriorToException)
					{
					}
				}
			}
		}

		/// <summary>
		/// Because "is" also matches subclasses, a derived trigger is handled by the first base
		/// type in this chain that it matches. The exact-type test at the end reserves the run-once
		/// path for plain Trigger instances, and any other subclass returns null.
		/// </summary>
		public static Trigger ToTaskSchedulerTrigger(this TScheduler.Trigger _this, TaskService ts)
		{
			Trigger ret = null;

			if (_this is TScheduler.DailyTrigger)
				ret = ToTaskSchedulerTrigger((TScheduler.DailyTrigger)_this, ts);
			else if (_this is TScheduler.OnceTrigger)
				ret = ToTaskSchedulerTrigger((TScheduler.OnceTrigger)_this, ts);
			else if (_this is TScheduler.WeeklyTrigger)
				ret = ToTaskSchedulerTrigger((TScheduler.WeeklyTrigger)_this, ts);
			else if (_this is TScheduler.MonthlyDOWTrigger)
				ret = ToTaskSchedulerTrigger((TScheduler.MonthlyDOWTrigger)_this, ts);
			else if (_this is TScheduler.MonthlyTrigger)
				ret = ToTaskSchedulerTrigger((TScheduler.MonthlyTrigger)_this, ts);
			else if (_this is TScheduler.BootTrigger)
				ret = ToTaskSchedulerTrigger((TScheduler.BootTrigger)_this, ts);
			else if (_this is TScheduler.EventTrigger)
				ret = ToTaskSchedulerTrigger((TScheduler.EventTrigger)_this, ts);
			else if (_this is TScheduler.IdleTrigger)
				ret = ToTaskSchedulerTrigger((TScheduler.IdleTrigger)_this, ts);
			else if (_this is TScheduler.LogonTrigger)
				ret = ToTaskSchedulerTrigger((TScheduler.LogonTrigger)_this, ts);
			else if (_this is TScheduler.RegistrationTrigger)
				ret = ToTaskSchedulerTrigger((TScheduler.RegistrationTrigger)_this, ts);
			else if (_this is TScheduler.SessionStateChangeTrigger)
				ret = ToTaskSchedulerTrigger((TScheduler.SessionStateChangeTrigger)_this, ts);
			else if (_this.GetType() == typeof(TScheduler.Trigger))
			{
				//This is an old style RunOnceTrigger
				ret = ToRunOnceTaskSchedulerTrigger(_this, ts);
				Logger.Warning("Received legacy trigger RunOnce trigger");
			}

			return ret;
		}

		/// <summary>
		/// Sets the fields every trigger shares and always enables the trigger. Only non-null
		/// contract values overwrite the library defaults; random delay is copied by the individual
		/// overloads, not here.
		/// </summary>
		private static void SetStandardProps(this TScheduler.Trigger _this, TaskService ts, Trigger trg, TimeSpan? randomDelay = null)
		{
			trg.Enabled = true;

			if (_this.StartBoundary != null)
				trg.StartBoundary = _this.StartBoundary.Value;

			if (_this.EndBoundary != null)
				trg.EndBoundary = _this.EndBoundary.Value;

			if (_this.Repetition != null)
			{
				if (_this.Repetition.Duration != null)
					trg.Repetition.Duration = _this.Repetition.Duration.Value;
			}
			if (_this.Repetition != null)
			{
				if (_this.Repetition.Interval != null)
					trg.Repetition.Interval = _this.Repetition.Interval.Value;
			}
			if (_this.Repetition != null)
			{
				if (_this.Repetition.StopAtDurationEnd != null)
					trg.Repetition.StopAtDurationEnd = _this.Repetition.StopAtDurationEnd.Value;
			}

			//Fix for TaskScheduler 1.8.4.0 Duration not being set from XML
			if (!ts.IsVersion2())
			{
				// On pre-1.2 schedulers, an interval without a duration gets a one-day duration.
				// Example: Interval 1h with a null Duration repeats hourly for 24 hours after each
				// start.
				if (_this.Repetition != null)
				{
					if (_this.Repetition.Interval != null)
					{
						if (_this.Repetition.Duration == null)
							trg.Repetition.Duration = TimeSpan.FromDays(1);
					}
				}
			}
		}

		public static DailyTrigger ToTaskSchedulerTrigger(this TScheduler.DailyTrigger _this, TaskService ts)
		{
			// Zero from the contract is treated as unset and becomes 1; any other value passes
			// through unchecked.
			var trg = new DailyTrigger(1)
			{
				DaysInterval = (_this.DaysInterval == 0 ? (short)1 : _this.DaysInterval) // Valid from 1 to 999. Default is 1
			};
			if (_this.RandomDelay != null)
				trg.RandomDelay = _this.RandomDelay.Value;
			_this.SetStandardProps(ts, trg, _this.RandomDelay);
			return trg;
		}

		public static TimeTrigger ToTaskSchedulerTrigger(this TScheduler.OnceTrigger _this, TaskService ts)
		{
			var trg = new TimeTrigger();
			if (_this.RandomDelay != null)
				trg.RandomDelay = _this.RandomDelay.Value;
			_this.SetStandardProps(ts, trg, _this.RandomDelay);
			return trg;
		}

		public static WeeklyTrigger ToTaskSchedulerTrigger(this TScheduler.WeeklyTrigger _this, TaskService ts)
		{
			// The initializer overwrites the constructor's Sunday and interval 1. DaysOfWeek is
			// cast directly, so contract and library flag values must match bit for bit.
			var trg = new WeeklyTrigger(DaysOfTheWeek.Sunday, 1)
			{
				WeeksInterval = (_this.WeeksInterval == 0 ? (short)1 : _this.WeeksInterval), // Valid from 1 to 52. Default is 1
				DaysOfWeek = (DaysOfTheWeek)_this.DaysOfWeek
			};
			if (_this.RandomDelay != null)
				trg.RandomDelay = _this.RandomDelay.Value;
			_this.SetStandardProps(ts, trg, _this.RandomDelay);
			return trg;
		}

		public static MonthlyTrigger ToTaskSchedulerTrigger(this TScheduler.MonthlyTrigger _this, TaskService ts)
		{
			// The initializer overwrites the constructor's day 1 and all-months values; days and
			// months are taken as the contract gives them.
			var trg = new MonthlyTrigger(1, MonthsOfTheYear.AllMonths)
			{
				DaysOfMonth = _this.DaysOfMonth,
				MonthsOfYear = (MonthsOfTheYear)_this.MonthsOfYear,
				RunOnLastDayOfMonth = _this.RunOnLastDayOfMonth
			};
			if (_this.RandomDelay != null)
				trg.RandomDelay = _this.RandomDelay.Value;
			_this.SetStandardProps(ts, trg, _this.RandomDelay);
			return trg;
		}

		public static MonthlyDOWTrigger ToTaskSchedulerTrigger(this TScheduler.MonthlyDOWTrigger _this, TaskService ts)
		{
			// All three fields are cast straight to library enums, so their numeric values must
			// correspond to the contract's.
			var trg = new MonthlyDOWTrigger(DaysOfTheWeek.Sunday, MonthsOfTheYear.AllMonths, WhichWeek.FirstWeek)
			{
				DaysOfWeek = (DaysOfTheWeek)_this.DaysOfWeek,
				WeeksOfMonth = (WhichWeek)_this.WeeksOfMonth,
				MonthsOfYear = (MonthsOfTheYear)_this.MonthsOfYear
			};
			if (_this.RandomDelay != null)
				trg.RandomDelay = _this.RandomDelay.Value;
			_this.SetStandardProps(ts, trg, _this.RandomDelay);
			return trg;
		}

		/// <summary>
		/// A plain contract Trigger becomes a one-time trigger firing at its StartBoundary. Unlike
		/// OnceTrigger, it has no random delay to carry over.
		/// </summary>
		public static TimeTrigger ToRunOnceTaskSchedulerTrigger(this TScheduler.Trigger _this, TaskService ts)
		{
			//RunOnce transformed from pre-XPSP2 agent style RunOnce
			var trg = new TimeTrigger();
			_this.SetStandardProps(ts, trg);
			return trg;
		}
		public static BootTrigger ToTaskSchedulerTrigger(this TScheduler.BootTrigger _this, TaskService ts)
		{
			var trg = new BootTrigger();
			if (_this.Delay != null)
				trg.Delay = _this.Delay.Value;

			_this.SetStandardProps(ts, trg);
			return trg;
		}

		/// <summary>
		/// The subscription query is taken from Subscription's inner XML. A null Subscription
		/// throws here, and SetTaskDefinition then logs the trigger as failed to convert.
		/// </summary>
		public static EventTrigger ToTaskSchedulerTrigger(this TScheduler.EventTrigger _this, TaskService ts)
		{
			//WARNING: This only works if you have Task Scheduler 2.0 installed, so this shouldn't be called directly
			var trg = new EventTrigger()
			{
				Subscription = _this.Subscription.InnerXml,
			};
			if (_this.Delay != null)
				trg.Delay = _this.Delay.Value;

			_this.SetStandardProps(ts, trg);
			return trg;
		}

		public static IdleTrigger ToTaskSchedulerTrigger(this TScheduler.IdleTrigger _this, TaskService ts)
		{
			var trg = new IdleTrigger();
			_this.SetStandardProps(ts, trg);
			return trg;
		}

		/// <summary>
		/// UserId is assigned from UserSid even when that is null or empty, unlike the
		/// session-state trigger, which sets it only for a non-empty SID.
		/// </summary>
		public static LogonTrigger ToTaskSchedulerTrigger(this TScheduler.LogonTrigger _this, TaskService ts)
		{
			var trg = new LogonTrigger()
			{
				UserId = _this.UserSid,
			};
			if (_this.Delay != null)
				trg.Delay = _this.Delay.Value;

			_this.SetStandardProps(ts, trg);
			return trg;
		}

		public static RegistrationTrigger ToTaskSchedulerTrigger(this TScheduler.RegistrationTrigger _this, TaskService ts)
		{
			var trg = new RegistrationTrigger();
			if (_this.Delay != null)
				trg.Delay = _this.Delay.Value;

			_this.SetStandardProps(ts, trg);
			return trg;
		}

		public static SessionStateChangeTrigger ToTaskSchedulerTrigger(this TScheduler.SessionStateChangeTrigger _this, TaskService ts)
		{
			var trg = new SessionStateChangeTrigger();
			if (_this.Delay != null)
				trg.Delay = _this.Delay.Value;

			// Enum cast, so contract and library state-change values must agree numerically.
			trg.StateChange = (TaskSessionStateChangeType)_this.StateChange;
			// An empty SID leaves UserId at the library's default rather than assigning an empty
			// string.
			if (!string.IsNullOrEmpty(_this.UserSid))
			{
				trg.UserId = _this.UserSid;
			}

			_this.SetStandardProps(ts, trg);
			return trg;
		}
	}
}
