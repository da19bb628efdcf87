using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Management;
using System.Management.Instrumentation;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml;
using Elderen.Agent.Management;
using Elderen.Agent.Security.Cryptography.Algorithms;
using Elderen.Agent.Util;
using Elderen.Data.Contracts.Agent;
using Elderen.Data.Contracts.Agent.Events;
using Microsoft.Win32;
using Zendedex.Security;
using Zendedex.Security.Cryptography.Algorithms;
using Elderen.Diagnostics;
using Elderen.HttpConfig;
using BaseEvent = Elderen.Data.Contracts.Agent.Events.BaseEvent;

namespace Elderen.Agent.Management
{
    /// <summary>
    /// Exposed to WMI as an entity. The static members carry the registry, certificate and event
    /// logic, while instances only back the two probe properties. EnumerateAgent and GetAgent both
    /// return the single static _agent rather than building new instances.
    /// </summary>
    [ManagementEntity(Name="ElderenAgent", Singleton=false)]
    public class CoreManagementAgent : ManagementAgent
    {

        #region Static Methods

        /// <summary>
        /// Shared instance returned by EnumerateAgent and GetAgent. It is created through the
        /// private constructor during static initialization, so an exception there would surface as
        /// a type initialization failure on first use of the class.
        /// </summary>
        private static CoreManagementAgent _agent = new CoreManagementAgent(true);

        #region Registry Keys

        #region Policy Key

        /// <summary>
        /// The Policy key
        /// </summary>
        private const string AmsPolicyKey = @"SOFTWARE\Policies\Elderen\AMS";

        /// <summary>
        /// Retrieves the AmsPolicyKey key
        /// </summary>
        /// <param name="writable"></param>
        /// <returns></returns>
        internal static RegistryKey GetAmsPolicyKey(bool writable = false)
        {
            // Opens the policy key with the requested access, creating it first when it is
            // missing. After creation the key is opened again, so the caller gets the access mode
            // it asked for. Creating under the local machine hive needs administrative rights, so
            // the create can throw; the callers in this class all call it inside try blocks. The
            // caller owns and must dispose the returned key.
            var key = Registry.LocalMachine.OpenSubKey(AmsPolicyKey, writable);
            if (key == null)
            {
                Registry.LocalMachine.CreateSubKey(AmsPolicyKey);
                key = Registry.LocalMachine.OpenSubKey(AmsPolicyKey, writable);
            }
            return key;
        }



        /// <summary>
        /// Value names under the policy key, except AgentIdOverride and UuidCache, which are read
        /// and written under the agent settings key. Each getter below supplies its own default
        /// when its value is absent.
        /// </summary>
        private const string BaseUrlEntry = @"BaseUrl";
        private const string InstallCodeEntry = @"InstallCode";
        private const string BaseUrlOverrideEntry = @"BaseUrlOverride";
        private const string RegistrationDelayEntry = @"RegistrationDelay";
        private const string ValidateCertChain = @"ValidateCertChain";
        private const string RegistrationDelayMaxEntry = @"RegistrationDelayMax";
        private const string CompressAllEvents = @"CompressAllEvents";
        private const string CompressEventsOverXBytes = @"CompressEventsOverXBytes";
        private const string RequireSignedClientItems = @"RequireSignedClientItems";
        private const string ValidateServerCertificateEntry = @"ValidateServerCertificate";
        private const string ClockSkewEntry = @"ClockSkew";
        private const string DisableCallbackListenerEntry = @"DisableCallbackListener";
        private const string AgentIdEntry = @"AgentIdOverride";
        private const string UuidCacheEntry = @"UuidCache";
        private const string SqliteWalMode = @"SqliteWalMode";
        private const string TrustedCloudServiceDomainsOverrideEntry = @"TrustedCloudServiceDomainsOverride";
        

        /// <summary>
        /// Returns the override URL only when it is stored as a string value. A missing value,
        /// another value kind or a registry failure yields null, and failures are logged.
        /// </summary>
        public static string GetAmsBaseUrlOverride()
        {
            try
            {
                using (var amsPolicyKey = GetAmsPolicyKey())
                {
                    var entry = amsPolicyKey?.GetValue(BaseUrlOverrideEntry) as string;
                    if (entry != null)
                    {
                        return entry;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, "Failed to read Ams BaseUrl Override");
            }
            return null;
        }

        /// <summary>
        /// Clears the 'registry' AmsBaseUrlOverride.
        /// </summary>
        public static void ClearAmsBaseUrlOverride()
        {
            // The value is deleted only after checking that it exists, because DeleteValue throws
            // when the named value is absent. Opening the key writable can fail without rights;
            // that failure is logged and swallowed.
            try
            {
                using (var amsPolicyKey = GetAmsPolicyKey(true))
                {
                    if (amsPolicyKey?.GetValue(BaseUrlOverrideEntry) != null)
                    {
                        amsPolicyKey.DeleteValue(BaseUrlOverrideEntry);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, "Failed to clear Ams BaseUrl Override");
            }
        }

        /// <summary>
        /// Writes the override as a string value, which from then on takes precedence in
        /// GetAmsBaseUrl. AttachedPlatformId is looked up by the effective base URL, so the
        /// attached platform id changes along with it. An already cached certificate-validation
        /// flag is kept as it is. A null URL makes SetValue throw, and that exception is logged and
        /// swallowed.
        /// </summary>
        public static void SetAmsServerOverrideUrl(string newUrl)
        {
            try
            {
                using (var amsPolicyKey = GetAmsPolicyKey(true))
                {
                    amsPolicyKey.SetValue(BaseUrlOverrideEntry, newUrl);
                }
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, "Failed to clear Ams BaseUrl Override");
            }
        }


        /// <summary>
        /// Reads the original base URL value and ignores any override. Unlike the override getter,
        /// failures here are swallowed without logging.
        /// </summary>
        public static string GetAmsBaseUrlOriginal()
        {
            try
            {
                using (var amsPolicyKey = GetAmsPolicyKey())
                {
                    var entry = amsPolicyKey?.GetValue(BaseUrlEntry) as string;
                    if (entry != null)
                    {
                        return entry;
                    }
                }
            }
            catch (Exception)
            {
                
            }
            return null;
        }

        /// <summary>
        /// Determines whether the AmsBaseUrl registry entry has been overriden.
        /// </summary>
        public static bool IsAmsBaseUrlBeenOverriden
        {
            // True when an override is present as a string value, because that is the only case in
            // which GetAmsBaseUrlOverride returns non-null.
            get { return GetAmsBaseUrlOverride() != null; }
        }

        /// <summary>
        /// Reads DisableTaskExecutorDelay from the settings key, not the policy key, and inverts
        /// it: a DWORD 1 gives false (delay off) and a DWORD 0 gives true. A missing value keeps
        /// the default true. A string that Convert.ToBoolean cannot parse throws before the
        /// assignment, so the result also stays true.
        /// </summary>
        public static bool GetIsRandomDelayEnabled()
        {
            var val = true;
            try
            {
                using (var amsPolicyKey = GetAmsSettingsKey())
                {
                    var dtkey = amsPolicyKey.GetValue(@"DisableTaskExecutorDelay");
                    if (dtkey != null)
                    {
                        val = !Convert.ToBoolean(dtkey);
                    }
                }
            }
            catch (Exception)
            {
            }
            return val;
        }

        ///<summary>
        /// Retrieves the Ams* Settings Server
        ///</summary>
        internal const string AmsSettingsKey = @"SOFTWARE\Elderen\Agent";

        /// <summary>
        /// Retrieves the AmsSettings key
        /// </summary>
        internal static RegistryKey GetAmsSettingsKey(bool writable = false)
        {
            // Same open-or-create pattern as the policy key, applied to the agent settings key;
            // the caller disposes the result.
            var key = Registry.LocalMachine.OpenSubKey(AmsSettingsKey, writable);
            if (key == null)
            {
                Registry.LocalMachine.CreateSubKey(AmsSettingsKey);
                key = Registry.LocalMachine.OpenSubKey(AmsSettingsKey, writable);
            }
            return key;
        }

        /// <summary>
        /// Holds one string value per base URL, named by the URL and containing the attached
        /// platform id. It also holds one subkey per platform id, which stores server details such
        /// as the certificate thumbprint.
        /// </summary>
        private const string AmsSettingsServersKey = @"SOFTWARE\Elderen\Agent\KnownServers";

        /// <summary>
        /// Retrieves the known servers key
        /// </summary>
        internal static RegistryKey GetAmsSettingsServersKey(bool writable = false)
        {
            // Open-or-create for the known-servers key. AttachedPlatformId reads and writes its
            // URL-named values here, and GetAmsServerKey opens platform subkeys beneath it.
            var key = Registry.LocalMachine.OpenSubKey(AmsSettingsServersKey, writable);
            if (key == null)
            {
                Registry.LocalMachine.CreateSubKey(AmsSettingsServersKey);
                key = Registry.LocalMachine.OpenSubKey(AmsSettingsServersKey, writable);
            }
            return key;
        }

        /// <summary>
        /// Retrieves the key of a known server by its platform id
        /// </summary>
        internal static RegistryKey GetAmsServerKey(Guid platformId, bool writable = false)
        {
            // Platform subkeys are named with the braced GUID format, so a given id maps to one
            // subkey name. A read also creates the subkey when it is missing. Writable access is
            // requested on both the parent key and the subkey.
            var serversKey = GetAmsSettingsServersKey(writable);
            var key = serversKey.OpenSubKey(platformId.ToString("B"), writable);
            if (key == null)
            {
                serversKey.CreateSubKey(platformId.ToString("B"));
                key = serversKey.OpenSubKey(platformId.ToString("B"), writable);
            }
            return key;
        }


        /// <summary>
        /// Determines whether an agent reboot is pending from the <c>RebootRequired</c> FILETIME
        /// marker under the agent settings key, checking the 64-bit registry view first and then
        /// the 32-bit view. A marker older than one day is not reported as pending.
        ///
        /// Only the key presence and the value itself are read — no registry values are written.
        /// </summary>
        public static bool GetIsPendingAgentReboot()
        {
            // The 64-bit view is checked first. It decides on its own whenever it holds a readable
            // marker, even a stale one that yields false. The 32-bit view is consulted only when
            // the 64-bit view has no usable marker.
            if (TryGetPendingRebootFromView(RegistryView.Registry64, out var pending64))
            {
                Logger.Verbose("Pending agent reboot marker found in 64-bit registry view (pending={0}).", pending64);
                return pending64;
            }
            if (TryGetPendingRebootFromView(RegistryView.Registry32, out var pending32))
            {
                Logger.Verbose("Pending agent reboot marker found in 32-bit (WOW6432Node) registry view (pending={0}).", pending32);
                return pending32;
            }
            Logger.Verbose("No pending agent reboot marker found in either registry view; not pending a reboot.");
            return false;
        }

        /// <summary>
        /// Reads the <c>RebootRequired</c> FILETIME marker from the given registry view.
        /// Returns <c>true</c> when a valid marker exists; <paramref name="isPending"/> is then set
        /// when the marker is no older than one day.
        /// Returns <c>false</c> if the marker is absent, unreadable, or any registry access fails.
        /// Only the key presence and the value itself are read — no registry values are written.
        /// </summary>
        private static bool TryGetPendingRebootFromView(RegistryView view, out bool isPending)
        {
            // isPending is cleared first, so every false return leaves it false. Any failure along
            // the way is swallowed and reported as no marker, which lets the caller try the other
            // view. This includes a non-string value, which makes the cast throw, and text that is
            // not a number.
            isPending = false;
            try
            {
                using (var hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view))
                {
                    using (var settingsKey = hklm.OpenSubKey(AmsSettingsKey, false))
                    {
                        using (var rebootRequired = settingsKey?.OpenSubKey("RebootRequired"))
                        {
                            // The marker is the key's default (unnamed) value, read as a string of
                            // decimal digits.
                            var val = (string)rebootRequired?.GetValue("");
                            if (string.IsNullOrEmpty(val))
                            {
                                return false;
                            }
                            // The text is a FILETIME count of 100-nanosecond intervals since 1601
                            // UTC. A value outside the range DateTime can hold throws and is
                            // treated as no marker.
                            var requested = DateTime.FromFileTimeUtc(long.Parse(val));
                            // Only a reboot requested within the last day counts.
                            isPending = requested > DateTime.UtcNow.AddDays(-1);
                            // Returning true tells the caller that this view held a valid marker,
                            // so the search stops even when the marker is older than a day. For
                            // example, a marker written 12 hours ago yields pending, while one
                            // written 2 days ago yields a found marker that is not pending.
                            return true;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Gets the base installation folder of the agent.
        /// </summary>
        public static string GetAgentBaseInstallPath()
        {
            // Unlike the other getters, this opens the settings key without creating it and has no
            // try block, so a registry access failure reaches the caller. A missing key or value
            // only leads to the fallback. The value is taken through ToString, so any value kind
            // is accepted.
            string baseFolder = null;            
            using (var key = Registry.LocalMachine.OpenSubKey(AmsSettingsKey))
            {
                if (key != null)
                {
                    var val = key.GetValue(@"InstallFolder");
                    if (val != null)
                    {
                        // Found install folder value
                        baseFolder = val.ToString();
                    }
                    else
                    {
                        Logger.Verbose("Unable to find \"InstallFolder\" in registry key \"HKLM\\{0}\".", AmsSettingsKey);
                    }
                }
                else
                {
                    Logger.Verbose("Unable to open agent registry key \"HKLM\\{0}\".", AmsSettingsKey);
                }
            }
            // The fallback expands the program files environment variable, so it follows whatever
            // that variable holds for the current process.
            if (baseFolder == null)
            {
                // Fallback in case the Installer key could not be found.
                baseFolder = Environment.ExpandEnvironmentVariables(@"%ProgramFiles%\Dratanor\Privilege Manager\");
            }
            return baseFolder;
        }

        /// <summary>
        /// Retrieves the AmsBaseUrl registry entry.
        /// </summary>
        public static string GetAmsBaseUrl()
        {
            // The override value wins whenever it exists, whatever its kind; the original value is
            // read only when the override is absent. The chosen value must be a string to be
            // returned, so an override stored as a DWORD hides the original and gives null.
            // Failures are swallowed and give null, which callers treat as unconfigured.
            try
            {
                using (var amsPolicyKey = GetAmsPolicyKey())
                {
                    var entry = amsPolicyKey?.GetValue(BaseUrlOverrideEntry);
                    if (entry == null)
                    {
                        entry = amsPolicyKey?.GetValue(BaseUrlEntry);
                    }
                    var baseUrl = entry as string;
                    if (baseUrl != null)
                    {
                        return baseUrl;
                    }
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Gets a local value that determines whether the server certificate must be validated,
        /// either because a persistent registry value requests it or because its URL matches
        /// a trusted cloud service domain. Once determined it will never be
        /// re-evaluated without a full agent restart. This value is determined and cached
        /// lazily the first time this method is called.
        /// </summary>
        private static bool? __ServerCertificateMustBeValidated = null;
        /// <summary>
        /// Serializes the first computation and all later reads of the cached flag, because the
        /// cache is a plain nullable static field shared by all threads.
        /// </summary>
        private static readonly object __ServerCertificateMustBeValidatedLock = new object();
        public static bool GetServerCertificateMustBeValidated()
        {
            lock (__ServerCertificateMustBeValidatedLock)
            {
                // Once true or false has been cached, it is returned from then on. The early false
                // returns for a missing URL, a missing key or an exception do not store a value,
                // so the next call computes the flag again.
                if (__ServerCertificateMustBeValidated.HasValue)
                {
                    return __ServerCertificateMustBeValidated.Value;
                }

                try
                {
                    var baseUrl = GetAmsBaseUrl();
                    if (string.IsNullOrEmpty(baseUrl) || string.IsNullOrWhiteSpace(baseUrl))
                    {
                        Logger.Error("The ServerCertificateMustBeValidated flag could not be computed due to a null/empty Base URL.");
                        return false;
                    }

                    // The key is opened writable because a domain match writes its result back
                    // into the registry.
                    using (var amsPolicyKey = GetAmsPolicyKey(true))
                    {
                        if (amsPolicyKey == null)
                        {
                            return false;
                        }
                        var validateServerCertificate = amsPolicyKey.GetValue(ValidateServerCertificateEntry);
                        // Only a DWORD value is honoured, and only its lowest bit. The values 1 or
                        // 3 force true, while 0 or 2 fall through to the domain check rather than
                        // forcing false. Any other value kind is ignored.
                        if (validateServerCertificate is int)
                        {
                            int validateServerCertificateFlags = (int) validateServerCertificate;
                            if ((validateServerCertificateFlags & 1) != 0)
                            {
                                __ServerCertificateMustBeValidated = true;
                                Logger.Info($"The ServerCertificateMustBeValidated flag was set to true for Base URL \"{baseUrl}\" via a persistent registry value.");
                                return __ServerCertificateMustBeValidated.Value;
                            }
                        }

                        // new Uri throws for a relative or malformed base URL; that lands in the
                        // catch and returns an uncached false. The override domain list comes from
                        // the same key, so a registry override changes which hosts count as
                        // cloud-hosted.
                        var trustedCloudServiceDomain = FindTrustedCloudServiceDomain(new Uri(baseUrl), amsPolicyKey.GetValue(TrustedCloudServiceDomainsOverrideEntry));
                        if (trustedCloudServiceDomain != null)
                        {
                            __ServerCertificateMustBeValidated = true;

                            // Save the value so it does not need to be parsed again in the future and can even be changed manually
                            amsPolicyKey.SetValue(ValidateServerCertificateEntry, 1, RegistryValueKind.DWord);

                            Logger.Info($"The ServerCertificateMustBeValidated flag was set to true for Base URL \"{baseUrl}\" due to a domain match with cloud server domain \"{trustedCloudServiceDomain}\".");
                            return __ServerCertificateMustBeValidated.Value;
                        }
                    }

                    // Reached when the flag bit is clear and no domain matches. This false is
                    // stored in the cache just like the true results above.
                    __ServerCertificateMustBeValidated = false;
                    Logger.Info($"The ServerCertificateMustBeValidated flag was set to false for Base URL \"{baseUrl}\" due to no domain matches with any cloud server domains.");
                    return __ServerCertificateMustBeValidated.Value;
                }
                catch (Exception ex)
                {
                    Logger.Exception(ex, "Failed to compute value for the ServerCertificateMustBeValidated flag.");
                    return false;
                }
            }
        }

        /// <summary>
        /// Finds a trusted cloud service domain that corresponds to the specified base URI.
        /// This method iterates through a list of trusted cloud service domains and checks if
        /// the host of the base URI ends with any of the domains. If a match is found, the domain is returned.
        /// If no match is found, it returns null.
        /// </summary>
        /// <param name="baseUri">The base URI to check against the trusted cloud service domains.</param>
        /// <param name="trustedCloudServiceDomainsOverride">A semicolon separated list of domains that replaces the default list, if any.</param>
        /// <returns>The trusted cloud service domain if found; otherwise, null.</returns>
        public static string FindTrustedCloudServiceDomain(Uri baseUri, object trustedCloudServiceDomainsOverride)
        {
            // Starts from the built-in list. A non-blank string override replaces that list rather
            // than extending it; a null, non-string or blank override keeps the defaults.
            var trustedCloudServiceDomains = TrustedCloudServiceDomainsDefault;

            // The override flag can be the empty string
            if (trustedCloudServiceDomainsOverride is string domainsString)
            {
                if (!string.IsNullOrEmpty(domainsString) && !string.IsNullOrWhiteSpace(domainsString))
                {
                    // Empty segments are dropped, and each remaining domain is trimmed,
                    // lower-cased with the invariant culture and given a leading dot. For example,
                    // " Example.COM ;;other.org" becomes ".example.com" and ".other.org". An
                    // override made only of separators and spaces leaves an empty list, so nothing
                    // matches.
                    var rawDomains = domainsString.Split(new[]{';'}, StringSplitOptions.RemoveEmptyEntries);
                    trustedCloudServiceDomains = new List<string>();
                    foreach (var rawDomain in rawDomains)
                    {
                        var domain = rawDomain?.Trim().ToLower(CultureInfo.InvariantCulture);
                        if (!string.IsNullOrEmpty(domain))
                        {
                            // The leading dot makes the suffix match fall on a label boundary.
                            // With ".example.com", the host "a.example.com" matches, but
                            // "badexample.com" and the bare "example.com" do not.
                            if (domain[0] != '.')
                            {
                                domain = "." + domain;
                            }
                            trustedCloudServiceDomains.Add(domain);
                        }
                    }
                }
            }

            // The host is lower-cased the same way, and the first domain in list order whose
            // suffix matches is returned. baseUri must be absolute, because reading Host from a
            // relative Uri throws.
            var host = baseUri.Host.ToLower(CultureInfo.InvariantCulture);
            return trustedCloudServiceDomains.FirstOrDefault(domain => host.EndsWith(domain));
        }

        /// <summary>
        /// Works out whether the agent should listen for console-initiated callback connections,
        /// purely from already-read configuration.
        /// The listener stays off when no Base URL is configured, the server resolves to the
        /// Azure Service Bus relay (an internet client) or to a cloud-hosted server
        /// domain, or when the DisableCallbackListener policy value is set (or cannot be read
        /// as a number); otherwise it is on.
        /// </summary>
        /// <param name="baseUrl">The configured Base URL (null or empty when unconfigured).</param>
        /// <param name="trustedCloudServiceDomainsOverride">The TrustedCloudServiceDomainsOverride policy value, if any.</param>
        /// <param name="disableCallbackListener">The DisableCallbackListener policy value, if any.</param>
        /// <param name="reason">Receives a human-readable explanation of the decision.</param>
        public static bool ComputeCallbackListenerEnabled(string baseUrl, object trustedCloudServiceDomainsOverride, object disableCallbackListener, out string reason)
        {
            // Checks run in a fixed order and the first one that applies decides. A relay or cloud
            // URL therefore disables the listener whatever the DisableCallbackListener value says.
            // The method reads no registry itself; IsCallbackListenerEnabled supplies the values.
            if (string.IsNullOrWhiteSpace(baseUrl))
            {
                reason = "no Privilege Manager Base URL is configured";
                return false;
            }
            // TryCreate keeps a malformed URL from throwing here; it becomes a disabled result
            // with its own reason.
            if (!Uri.TryCreate(baseUrl, UriKind.Absolute, out var baseUri))
            {
                reason = $"the Base URL \"{baseUrl}\" is not valid";
                return false;
            }
            if (IsInternetClientUri(baseUri))
            {
                reason = "the agent reaches the server through the Azure Service Bus relay";
                return false;
            }
            var trustedCloudServiceDomain = FindTrustedCloudServiceDomain(baseUri, trustedCloudServiceDomainsOverride);
            if (trustedCloudServiceDomain != null)
            {
                reason = $"the server \"{baseUri.Host}\" is cloud-hosted (domain \"{trustedCloudServiceDomain}\")";
                return false;
            }
            // An absent value means not disabled. Convert.ToInt32 turns a DWORD 0, or the string
            // "0", into 0, which keeps the listener on. Any nonzero number turns it off.
            if (disableCallbackListener != null)
            {
                bool disabled;
                try
                {
                    disabled = Convert.ToInt32(disableCallbackListener) != 0;
                }
                catch (Exception)
                {
                    // A value that cannot be read as a number counts as set.
                    disabled = true;
                }
                if (disabled)
                {
                    reason = "the DisableCallbackListener registry value is set";
                    return false;
                }
            }
            reason = $"the server \"{baseUri.Host}\" is on-premises";
            return true;
        }

        /// <summary>
        /// The last reason written to the log. IsCallbackListenerEnabled compares against it to
        /// suppress repeated messages; it affects only logging, not the returned value.
        /// </summary>
        private static string __CallbackListenerReason = null;
        /// <summary>
        /// Determines (and logs a change of the reason for) the live value of the agent's
        /// callback-listener mode, from its registry configuration. Defaults to off on any read
        /// failure.
        /// </summary>
        public static bool IsCallbackListenerEnabled()
        {
            // Recomputed on every call, so registry edits take effect at the next check. Both
            // policy values are read from one open of the key. The base URL comes from
            // GetAmsBaseUrl, which opens the key again and applies the override rule.
            bool enabled;
            string reason;
            try
            {
                object trustedDomainsOverride = null;
                object disableCallbackListener = null;
                using (var policyKey = GetAmsPolicyKey())
                {
                    if (policyKey != null)
                    {
                        trustedDomainsOverride = policyKey.GetValue(TrustedCloudServiceDomainsOverrideEntry);
                        disableCallbackListener = policyKey.GetValue(DisableCallbackListenerEntry);
                    }
                }
                enabled = ComputeCallbackListenerEnabled(GetAmsBaseUrl(), trustedDomainsOverride, disableCallbackListener, out reason);
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, "Failed to read the callback listener settings.");
                enabled = false;
                reason = "its settings could not be read";
            }
            // Log the decision only when its reason changes, so periodic re-checks stay quiet.
            if (!string.Equals(reason, __CallbackListenerReason, StringComparison.Ordinal))
            {
                __CallbackListenerReason = reason;
                Logger.Info($"The callback listener is {(enabled ? "enabled" : "disabled")}: {reason}.");
            }
            return enabled;
        }

        /// <summary>
        /// Can be used in conjunction with
        /// Server.Ssl.ExternalClients.SetServerCertificateValidationCallbackAndClientRequirement(
        ///             Agent.CoreManagementAgent.ServerCertificateValidationCallback,
        ///             X509CertificateClientMode.NoClientCertificates)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="certificate"></param>
        /// <param name="chain"></param>
        /// <param name="sslPolicyErrors"></param>
        /// <returns></returns>
        public static bool ServerCertificateValidationCallback(
            object sender,
            X509Certificate certificate,
            X509Chain chain,
            System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            // When the validation flag is set, the check is strict and any policy error rejects
            // the certificate. Otherwise a clean result is accepted at once, and the rules below
            // relax only chain errors.
            if (CoreManagementAgent.GetServerCertificateMustBeValidated())
            {
                return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
            }
            if (sslPolicyErrors == System.Net.Security.SslPolicyErrors.None)
            {
                return true;
            }
            // Only chain errors may be passed over; a missing certificate or a name mismatch is refused.
            if ((sslPolicyErrors & ~System.Net.Security.SslPolicyErrors.RemoteCertificateChainErrors) != 0)
            {
                return false;
            }
            if ((sslPolicyErrors & System.Net.Security.SslPolicyErrors.RemoteCertificateChainErrors) != 0)
            {
                // If chain validation is off, or no chain was supplied, a certificate with only
                // chain errors is accepted without further checks.
                if (GetValidateServerCertificateChain() && chain != null)
                {
                    // A self-signed certificate has the same subject and issuer.
                    foreach (var chainStatus in chain.ChainStatus)
                    {
                        // Each status entry must be either exactly UntrustedRoot on a self-signed
                        // certificate, or NoError. For example, a self-signed certificate whose
                        // chain reports only UntrustedRoot passes. A CA-issued certificate with
                        // the same status is rejected, as is an entry that combines UntrustedRoot
                        // with another flag.
                        if (certificate.Subject == certificate.Issuer && chainStatus.Status == X509ChainStatusFlags.UntrustedRoot)
                        {
                            // Self signed certificates with an untrusted root are valid. 
                            continue;
                        }
                        if (chainStatus.Status != X509ChainStatusFlags.NoError)
                        {
                            Logger.Warning($"Server certificate \"{certificate.Subject}\" has chain error \"{chainStatus.Status}\".");
                            return false;
                        }
                    }
                }
            }

            // Reached in relaxed mode when only chain errors occurred and the chain check either
            // passed or was skipped.
            Logger.Trace($"Server certificate \"{certificate.Subject}\" is self-signed with an untrusted root.");
            return true;
        }

        /// <summary>
        /// Gets the InstallCode of the agent
        /// </summary>
        /// <returns></returns>
        public static string GetInstallCode()
        {
            // Only a string value is returned. A missing value, another kind or a failure gives
            // null without logging.
            try
            {
                using (var amsPolicyKey = GetAmsPolicyKey())
                {
                    if (amsPolicyKey != null)
                    {
                        var entry = amsPolicyKey.GetValue(InstallCodeEntry);
                        if (entry != null && entry is string)
                        {
                            return (string)entry;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Clears the InstallCode from the persisted registry value
        /// </summary>
        public static void ClearInstallCode()
        {
            // Checks for the value before deleting it, because DeleteValue throws on a missing
            // value. Failures are logged, not thrown.
            try
            {
                using (var amsPolicyKey = GetAmsPolicyKey(true))
                {
                    if (amsPolicyKey != null && amsPolicyKey.GetValue(InstallCodeEntry) != null)
                    {
                        amsPolicyKey.DeleteValue(InstallCodeEntry);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, "Failed to clear install code");
            }
        }

        /// <summary>
        /// Retrieves the Ams Base Agent Url
        /// </summary>
        public static string GetAmsBaseAgentUrl()
        {
            // Appends Agent/ to the effective base URL, adding a separator slash only when it is
            // missing. A base ending in app and one ending in app/ both give app/Agent/. SendEvent
            // and SendQueuedEvent pass this result to Uri, so they require a configured base URL.
            try
            {
                string baseUrl = GetAmsBaseUrl();

                if (String.IsNullOrEmpty(baseUrl))
                {
                    return null;
                }

                if (!baseUrl.EndsWith("/"))
                {
                    baseUrl += "/";
                }

                baseUrl += @"Agent/";

                return baseUrl;

            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// The attached platform Id
        /// </summary>
        public static Guid? AttachedPlatformId
        {
            // Looks up the value named by the effective base URL in the known-servers key and
            // parses it as a GUID. The URL text is used as given, so a URL with a trailing slash
            // and one without map to different entries, and changing the override switches the
            // attached platform. An unparseable value, an empty URL or a registry failure gives
            // null.
            get
            {
                try
                {
                    using (var amsSettingsServersKey = GetAmsSettingsServersKey())
                    {
                        var knownServer = GetAmsBaseUrl();
                        if (string.IsNullOrEmpty(knownServer))
                        {
                            Logger.Warning("Privilege Manager Base URL is currently NULL");
                            return default(Guid?);
                        }
                        var key = amsSettingsServersKey.GetValue(knownServer) as string;
                        Guid value;
                        if (key != null && Guid.TryParse(key, out value))
                        {
                            return value;
                        }
                    }
                }
                catch (Exception)
                {
                }
                return default(Guid?);
            }
            // Writes the GUID in its default hyphenated form under the current URL name, and skips
            // the write when the stored id already matches. With no base URL configured, the set
            // is a logged no-op. A stored value that does not parse is shown as <NotSet> in the
            // change log.
            internal set
            {
                try
                {
                    using (var amsSettingsServersKey = GetAmsSettingsServersKey(true))
                    {
                        var knownServer = GetAmsBaseUrl();
                        if (string.IsNullOrEmpty(knownServer))
                        {
                            Logger.Warning("Attempt to set AttachedPlatformId without current AmsUrl");
                            return;
                        }
                        var key = amsSettingsServersKey.GetValue(knownServer) as string;
                        Guid val = Guid.Empty;
                        if (!string.IsNullOrEmpty(key) && Guid.TryParse(key, out val))
                        {
                            if (val == value)
                            {
                                return; // no change
                            }
                        }
                        Logger.Info("Platform Identification has changed from {0} to {1}", val != Guid.Empty ? val.ToString() : @"<NotSet>", value);
                        amsSettingsServersKey.SetValue(knownServer, value.ToString());
                    }
                }
                catch (Exception ex)
                {
                    Logger.Exception(ex, "Attempt to set AttachedPlatformId failed");
                }
            }
        }

        /// <summary>
        /// Retrieves the server certificate
        /// </summary>
        public static X509Certificate2 ServerCertificate
        {
            // Resolves the certificate step by step: the attached platform id, its server subkey,
            // the stored Thumbprint, and then a thumbprint search of the server certificate store
            // on the local machine. The search passes validOnly false, so expired or untrusted
            // certificates are still returned. A missing step or a failure gives null.
            // GetAmsServerKey creates the platform subkey here if it did not exist.
            get
            {
                try
                {
                    var attachedPlatformId = CoreManagementAgent.AttachedPlatformId;
                    if (attachedPlatformId == null)
                    {
                        return null;
                    }

                    using (var amsServerKey = GetAmsServerKey(attachedPlatformId.Value))
                    {
                        var thumbprint = amsServerKey.GetValue(@"Thumbprint") as string;
                        if (string.IsNullOrEmpty(thumbprint))
                        {
                            return null;
                        }

                        X509Store certStore = new X509Store(CertLocationNameServer, StoreLocation.LocalMachine);
                        certStore.Open(OpenFlags.ReadOnly);

                        using (new Usable(() => certStore.Close()))
                        {
                            var certQuery = certStore.Certificates.Find(X509FindType.FindByThumbprint, thumbprint, false);
                            if (certQuery.Count > 0)
                            {
                                return certQuery[0];
                            }
                        }
                    }

                }
                catch (Exception)
                {
                }
                return null;
            }
        }



        /// <summary>
        /// Records the platform in three steps. First the attached platform id is stored under the
        /// current base URL. Next the server certificate thumbprint goes under that platform's
        /// subkey. Finally the trusted publisher certificates are added to the machine's trusted
        /// publishers store. Only the thumbprint of the server certificate is stored;
        /// ServerCertificate later looks it up in the server store. The last two steps have
        /// separate try blocks, so a failure writing the thumbprint does not stop the publisher
        /// import.
        /// </summary>
        internal static void SetPlatformDetails(Guid attachedPlatformId, ICertificate2 serverCertificate, IList<X509Certificate2> trustedPublisherCertificates)
        {
            // Set first so that the platform is attached before its details are written. The
            // setter is a no-op when no base URL is configured, yet the thumbprint below is still
            // written.
            AttachedPlatformId = attachedPlatformId;

            try
            {
                if (serverCertificate != null)
                {
                    using (var amsServerKey = CoreManagementAgent.GetAmsServerKey(attachedPlatformId, true))
                    {
                        amsServerKey.SetValue(@"Thumbprint", serverCertificate.Thumbprint);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, "Failed to SetPlatformDetails (Server Certificate");
            }
            try
            {
                // Opened read-write, which needs rights on the machine store. A failure here is
                // logged, and none of the publishers are added.
                var certStore = new X509Store(StoreName.TrustedPublisher, StoreLocation.LocalMachine);
                certStore.Open(OpenFlags.ReadWrite);

                // Tracks the thumbprints already handled in this call, so a certificate repeated
                // in the list is processed once. Null certificates and empty thumbprints are
                // skipped. A null list throws inside the try and is logged.
                var addedCertificates = new HashSet<string>();

                using (new Usable(certStore.Close))
                {
                    foreach (var trustedPublisherCertificate in trustedPublisherCertificates)
                    {
                        if (trustedPublisherCertificate == null)
                        {
                            continue;
                        }
                        if (String.IsNullOrEmpty(trustedPublisherCertificate.Thumbprint))
                        {
                            continue;
                        }
                        if (addedCertificates.Contains(trustedPublisherCertificate.Thumbprint))
                        {
                            continue;
                        }
                        addedCertificates.Add(trustedPublisherCertificate.Thumbprint);

                        // Adds the certificate only when the store has no certificate with that
                        // thumbprint, so calling again with the same list adds nothing new.
                        var test = certStore.Certificates.Find(X509FindType.FindByThumbprint, trustedPublisherCertificate.Thumbprint, false);
                        if (test.Count == 0)
                        {
                            certStore.Add(trustedPublisherCertificate);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, "Failed to SetPlatformDetails (Trusted Publisher Certificates");
            }
        }



        /// <summary>
        /// Stores the platform a registration returned (or OnRegistrationComplete brought): its id,
        /// the server certificate and the trusted publisher certificates (raw X.509 data).
        /// </summary>
        internal static void SetPlatformDetails(PlatformRegistration platform)
        {
            // Converts the raw bytes before anything is stored. A blob that X509Certificate2
            // cannot parse throws here, outside any try block, so nothing is written for that
            // registration. A null publisher list becomes an empty one.
            var serverCertificate = platform.ServerCertificate == null ? null : new Certificate2(new X509Certificate2(platform.ServerCertificate));
            var trustedPublishers = (platform.TrustedPublisherCertificates ?? new List<byte[]>()).Select(raw => new X509Certificate2(raw)).ToList();
            SetPlatformDetails(platform.PlatformId, serverCertificate, trustedPublishers);
        }

        /// <summary>
        /// Only a DWORD is honoured, and any nonzero value turns chain checking on. Missing values,
        /// other kinds and failures give false, which lets ServerCertificateValidationCallback
        /// accept chain errors in relaxed mode.
        /// </summary>
        public static bool GetValidateServerCertificateChain()
        {
            //get registry value that determines whether the server cert chain should be validated or not
            try
            {
                using (var amsPolicyKey = GetAmsPolicyKey())
                {
                    if (amsPolicyKey != null)
                    {
                        var entry = amsPolicyKey.GetValue(ValidateCertChain);
                        if (entry != null && entry is int)
                        {
                            return (int)entry != 0;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Gets the agent id
        /// </summary>
        /// <returns></returns>
        public static Guid GetAmsAgentId()
        {
            // Resolves the id in this order: a parseable AgentIdOverride string, then the machine
            // UUID from WMI (cached into UuidCache), then the cached UUID if the WMI read fails. A
            // failure while writing the cache also lands in that fallback. When none of these
            // yields an id, the result is Guid.Empty.
            using (RegistryKey amsSettingsKey = GetAmsSettingsKey())
            {
                // When the settings key cannot be opened, the WMI UUID is returned directly. This
                // branch is outside the try, so any exception from GetUuid reaches the caller.
                if (amsSettingsKey == null)
                {
                    Logger.Warning("Failed to get Privilege Manager agent registry");
                    return GetUuid();
                }

                Guid agentGuid = Guid.Empty;
                try
                {
                    object val = amsSettingsKey.GetValue(AgentIdEntry);
                    if (val != null && val is string && Guid.TryParse((string)val, out agentGuid))
                    {
                        return agentGuid;
                    }

                    // Get UUID from system and write to registry
                    try
                    {
                        agentGuid = GetUuid();
                        using (RegistryKey writableAmsSettingsKey = GetAmsSettingsKey(true))
                        {
                            // SetValue is given a Guid, which the registry API stores as its
                            // string form; the fallback below reads it back as a string and parses
                            // it.
                            writableAmsSettingsKey.SetValue(UuidCacheEntry, agentGuid);
                        }
                        return agentGuid;
                    }
                    catch (Exception getUuidException)
                    {
                        // The UUID cache should've been populated last time the agent was run to the point that it called GetPolicy
                        val = amsSettingsKey.GetValue(UuidCacheEntry);
                        if (val != null && val is string && Guid.TryParse((string)val, out agentGuid))
                        {
                            Logger.Warning($"Failed to get UUID, will use cached id '{agentGuid}'. Exception message: {getUuidException.Message}");
                            return agentGuid;
                        }
                        else
                        {
                            Logger.Exception(getUuidException, $"Failed to get UUID and cached value '{val}' is invalid.");
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Exception(ex, $"Failed to get Agent Id, returning {agentGuid}");
                }
                return agentGuid;
            }
        }

        /// <summary>
        /// Sets the agent id (the AgentIdOverride entry that GetAmsAgentId reads first), e.g. the new
        /// id the server suggests after a bad registration.
        /// </summary>
        internal static void SetAmsAgentId(Guid agentId)
        {
            // Writes the id as a hyphenated string to AgentIdOverride, which GetAmsAgentId parses
            // before any UUID lookup. There is no try block, so registry failures reach the
            // caller.
            using (var amsSettingsKey = GetAmsSettingsKey(true))
            {
                amsSettingsKey.SetValue(AgentIdEntry, agentId.ToString());
            }
        }

        /// <summary>
        /// Takes the first instance of the WMI computer system product class and parses its UUID
        /// property. It throws rather than returning a default when there is no instance, when the
        /// property is empty, or when it is not a GUID. GetAmsAgentId relies on that exception to
        /// switch to its cached value.
        /// </summary>
        internal static Guid GetUuid()
        {
            // Get UUID from system
            using (var uuidObject = GetFirstOrDefaultManagementObject(@"Win32_ComputerSystemProduct"))
            {
                if (uuidObject != null)
                {
                    var uuidProp = uuidObject[@"UUID"] as string;
                    if (String.IsNullOrEmpty(uuidProp))
                    {
                        throw new Exception("Unable to obtain machine UUID from CIM");
                    }

                    Guid agentGuid = Guid.Empty;
                    if (!Guid.TryParse(uuidProp, out agentGuid))
                    {
                        Logger.Warning("Unable to obtain valid machine UUID ('{0}' from CIM", uuidProp);
                        throw new Exception(String.Format("Unable to obtain valid machine UUID ('{0}' from CIM", uuidProp));
                    }
                    else
                    {
                        return agentGuid;
                    }
                }
            }
            throw new Exception(String.Format("Unable to obtain valid machine UUID from CIM"));
        }

        /// <summary>
        /// RegistrationDelay is a DWORD in minutes, raised to at least 1. For example, 0 or -3 give
        /// 1 minute and 15 gives 15 minutes. A missing value, another kind or a failure gives the 5
        /// minute default.
        /// </summary>
        internal static TimeSpan GetAmsRegisterAttemptDelay()
        {
            try
            {
                using (var amsPolicyKey = GetAmsPolicyKey())
                {
                    if (amsPolicyKey!=null)
                    {
                        var entry = amsPolicyKey.GetValue(RegistrationDelayEntry);
                        if (entry != null && entry is int)
                        {
                            int mins = (int)entry;
                            if (mins < 1)
                            {
                                Logger.Warning("AmsRegisterDelay was {0} minutes. Ignoring (1 min)", mins);
                                mins = 1;
                            }
                            return TimeSpan.FromMinutes(mins);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return TimeSpan.FromMinutes(5);
        }

        /// <summary>
        /// RegistrationDelayMax follows the same scheme with a floor of 10 minutes: 3 becomes 10
        /// minutes and 60 stays 60 minutes. A missing or unreadable value gives 24 hours.
        /// </summary>
        internal static TimeSpan GetAmsRegisterAttemptMax()
        {
            try
            {
                using (var amsPolicyKey = GetAmsPolicyKey())
                {
                    if (amsPolicyKey != null)
                    {
                        var entry = amsPolicyKey.GetValue(RegistrationDelayMaxEntry);
                        if (entry != null && entry is int)
                        {
                            int mins = (int)entry;
                            if (mins < 10)
                            {
                                Logger.Warning("AmsRegisterMax was {0} minutes. Ignoring", mins);
                                mins = 10;
                            }
                            return TimeSpan.FromMinutes(mins);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return TimeSpan.FromHours(24);
        }

        /// <summary>
        /// A byte threshold for compressing events; Convert.ToInt64 accepts DWORD, QWORD or numeric
        /// string values. The default 0, also kept when the conversion throws, turns the size rule
        /// off in SendEvent.
        /// </summary>
        internal static long GetCompressEventsOverXBytes()
        {
            var value = (long)0;
            try
            {
                using (var amsPolicyKey = GetAmsPolicyKey())
                {
                    if (amsPolicyKey != null)
                    {
                        var entry = amsPolicyKey.GetValue(CompressEventsOverXBytes);
                        if (entry != null)
                        {
                            value = Convert.ToInt64(entry);
                        }
                    }
                }
            }
            catch
            {
            }

            return value;
        }

        /// <summary>
        /// Defaults to true. Convert.ToBoolean treats a nonzero DWORD as true and 0 as false, and
        /// parses the strings True and False. Any other string throws, and the default stays.
        /// </summary>
        internal static bool GetCompressAllEvents()
        {
            var value = true;
            try
            {
                using (var amsPolicyKey = GetAmsPolicyKey())
                {
                    if (amsPolicyKey != null)
                    {
                        var entry = amsPolicyKey.GetValue(CompressAllEvents);
                        if (entry != null)
                        {
                            value = Convert.ToBoolean(entry);
                        }
                    }
                }
            }
            catch
            {
            }
            return value;
        }

        /// <summary>
        /// Starts from true, or from false when the base URL is on the Service Bus relay. A
        /// RequireSignedClientItems value then overrides either default, with nonzero meaning
        /// required. The relay check runs before the try block, so it needs a configured absolute
        /// base URL; otherwise the Uri constructor's exception reaches the caller.
        /// </summary>
        internal static bool GetRequireSignedClientItems()
        {
            var value = true;

            if (IsInternetClientUri(GetAmsBaseUrl()))
            {
                // Due to known signing/validation issues when using
                // the proxy-host communication method, we allow unsigned
                // updates to flow to the agent.
                value = false;
            }

            try
            {
                using (var amsPolicyKey = GetAmsPolicyKey())
                {
                    if (amsPolicyKey != null)
                    {
                        var entry = amsPolicyKey.GetValue(RequireSignedClientItems);
                        if (entry != null)
                        {
                            value = Convert.ToInt32(entry) != 0;
                        }
                    }
                }
            }
            catch
            {
            }
            return value;
        }

        /// <summary>
        /// SQLite write-ahead logging defaults to on. A value that converts to zero turns it off,
        /// and a value that cannot be converted keeps the default.
        /// </summary>
        internal static bool GetSqliteWalMode()
        {
            const bool defaultValue = true;
            var value = defaultValue;

            try
            {
                using (var amsPolicyKey = GetAmsPolicyKey())
                {
                    if (amsPolicyKey != null)
                    {
                        var entry = amsPolicyKey.GetValue(SqliteWalMode);
                        if (entry != null)
                        {
                            value = Convert.ToInt32(entry) != 0;
                        }
                    }
                }
            }
            catch
            {
            }
            return value;
        }

        /// <summary>
        /// ClockSkew is a DWORD in minutes with a floor of 5: 2 becomes 5 minutes and 15 stays 15.
        /// A missing or non-DWORD value, or a failure, gives 10 minutes.
        /// </summary>
        internal static TimeSpan GetClockSkew()
        {
            try
            {
                using (var amsPolicyKey = GetAmsPolicyKey())
                {
                    if (amsPolicyKey!=null)
                    {
                        var entry = amsPolicyKey.GetValue(ClockSkewEntry);
                        if (entry != null && entry is int)
                        {
                            int mins = (int)entry;
                            if (mins < 5)
                            {
                                Logger.Warning("ClockSkew was {0} minutes. Ignoring", mins);
                                mins = 5;
                            }
                            return TimeSpan.FromMinutes(mins);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return TimeSpan.FromMinutes(10);
        }
        #endregion

        #endregion


        #region Certificates

        /// <summary>
        /// Names of the local machine certificate stores. The agent store holds the certificate
        /// that signs events and is named in new SSL entries. The server store holds server
        /// certificates, found there by thumbprint. Both are mutable statics, so reassigning them
        /// redirects later lookups.
        /// </summary>
        public static string CertLocationNameAgent = @"PMAgent";
        public static string CertLocationNameServer = @"Ams";


        /// <summary>
        /// Picks the certificate with the latest NotAfter from the agent store. For example, with
        /// two certificates, the one that expires later is used and the other is logged as extra.
        /// An empty store gives null. The store is opened outside any try block, so a failure to
        /// open it reaches the caller.
        /// </summary>
        public static X509Certificate2 GetCertificate()
        {
            X509Certificate2 certificate = null;
            var store = new System.Security.Cryptography.X509Certificates.X509Store(CertLocationNameAgent, StoreLocation.LocalMachine);
            store.Open(OpenFlags.ReadOnly);

            using (new Usable(() => store.Close()))
            {
                var agentCertificates = store.Certificates.OfType<X509Certificate2>().OrderByDescending(cert => cert.NotAfter).ToArray();
                if (agentCertificates.Length > 0)
                {
                    certificate = agentCertificates[0];
                    Logger.Verbose("Found agent certificate, thumbprint " + certificate.Thumbprint + ".");
                    for (int i = 1; i < agentCertificates.Length; i++)
                    {
                        Logger.Warning("Found additional agent certificate in the LocalMachine\\" + CertLocationNameAgent + " store with thumbprint " + agentCertificates[i].Thumbprint + "; there should be only one agent certificate.");
                    }
                }
                else
                {
                    Logger.Warning("Unable to find an agent certificate, there are no certificates in the LocalMachine\\" + CertLocationNameAgent + " store.  Run the SetupAgent.ps1 script to generate a new certificate.");
                }
            }

            return certificate;
        }

        #endregion



        #region Callbacks/Websocket

        private const string ElderenAgentHttpConfigApp = @"a7b3d758-bfb3-416c-92d2-9ffc247f73f9";
        /// <summary>
        /// Application id that marks the agent's HTTP SSL configuration entry. EnsureSslConfig uses
        /// it to find its own entry among all entries, and writes it into the entries it creates.
        /// </summary>
        public static Guid ElderenAgentHttpConfigAppId = new Guid("a7b3d758-bfb3-416c-92d2-9ffc247f73f9");
        /// <summary>
        /// Port used by EnsureSslConfig when the caller passes zero or a negative port, and by
        /// AgentIPEndpoint.
        /// </summary>
        public static int HttpsListenPortDefault = 5593;

        /// <summary>
        /// Domains whose hosts count as cloud-hosted when no override is configured. Each one
        /// already starts with a dot, because FindTrustedCloudServiceDomain matches by suffix. An
        /// override replaces this list rather than adding to it.
        /// </summary>
        private static readonly List<string> TrustedCloudServiceDomainsDefault = new List<string> { ".cloud-service.example", ".cloud-service-eu.example", ".cloud-service-au.example", ".cloud-service-sg.example", ".cloud-service-ca.example" };

        /// <summary>
        /// Covers every local address at the default port. Static initializers run in textual
        /// order, so this reads HttpsListenPortDefault after that field has been set; placed above
        /// it, this would get port 0.
        /// </summary>
        public static IPEndPoint AgentIPEndpoint = new IPEndPoint(IPAddress.Any, HttpsListenPortDefault);

        /// <summary>
        /// Makes the agent's SSL entry match the thumbprint and port. It creates the entry when
        /// none carries the agent's application id. It rewrites the entry when the thumbprint
        /// differs, ignoring case, or the port differs. Otherwise it leaves the entry alone; for
        /// example, an existing entry with the same thumbprint in lower case on the same port is
        /// left unchanged.
        /// </summary>
        public static void EnsureSslConfig(string thumbprint, int port)
        {
            if (port <= 0)
            {
                port = HttpsListenPortDefault;
            }
            var entry = HttpApi.GetHttpSslConfig().FirstOrDefault(ssl => ssl.AppId == ElderenAgentHttpConfigAppId);
            if(entry != null)
            {
                // An entry for agent already exists. What does it say?
                var currenThumbprint = entry.SslCertThumbprint ?? string.Empty;
                var currenPort = entry.EndPoint == null ? 0 : entry.EndPoint.Port;
                if (string.Compare(currenThumbprint, thumbprint, StringComparison.OrdinalIgnoreCase) != 0 || currenPort != port)
                {
                    Logger.Warning($"HTTP SSL configuration entry for agent (app ID {ElderenAgentHttpConfigAppId}) thumbprint is {currenThumbprint}, and will be updated to {thumbprint}, port is {currenPort} and will be updated to {port}.");
                    UpdateSSLConfig(entry, thumbprint, port);
                }
            }
            else
            {
                Logger.Info($"Unable to find HTTP SSL configuration entry for agent (app ID {ElderenAgentHttpConfigAppId}), will create new at port {port}.");
                UpdateSSLConfig(null, thumbprint, port);
            }
        }

        /// <summary>
        /// An existing entry is changed by deleting it and creating it again. The port is changed
        /// only after Delete, so the delete targets the old binding, the create registers the new
        /// one, and the original address is kept. New entries bind every local address, name the
        /// agent store and do not negotiate client certificates.
        /// </summary>
        private static void UpdateSSLConfig(SslEntry ipConfig, string thumbprint, int port)
        {
            if (ipConfig != null)
            {
                // Update existing entry, delete then add
                ipConfig.SslCertThumbprint = thumbprint;
                if (ipConfig.EndPoint == null)
                {
                    ipConfig.EndPoint = new IPEndPoint(IPAddress.Any, port);
                }
                ipConfig.Delete();
                if (ipConfig.EndPoint.Port != port)
                {
                    ipConfig.EndPoint = new IPEndPoint(ipConfig.EndPoint.Address, port);
                }
                ipConfig.Create();
                return;
            }

            // Create new entry
            ipConfig = new SslEntry(new IPEndPoint(IPAddress.Any, port), thumbprint, CertLocationNameAgent, ElderenAgentHttpConfigAppId)
            {
                DefaultCertCheckMode = SslClientCertCheck.DoNotNegotiateClientCert
            };
            ipConfig.Create();
        }

        #endregion

        #region Events


        #region Event Signing

        /// <summary>
        /// Sends a signed event to the Ams parent agent using BITS
        /// </summary>
        /// <param name="xmlEvent"></param>
        public static void SendEvent(BaseEvent xmlEvent)
        {
            // Builds and queues one event. It stamps the attached platform id and a fresh event
            // id, signs the event with the agent certificate, writes it plain or gzip-compressed
            // into the events folder, and hands the file to SendQueuedEvent. Without an attached
            // platform it throws before anything is written. Exceptions inside the try are logged
            // and rethrown, so callers see failures.
            Logger.Info("SendEvent: Enter call with policyID" + xmlEvent.PolicyId.ToString());

            // The certificate is loaded before the try block, so a failure here is not logged by
            // this method.
            var cert = new Certificate2(CoreManagementAgent.GetCertificate());

            var privatekey = cert.PrivateKey;

            try
            {
                var platformId = AttachedPlatformId;
                if (platformId == null)
                {
                    throw new InvalidOperationException(@"Not attached to a Privilege Manager platform");
                }

                xmlEvent.PlatformId = platformId.Value;

                // The event id is set before signing, so the signed XML carries it. It also names
                // the file, which lets SendQueuedEvent parse the id back from the file name.
                xmlEvent.EventId = Guid.NewGuid();

                var fileName = string.Format(@"{0}.evt.xml", xmlEvent.EventId);

                var eventFolder = GetEventFolder();
                if (!Directory.Exists(eventFolder))
                {
                    Directory.CreateDirectory(eventFolder);
                }

                var eventFileName = Path.Combine(eventFolder, fileName);

                var signedEventXml = SignEvent(xmlEvent, cert);

                // Events for the Service Bus relay are written uncompressed. Otherwise
                // CompressAllEvents (default true) decides, and a positive byte threshold can
                // force compression. For example, with CompressAllEvents 0 and a threshold of
                // 4096, a signed event of 5000 UTF-8 bytes is compressed and one of 3000 bytes is
                // not.
                var useCompressed = false;
                var baseAgentUrl = GetAmsBaseAgentUrl();
                if (!IsInternetClientUri(baseAgentUrl))
                {
                    useCompressed = GetCompressAllEvents();
                    var compressEventOverXBytes = GetCompressEventsOverXBytes();
                    if (compressEventOverXBytes > 0)
                    {
                        if (Encoding.UTF8.GetByteCount(signedEventXml) >= compressEventOverXBytes)
                        {
                            useCompressed = true;
                        }
                    }
                }

                if (useCompressed)
                {
                    eventFileName = WriteEventCompressed(eventFileName, signedEventXml);
                }
                else
                {
                    eventFileName = WriteEventUnCompressed(eventFileName, signedEventXml);
                }

                // The path returned by the writer is passed on, so a compressed event is queued
                // under its .gz name.
                SendQueuedEvent(eventFileName);

            }
            catch (Exception ex)
            {
                Logger.Exception(ex, "Failed to send Privilege Manager Event");
                throw;
            }

        }

        /// <summary>
        /// File suffixes for queued events; the .gz filter matches the compressed files written by
        /// WriteEventCompressed.
        /// </summary>
        internal const string EventExtn = @"evt.xml";
        internal const string EventExtnFilter = @"*.evt.xml";
        internal const string EventGzExtnFilter = @"*.evt.xml.gz";

        /// <summary>
        /// FileMode.Create replaces any file of the same name. The StreamWriter with Encoding.UTF8
        /// writes a byte order mark ahead of the XML.
        /// </summary>
        private static string WriteEventUnCompressed(string eventFileName, string signedEventXml)
        {
            using (var fileStream = new FileStream(eventFileName, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                using (var xw = new StreamWriter(fileStream, Encoding.UTF8))
                {
                    xw.Write(signedEventXml);
                }
            }
            return eventFileName;
        }

        /// <summary>
        /// Writes to the event file name plus .gz, which the EventGzExtnFilter pattern matches. The
        /// nested usings dispose the writer, then the gzip stream, then the file, so the compressed
        /// data is flushed and finished before the file closes.
        /// </summary>
        private static string WriteEventCompressed(string eventFileName, string signedEventXml)
        {
            var compressedFilename = String.Format("{0}.gz", eventFileName);
            using (var unzippedEventsFileStream = File.Open(compressedFilename, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                using (var zippedEvents = new System.IO.Compression.GZipStream(unzippedEventsFileStream, System.IO.Compression.CompressionMode.Compress))
                {
                    using (var xw = new StreamWriter(zippedEvents, Encoding.UTF8))
                    {
                        xw.Write(signedEventXml);
                    }
                }
            }
            return compressedFilename;
        }

        /// <summary>
        /// Resolves the signature provider through AgentResolver on each call and returns the
        /// event's XML with the signature embedded. A signing failure throws, and SendEvent logs
        /// and rethrows it.
        /// </summary>
        internal static string SignEvent(BaseEvent xmlEvent, Certificate2 cert)
        {
            return AgentResolver.Current.Resolve<ISignatureAlgorithmProvider>().GetDefaultSigningAlgorithm().SignXmlAndEmbedSignature(xmlEvent, cert);
        }

        /// <summary>
        /// Loads the signed XML and verifies it against the given certificate. The method returns
        /// nothing; exceptions are logged as warnings and not rethrown.
        /// </summary>
        internal static void ValidateEvent(string signedEventXml, Certificate2 cert)
        {
            try
            {
                var xsa = AgentResolver.Current.Resolve<ISignatureAlgorithmProvider>().GetDefaultSigningAlgorithm();

                var xmlEvent = new XmlDocument();
                xmlEvent.LoadXml(signedEventXml);

                xsa.Verify(xmlEvent.DocumentElement, new[] { cert });
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, TraceEventType.Warning, "Failed to validate signed event.");
            }
        }

        #endregion


        #region Queueing

        /// <summary>
        /// Queue folder under the common application data folder. SendEvent creates it when it is
        /// missing, and SendQueuedEvents reads from it.
        /// </summary>
        private static string GetEventFolder()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Elderen\AmsAgent\Events");
        }

        /// <summary>
        /// Sends the events still queued in the events folder again, plain and compressed.
        /// </summary>
        internal static void SendQueuedEvents()
        {
            // Plain files are sent first, then compressed ones, and a missing folder means nothing
            // is queued. An exception from one file stops the rest of the loop and reaches the
            // caller; a file name whose first segment is not a GUID is one such case.
            var eventFolder = GetEventFolder();
            if (!Directory.Exists(eventFolder))
            {
                return;
            }
            foreach (var eventFile in Directory.GetFiles(eventFolder, EventExtnFilter).Concat(Directory.GetFiles(eventFolder, EventGzExtnFilter)))
            {
                SendQueuedEvent(eventFile);
            }
        }

        private static void SendQueuedEvent(string eventFullFileName)
        {
            // The event id is the part of the file name before the first dot: for <id>.evt.xml.gz
            // it is <id>. new Guid throws FormatException when that part is not a GUID.
            var eventFile = Path.GetFileName(eventFullFileName);
            var eventName = eventFile.Split('.').First();
            var eventId = new Guid(eventName);

            //we got an internet transport, just leave the file there....
            //but if we got a local transport, let's kick it off in bits...
            if (!IsInternetClientUri(new Uri(CoreManagementAgent.GetAmsBaseAgentUrl())))
            {
                SendBitsEvent(eventId, eventFullFileName);
            }
        }

        /// <summary>
        /// A URI counts as an internet client when its host ends with the Service Bus relay suffix,
        /// ignoring case. SendEvent, SendQueuedEvent, GetRequireSignedClientItems and
        /// ComputeCallbackListenerEnabled branch on this result.
        /// </summary>
        public static bool IsInternetClientUri(Uri clientUri)
        {
            return clientUri.Host.EndsWith(@"servicebus.windows.net", StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Builds an absolute Uri first, so a null, empty or relative URL throws instead of
        /// returning false.
        /// </summary>
        public static bool IsInternetClientUri(string clientUrl)
        {
            return IsInternetClientUri(new Uri(clientUrl));
        }

        /// <summary>
        /// Moves the event file, keeping its name, into the transfer folder under the common
        /// application data folder. File.Move throws when that folder is missing or a file of the
        /// same name already exists. The error is logged, and the file stays in the events folder,
        /// where SendQueuedEvents can pick it up again.
        /// </summary>
        private static void SendBitsEvent(Guid eventId, string eventFullFileName)
        {
            if (string.IsNullOrWhiteSpace(eventFullFileName))
            {
                Logger.Warning("Was given an empty file name for event {0}", eventId);
                return;
            }

            try
            {
                var bitsFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Elderen", "Bits");
                File.Move(eventFullFileName, Path.Combine(bitsFolder, Path.GetFileName(eventFullFileName)));
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, "Unable to move file {0} for event {1}.", eventFullFileName, eventId);
            }
        }

        #endregion



        /// <summary>
        /// WMI enumeration returns a one-item list holding the shared instance.
        /// </summary>
        [ManagementEnumerator]
        public static IEnumerable EnumerateAgent()
        {
            return new List<CoreManagementAgent> { _agent };
        }

        #endregion

        #endregion
        /// <summary>
        /// Default constructor for the agent
        /// </summary>
        /// <param name="isStatic"></param>
        private CoreManagementAgent(bool isStatic)
            : base(typeof(global::Elderen.Agent.CoreAgent), true)
        {
        }

        /// <summary>
        /// Constructor for this agent
        /// </summary>
        /// <param name="agentName"></param>
        [ManagementBind()]
        public CoreManagementAgent([ManagementName("AgentName")] string agentName)
            : base(typeof(global::Elderen.Agent.CoreAgent), false)
        {
        }

        /// <summary>
        /// The Base Url to the AMS/Platform 
        /// </summary>
        [ManagementProbe]
        public string ManagementBaseUrl
        {
            // Read again on each probe, so it reflects the current override.
            get
            {
                return GetAmsBaseUrl();
            }
        }

        /// <summary>
        /// The server id the client objects
        /// </summary>
        [ManagementProbe]
        public string AgentId
        {
            // Each probe calls GetAmsAgentId, which may query WMI and write UuidCache to the
            // registry.
            get
            {
                return GetAmsAgentId().ToString();
            }
        }

        /// <summary>
        /// Returns the first instance of the WMI class, or null when it has none. The class object
        /// is disposed here; the caller disposes the returned instance.
        /// </summary>
        private static ManagementBaseObject GetFirstOrDefaultManagementObject(string managementClass)
        {
            using (var classInstance = new ManagementClass(managementClass))
            {
                var managementObjectCollection = classInstance.GetInstances();
                if (managementObjectCollection.Count > 0)
                {
                    var en = managementObjectCollection.GetEnumerator();
                    if (en.MoveNext())
                    {
                        return en.Current;
                    }
                }
            }
            return null;
        }


        /// <summary>
        /// Binding ignores the requested name and returns the shared instance, so every bound name
        /// reads the same values.
        /// </summary>
        [ManagementBind()]
        public static CoreManagementAgent GetAgent([ManagementName("AgentName")]string id)
        {
            return _agent;
        }
    }
}
