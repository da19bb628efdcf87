/*
 * Exposes agent configuration to a COM caller. On construction it sets up the assembly resolver
 * and the dependency container, sets TLS 1.2, resolves the client-items manager and event
 * processor, then picks the config policy. Both the config policy and the list of application
 * control policies come from GUID-named values under a local machine policy registry key, each
 * looked up as a client item. Among several config policies, the one with the lowest Priority
 * wins. A failed SQLite integrity check on the client-item database sets a flag that makes
 * Policies return an empty list. The numeric and flag properties read from the chosen config
 * policy, and the notify methods hand work to the event processor or to a background task that
 * shows a message as the user.
 */
using Elderen.Agent.ApplicationControl.Models;
using Elderen.Agent.ApplicationControl.Notify;
using Elderen.Agent.ApplicationControl.Services;
using Elderen.Agent.ClientItems;
using Elderen.Agent.Management;
using Elderen.Agent.Extensions;
using Elderen.Agent.SQLite;
using Elderen.Data.Contracts.Agent.ApplicationControl.Policies;
using Elderen.Data.Contracts.Agent.ClientItems;
using Elderen.Data.Contracts.Agent.Constants;
using Elderen.Diagnostics;
using Microsoft.Win32;
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Threading.Tasks;
using ACSInterop = Elderen.Agent.ApplicationControl.Interop;
using System.Text;

namespace Elderen.Agent.ApplicationControl
{
    /// <summary>
    /// The fixed Guid is the COM class identifier and ComVisible lets COM clients create the class,
    /// so changing the Guid breaks clients registered against the old value.
    /// </summary>
    [Guid("6afc0c96-20f1-4d30-8a1e-80a2ac130855")]
    [ComVisible(true)]
    public class ApplicationControlConfiguration : ACSInterop.IApplicationControlConfiguration, ICustomQueryInterface, ACSInterop.INotifyUserMessage, ACSInterop.INotifyProcessFeedback
    {
        /// <summary>
        /// Runs once before the type is first used, so the assembly resolver is touched even before
        /// an instance exists; the constructor touches it again.
        /// </summary>
        static ApplicationControlConfiguration()
        {
            InitialiseResolver();
        }

        /// <summary>
        /// Order matters here: the environment must be initialised before the two Resolve calls,
        /// and Initialise needs CIM already resolved because LoadConfigPolicy reads client items
        /// through it.
        /// </summary>
        public ApplicationControlConfiguration()
        {
            InitialiseResolver();
            InitialiseEnvironment();
            EnsureTlsSettings();
            // The cast needs AgentResolver.Current to be a ServiceProviderResolver; any other type
            // throws InvalidCastException out of the constructor.
            CIM = ((Zendedex.Resolution.ServiceProviderResolver)AgentResolver.Current).Resolve<IClientItemsManager>();
            _eventProcessor = ((Zendedex.Resolution.ServiceProviderResolver)AgentResolver.Current).Resolve<EventProcessor>();
            Initialise();
        }

        /// <summary>
        /// Stops the event processor when the object is collected; exceptions are swallowed because
        /// one escaping a finalizer would end the process.
        /// </summary>
        ~ApplicationControlConfiguration()
        {
            try
            {
                if (_eventProcessor != null)
                    _eventProcessor.Stop();
            }
            catch (Exception)
            {
            }
        }

        internal ApplicationControlConfigPolicyContract ConfigPolicy
        {
            get { return _configPolicy; }
            set { _configPolicy = value; }
        }

        /// <summary>
        /// The empty contract is assigned first so _configPolicy is never null, even when
        /// LoadConfigPolicy fails before it assigns anything.
        /// </summary>
        private void Initialise()
        {
            _configPolicy = new ApplicationControlConfigPolicyContract();
            LoadConfigPolicy();
        }

        /// <summary>
        /// Reading Current forces the resolver's static setup; failures are ignored so construction
        /// still goes on.
        /// </summary>
        private static void InitialiseResolver()
        {
            try
            {
                // This causes a static class with a static ctor to run.
                // Read the comments on why its needed in that class.
                var acsAsmResolver = AcsAgentAssemblyResolver.Current;
            }
            catch (Exception)
            {
                // ignore - there might be logging in future.
            }
        }

        private static void InitialiseEnvironment()
        {
            try
            {
                // The guard builds the environment only once, handing both the built app's
                // services and the builder's service collection to AgentResolver; a later instance
                // reuses what is already there.
                if (!AgentResolver.IsInitialized)
                {
                    var builder = AgentEnvironment.Initialize();
                    var app = builder.Build();
                    AgentResolver.Initialize(
                        app.Services,
                        builder.Services
                        );
                }
            }
            catch (Exception)
            {
                // ignore - there might be logging in future.
            }
        }

        /// <summary>
        /// Carries the arguments of NotifyUserMessage into the background task as its single state
        /// object; the task owns Identity and disposes it.
        /// </summary>
        private sealed class UserMessage
        {
            public WindowsIdentity Identity;
            public uint SessoinId; //ID of the session in which the process is running
            public string Title;
            public string Message;
            public uint Icon;
            public uint Timeout;
        }

        public object ClientItemManager
        {
            get
            {
                return CIM;
            }
        }

        public IClientItemsManager CIM { get; private set; }

        /// <summary>
        /// Runs only from the constructor, so the corruption flag it sets lasts for the life of
        /// this instance.
        /// </summary>
        private void LoadConfigPolicy()
        {
            try
            {
                // Check DB corruption state before trying to get and use the ACS config policy:
                try
                {
                    // A false result or any exception from the check marks the database corrupted
                    // and leaves an empty contract, so the getters return its defaults and
                    // Policies returns no policies.
                    if (!CheckClientItemDatabase(CIM))
                    {
                        _dbCorrupted = true;
                        _configPolicy = new ApplicationControlConfigPolicyContract();
                        return;
                    }
                }
                catch (Exception ex)
                {
                    _dbCorrupted = true;
                    _configPolicy = new ApplicationControlConfigPolicyContract();
                    Logger.Exception(ex, "Failed to verify CI database - presuming corrupted");
                    return;
                }

                var ourPolicies = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Policies\Elderen\AMS\Policies", false);
                ApplicationControlConfigPolicyContract defaultConfigContract = null;

                // The flag is cleared only after the integrity check has passed.
                _dbCorrupted = false;

                // Only the value names are used, each parsed as a client item id; names that are
                // not GUIDs are skipped and the value data is never read.
                foreach (var valueName in ourPolicies.GetValueNames())
                {
                    try
                    {
                        Guid policyCIGuid;
                        if (!Guid.TryParse(valueName, out policyCIGuid))
                            continue; 

                        // Get the CI:
                        using (var ci = CIM.GetRawClientItem(policyCIGuid))
                        {
                            // A null item means the id has no client item in the database, and the
                            // value is passed over.
                            if (ci != null)
                            {
                                // Only the config-policy subtype counts here; application control
                                // policies are collected by Policies.
                                if (ci.SubTypeId == ClientItemSubTypes.Policy.ApplicationControlConfigPolicyId)
                                {
                                    var configPolicyContract = ci.InnerContract as ApplicationControlConfigPolicyContract;
				                    if(configPolicyContract != null)
				                    {
				                        // Use this one as the ACS config policy
				                        if (defaultConfigContract == null)
				                            defaultConfigContract = configPolicyContract;
				                        else
				                        {
				                            // if there are multiple ones override the old Priority field
				                            if (configPolicyContract.Priority < defaultConfigContract.Priority)
				                                defaultConfigContract = configPolicyContract;
                        }
                    }
                            }
                }
            }
                    }
                    catch (Exception ex)
                    {
                        // A failure on one value is logged and the loop moves on, so one bad item
                        // does not stop the selection.
                        Logger.Exception(ex, "Failed to get policy CI {0}", valueName);
                    }
                }

                // With no config policy found, an empty contract is used, and every getter then
                // returns that contract's defaults.
                if (defaultConfigContract == null)
                {
                    Logger.Info("No default ACS config policy");
                    _configPolicy = new ApplicationControlConfigPolicyContract();
                }
                else
                {
                    _configPolicy = defaultConfigContract;
                }
            }
            catch (Exception ex)
            {
                // Any other failure, such as from the registry read, is logged and leaves
                // _configPolicy as the empty contract set by Initialise.
                Logger.Exception(ex, "Failed to load ACS ConfigPolicy");
            }
        }

        /// <summary>
        /// Returns false when the location lookup fails or the integrity check reports a problem.
        /// Returns true when the check says ok or returns no rows. Exceptions from opening or
        /// querying reach the caller, which treats them as corruption.
        /// </summary>
        private bool CheckClientItemDatabase(Data.Contracts.Agent.ClientItems.IClientItemsManager cim)
        {
            string clientItemDatabasePath = string.Empty;
            try
            {
                clientItemDatabasePath = GetClientItemDatabaseLocation(cim);
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, System.Diagnostics.TraceEventType.Warning, "Failed to get CI DB location");
                return false;
            }

            string connectionString = string.Format("Data Source={0};BinaryGUID=False;", clientItemDatabasePath);
            // FailIfMissing makes Open throw for a missing file instead of creating a new empty
            // database that would then pass the check.
            using (var dbConn = new System.Data.SQLite.SQLiteConnection(String.Format("{0};FailIfMissing=True;", connectionString)))
            {
                dbConn.Open();

                // SQLite's integrity_check returns a single row "ok" for a healthy database,
                // otherwise one row per problem found.
                using (System.Data.SQLite.SQLiteDataReader reader = dbConn.ExecuteReader("pragma integrity_check;"))
                {
                    if (reader.Read())
                    {
                        string result = reader.GetString(0);
                        if (string.Equals(result, "ok", StringComparison.InvariantCultureIgnoreCase))
                        {
                            return true;
                        }

                        // The first problem row and all remaining rows are gathered into a single
                        // error log entry.
                        StringBuilder sb = new StringBuilder();
                        sb.AppendLine("ACS ClientItemDatabase CheckCorruptionState returned corrupted:");
                        sb.AppendLine(result);
                        while (reader.Read())
                        {
                            sb.AppendLine(reader.GetString(0));
                        }
                        Logger.Error(sb.ToString());
                        return false;
                    }
                }
                // An empty result is logged but still treated as healthy by the return below.
                Logger.Error("ACS CheckCorruptionState pragma check returned no results");
            }

            return true;
        }

        private string GetClientItemDatabaseLocation(Data.Contracts.Agent.ClientItems.IClientItemsManager cim)
        {
            // Uses reflection to call a non-public instance method on the runtime type of the
            // manager. If no such method exists, GetMethod returns null and Invoke throws, which
            // the caller logs and treats as corruption.
            return (string) cim.GetType().GetMethod("GetDatabaseLocation", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(cim, null);
        }

        /// <summary>
        /// Reads the registry on every call. It collects the application control policies and, as a
        /// side effect, selects the config policy again by the same lowest-Priority rule, so the
        /// numeric properties can change after each read.
        /// </summary>
        public object Policies
        {
            get
            {
                var retVal = new ApplicationControlPolicies();
                // A corrupted database returns an empty list without touching _configPolicy.
                if (_dbCorrupted)
                {
                    Logger.Warning("ApplicationControlConfiguration - ClientItem DB corrupted : returning no policies");
                    return retVal; //no policies...
                }

                var ourPolicies = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Policies\Elderen\AMS\Policies", false);
                ApplicationControlConfigPolicyContract defaultConfigContract = null;
                // A missing key yields no policies and also resets the config policy to an empty
                // contract.
                if (ourPolicies == null)
                {
                    _configPolicy = new ApplicationControlConfigPolicyContract();
                    return retVal;
                }

                foreach (var valueName in ourPolicies.GetValueNames())
                {
                    try
                    {
                        Guid policyCIGuid;
                        if (!Guid.TryParse(valueName, out policyCIGuid))
                            continue;
                        // Get the CI:
                        using (var ci = CIM.GetRawClientItem(policyCIGuid))
                        {
                            if (ci != null)
                            {
                                if (ci.SubTypeId == ClientItemSubTypes.Policy.ApplicationControlPolicyId)
                                {
                                    // The cast needs CIM to be the concrete ClientItemManager; any
                                    // other implementation throws here, and the per-value catch
                                    // logs it and skips that item.
                                    var classicPolicy = ci.ToComClientItem((ClientItemManager)CIM);
                                    if (classicPolicy != null)
                                    {
                                        retVal.Add(classicPolicy);
                                    }
                                }
                                else if (ci.SubTypeId == ClientItemSubTypes.Policy.ApplicationControlConfigPolicyId)
                                {
                                    var configPolicyContract = ci.InnerContract as ApplicationControlConfigPolicyContract;
                                    if(configPolicyContract != null)
                                    {
                                        // Use this one as the ACS config policy
                                        if (defaultConfigContract == null)
                                            defaultConfigContract = configPolicyContract;
                                        else
                                        {
                                            // if there are multiple ones override the old Priority field
                                            if (configPolicyContract.Priority < defaultConfigContract.Priority)
                                                defaultConfigContract = configPolicyContract;
                    }
                }
            }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Exception(ex, "Failed to get policy CI {0}", valueName);
                    }
                }

                // Unlike LoadConfigPolicy's early exits, this also replaces a previously chosen
                // config policy with an empty contract when none is found now.
                if (defaultConfigContract == null)
                {
                    Logger.Info("No default ACS config policy");
                    _configPolicy = new ApplicationControlConfigPolicyContract();
                }
                else
                {
                    _configPolicy = defaultConfigContract;
                }

                return retVal;
            }
        }

        /// <summary>
        /// These getters read whichever config policy is currently selected, so a Policies read can
        /// change what they return.
        /// </summary>
        public uint MaxWaitForQueue
        {
            get { return (uint)_configPolicy.MaxWaitForQueueTime; }
        }

        public uint MaxWaitInQueue
        {
            get { return (uint)_configPolicy.MaxWaitInQueueTime; }
        }

        public uint MaxPreprocessing
        {
            get { return (uint)_configPolicy.MaxPreprocessingTime; }
        }

        public uint MaxProcessing
        {
            get { return (uint)_configPolicy.MaxProcessingTime; }
        }

        public uint CleanupInterval
        {
            get { return (uint)_configPolicy.CleanupThreadInterval; }
        }

        public uint ExpireHash
        {
            get { return (uint)_configPolicy.ExpireHashInterval; }
        }

        public uint PauseProcess
        {
            get { return (uint)_configPolicy.PauseProcessMillseconds; }
        }

        public uint ThreadsPerProcessor
        {
            get { return (uint)_configPolicy.ThreadsPerProcessor; }
        }

        public uint MinClientItemRefresh
        {
            get { return (uint)_configPolicy.MinClientItemRefresh; }
        }

        public string DefaultQuarantinePath
        {
            get { return _configPolicy.QuarantinePath; }
        }

        public bool AllowUserRequestedElevation
        {
            get { return _configPolicy.AllowUserRequestedElevation; }
        }

        public string UserRequestedElevationStrings
        {
            get {
                // Returns the policy's elevation strings as serialised XML text, or an empty
                // string when there is no policy or no strings.
                if (_configPolicy != null && _configPolicy.UserElevationStrings != null)
                    return _configPolicy.UserElevationStrings.OuterXml;
                return string.Empty;
            }
        }

        public string PathExclusionString
        {
            get {
                // Joins the exclusions with newline characters; for example, two paths a and b
                // become "a\nb". An empty collection gives "".
                if (_configPolicy != null && _configPolicy.PathExclusions != null)
                    return string.Join("\n", _configPolicy.PathExclusions);
                return string.Empty;
            }
        }

        public bool MemoryProtectionsEnabled
        {
            // Returns false when no policy is set, rather than reading through a null reference.
            get { return _configPolicy != null && _configPolicy.MemoryProtectionsEnabled; }
        }

        public bool AllowJITElevation
        {
            get { return _configPolicy.AllowJITElevation; }
        }

        public bool LoadSystemTrayIcon
        {
            get { return _configPolicy.LoadSystemTrayIcon; }
        }

        /// <summary>
        /// Only records that it was called; event data reaches the agent through NotifyEvent.
        /// </summary>
        [Obsolete("should use NotifyEvent method")]
        public void NotifyProcessFeedback(uint processId, string policyId, string fileHash, string fileLocation, string userSid, string parentFileHash, string secondaryFileHash, string commandline, ACSInterop.IPropertyBag PropertyBag)
        {
            try
            {
                Logger.Error("NotifyProcessFeedback was called.");
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, "Failed to log event");
            }
        }

        /// <summary>
        /// Static, so a justification can be stored without a configuration instance; any failure
        /// is logged and not thrown to the caller.
        /// </summary>
        public static void RecordUserJustification(ACJustificationInternal justification)
        {
            try
            {
                var db = AcsEventDatabase.GetDatabase();
                db.AddJustification(justification);
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, "Failed to log event");
            }
        }

        /// <summary>
        /// Runs on a task-pool thread and creates the display object by CLSID while impersonating
        /// the user whose token was passed in. The message is shown only if that object implements
        /// IDisplayBalloon.
        /// </summary>
        private static void NotifyUserMessageState(Object state)
        {
            try
            {
                var um = (UserMessage)state;
                using (um.Identity.Impersonate())
                {
                    Type displayMessageType = Type.GetTypeFromCLSID(DisplayUserMessageClsid);
                    IDisplayBalloon objDisplayMessage = Activator.CreateInstance(displayMessageType) as IDisplayBalloon;
                    if (objDisplayMessage != null)
                        objDisplayMessage.DisplayMessage(um.Title, um.Message, (int)um.Icon);
                    um.Identity.Dispose();
                }
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, "Failed to NotifyUserMessage");
            }
        }

        // Notifies end user by balloon, if Agent is running in the user session.
        public void NotifyUserMessage(Int64 userHandle, UInt32 sessionId, string title, string message, UInt32 nIcon, UInt32 nTimeout)
        {
            try
            {
                // The identity is built on the caller's thread, so a bad token handle throws into
                // the catch below rather than inside the task.
                var userMessage = new UserMessage
                {
                    Identity = new WindowsIdentity(new IntPtr(userHandle)),
                    SessoinId = sessionId,
                    Title = title,
                    Message = message,
                    Icon = nIcon,
                    Timeout = nTimeout,
                };
                // Fire-and-forget: the COM caller returns at once, and failures inside the task
                // are only logged there.
                Task.Factory.StartNew(NotifyUserMessageState, userMessage);
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, "Failed to NotifyUserMessage - CreateTask");
            }
        }

        public void NotifyEvent([In] ref ACSInterop.EventProperties EventProperties)
        {
            // There is no catch here, so an exception from Enqueue goes back to the COM caller as
            // a failure HRESULT.
            _eventProcessor.Enqueue(EventProperties);
        }

        /// <summary>
        /// ServicePointManager settings are process-wide, so this affects every
        /// ServicePointManager-based connection in the process, not only this class's. A failure is
        /// logged as a warning and construction goes on.
        /// </summary>
        private void EnsureTlsSettings()
        {
            try
            {
                // ACS should use TLS 1.2 for all communications (.net framework defaults to TLS 1.0):
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, System.Diagnostics.TraceEventType.Warning, "Failed to configure TLS Security.");
            }
        }

        #region com interface cast support

        //IID_IMarshal
        //Value: 00000003-0000-0000-C000-000000000046.
        private static readonly Guid IID_IMarshal = new Guid("00000003-0000-0000-C000-000000000046");
        //IID_IManagedObject (={C3FCC19E-A970-11d2-8B5A-00A0C9B7C9C4})
        //Value: C3FCC19E-A970-11d2-8B5A-00A0C9B7C9C4.
        private static readonly Guid IID_IManagedObject = new Guid("C3FCC19E-A970-11d2-8B5A-00A0C9B7C9C4");

        /// <summary>
        /// Refusing IMarshal and IManagedObject turns off the runtime's own answers for those two,
        /// so a managed caller sees an ordinary COM object rather than unwrapping to the managed
        /// one. All other interface ids fall through to default handling.
        /// </summary>
        CustomQueryInterfaceResult ICustomQueryInterface.GetInterface(ref Guid iid, out IntPtr ppv)
        {
            ppv = IntPtr.Zero; 
            if (iid == IID_IMarshal || iid == IID_IManagedObject)
            {
                // indicating that the requested interface is not supported.
                return CustomQueryInterfaceResult.Failed;
            }
            else if (ppv != IntPtr.Zero)
            {
                return CustomQueryInterfaceResult.Handled;
            }
            else
            {
                // indicating that the interface should be handled by the default implementation
                return CustomQueryInterfaceResult.NotHandled;
            }
        }

        #endregion //com interface cast support

        /// <summary>
        /// CLSID of the object that NotifyUserMessageState creates under impersonation to show the
        /// message.
        /// </summary>
        private static readonly Guid DisplayUserMessageClsid = new Guid("35f38690-3019-40f7-aa31-48db3a324922");

        /// <summary>
        /// The selected config policy, replaced by LoadConfigPolicy and by each Policies read; the
        /// getters read it.
        /// </summary>
        private ApplicationControlConfigPolicyContract _configPolicy;
        private EventProcessor _eventProcessor;
        /// <summary>
        /// Set only by LoadConfigPolicy; while true, Policies returns an empty list.
        /// </summary>
        private bool _dbCorrupted;
    }
}
