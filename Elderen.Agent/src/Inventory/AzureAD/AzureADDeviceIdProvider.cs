/*
 * Finds the machine's Azure AD device ID by trying three lookups in a fixed order and keeping the
 * first one that yields a GUID. The lookups are the join-state API, then the JoinInfo registry
 * subkeys matched against LocalMachine\My certificates, then certificate files in each loaded user
 * profile. Each lookup returns the same tuple of device ID, thumbprint or file and source, with
 * AzureADDeviceIdSource.None when it finds nothing. The constructors bind the lookups to delegates
 * so tests can replace the native call and the registry and store work. Most failures are logged
 * and turned into an empty result rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Collections.Immutable;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using Elderen.Win32;
using Microsoft.Win32;
using Zendedex.Logging;

namespace Elderen.Agent.Inventory.AzureAD
{
    [Export(typeof(IAzureADDeviceIdProvider))]
    public sealed class AzureADDeviceIdProvider : IAzureADDeviceIdProvider
    {
        // dsregcmd records the Azure AD join under HKLM\SYSTEM\CurrentControlSet\Control\CloudDomainJoin\JoinInfo.
        // Each join creates a child key named by the registering certificate's thumbprint.  We enumerate the
        // children and look up the matching certificate in the LocalMachine\My store.
        public const string JoinInfoKeyName = @"SYSTEM\CurrentControlSet\Control\CloudDomainJoin\JoinInfo";

        // DSREG_JOIN_TYPE value of a device join.  Only device joins carry a device ID.
        private const int DSREG_DEVICE_JOIN = 1;

        // NetGetAadJoinInformation (netapi32.dll) exposes the same DSReg join state dsregcmd /status reports.
        // It is tried first; the JoinInfo registry lookup and the user certificates are the fallbacks.
        [StructLayout(LayoutKind.Sequential)]
        private struct DSREG_JOIN_INFO
        {
            /// <summary>
            /// Sequential layout means field order fixes each offset in the native block; only
            /// joinType, pJoinCertificate and pszDeviceId are read, and the remaining pointers are
            /// copied but never dereferenced.
            /// </summary>
            public int joinType;
            public IntPtr pJoinCertificate;
            public IntPtr pszDeviceId;
            public IntPtr pszIdpDomain;
            public IntPtr pszTenantId;
            public IntPtr pszJoinUserEmail;
            public IntPtr pszTenantDisplayName;
            public IntPtr pszMdmEnrollmentUrl;
            public IntPtr pszMdmTermsOfUseUrl;
            public IntPtr pszMdmComplianceUrl;
            public IntPtr pszUserSettingSyncUrl;
            public IntPtr pUserInfo;
        }

        /// <summary>
        /// CharSet.Unicode marshals the tenant string as UTF-16; the int return is the HRESULT,
        /// which is why no last-error value is captured.
        /// </summary>
        [DllImport("netapi32.dll", CharSet = CharSet.Unicode, SetLastError = false)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        private static extern int NetGetAadJoinInformation(string pcszTenantId, out IntPtr ppJoinInfo);

        /// <summary>
        /// Must be called once for every non-null pointer NetGetAadJoinInformation returns, and
        /// only after everything needed has been copied out of it.
        /// </summary>
        [DllImport("netapi32.dll", SetLastError = false)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        private static extern void NetFreeAadJoinInformation(IntPtr pJoinInfo);

        private readonly IApplicationLog _log;
        /// <summary>
        /// The three lookup delegates have identical tuple shapes so FindDeviceId can run them in
        /// one loop; it calls them in the order net API, machine, users.
        /// </summary>
        private readonly Func<(Guid? DeviceId, string ThumbPrint, AzureADDeviceIdSource Source)> _netApiLookup;
        private readonly Func<(Guid? DeviceId, string ThumbPrint, AzureADDeviceIdSource Source)> _machineLookup;
        private readonly Func<(Guid? DeviceId, string ThumbPrint, AzureADDeviceIdSource Source)> _usersLookup;

        /// <summary>
        /// HKEY_USERS subkey names left out of the per-user search, compared without regard to
        /// case, so ".default" is skipped as well.
        /// </summary>
        private static readonly IImmutableSet<string> _ingoreUsers = ImmutableHashSet.CreateRange(
            StringComparer.OrdinalIgnoreCase,
            new[]
            {
                ".DEFAULT"
            }
        );

        public AzureADDeviceIdProvider(IApplicationLog log)
        {
            _log = log ?? throw new ArgumentNullException(nameof(log));
            // The lambda defers the native call until FindDeviceId runs, so building the provider
            // never touches netapi32.
            _netApiLookup = () => FindDeviceIdFromNetApi(ReadNetApiJoinInformation, _log);
            _machineLookup = FindDeviceIdFromMachineJoinInfo;
            _usersLookup = FindDeviceIdFromUsers;
        }

        // Test seam: lets unit tests substitute the P/Invoke result and the registry/certificate lookups.
        internal AzureADDeviceIdProvider(
            IApplicationLog log,
            Func<AadJoinInformation> readNetApiJoinInformation,
            Func<(Guid? DeviceId, string ThumbPrint, AzureADDeviceIdSource Source)> machineLookup,
            Func<(Guid? DeviceId, string ThumbPrint, AzureADDeviceIdSource Source)> usersLookup)
        {
            _log = log ?? throw new ArgumentNullException(nameof(log));
            // Checked up front because the lambda below would otherwise capture a null delegate
            // and only fail later, inside FindDeviceId.
            if (readNetApiJoinInformation == null) throw new ArgumentNullException(nameof(readNetApiJoinInformation));
            _netApiLookup = () => FindDeviceIdFromNetApi(readNetApiJoinInformation, _log);
            _machineLookup = machineLookup ?? throw new ArgumentNullException(nameof(machineLookup));
            _usersLookup = usersLookup ?? throw new ArgumentNullException(nameof(usersLookup));
        }

        /// <summary>
        /// HKEY_USERS lists only loaded hives, so users who are not logged on are not searched.
        /// Each "_Classes" key is a companion hive of a SID key; skipping it keeps every user to a
        /// single entry.
        /// </summary>
        private ICollection<string> GetUserSIDs()
        {
            List<string> sids = new List<string>();

            foreach (string subKeyName in Registry.Users.GetSubKeyNames())
            {
                if (_ingoreUsers.Contains(subKeyName))
                    continue;
                if (subKeyName.EndsWith("_Classes", StringComparison.OrdinalIgnoreCase))
                    continue;

                sids.Add(subKeyName);
            }

            return sids;
        }

        /// <summary>
        /// Priority #2 — for each user SID, reads the AppData shell folder path from the user's
        /// hive and scans the personal certificate files stored under it. The first file whose
        /// issuer mentions MS-Organization-Access and whose simple name parses as a GUID wins. The
        /// returned ThumbPrint slot holds that file's path, not a thumbprint.
        /// </summary>
        private (Guid? DeviceId, string ThumbPrint, AzureADDeviceIdSource Source) FindDeviceIdFromUsers()
        {
            foreach (var userSid in GetUserSIDs())
            {
                // Per-user try, so a hive that cannot be read only loses that user and the loop
                // moves on to the next SID.
                try
                {
                    var keyName = userSid + @"\SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders";
                    using (var key = Registry.Users.OpenSubKey(keyName, false))
                    {
                        if (key != null)
                        {
                            // A missing value and an empty string are treated alike; both lead to
                            // the verbose log below.
                            var appDataString = key.GetValue("AppData")?.ToString();
                            if (!string.IsNullOrEmpty(appDataString))
                            {
                                var subJoinStatePath = Path.Combine(appDataString,
                                    @"Microsoft\SystemCertificates\My\Certificates");

                                if (Directory.Exists(subJoinStatePath))
                                {
                                    foreach (var file in Directory.GetFiles(subJoinStatePath))
                                    {
                                        // Per-file try: a file that is not a readable certificate
                                        // is logged as a warning and the scan continues with the
                                        // next file.
                                        try
                                        {
                                            // Directory.GetFiles already returns full paths, and
                                            // Path.Combine returns its second argument when that
                                            // is rooted, so this reads the listed file itself.
                                            var bytes = System.IO.File.ReadAllBytes(Path.Combine(subJoinStatePath, file));

                                            var certificate = new X509Certificate2(bytes);
                                            // Case-insensitive substring test anywhere in the
                                            // issuer name, not an exact match on the issuer.
                                            if (certificate.Issuer.IndexOf(@"CN=MS-Organization-Access", StringComparison.OrdinalIgnoreCase) != -1)
                                            {
                                                var candidateDeviceId = GetDeviceIdFromCertificate(certificate);
                                                if (candidateDeviceId != null)
                                                {
                                                    // Returns on the first match; GetFiles does not
                                                    // promise an order, so with several matching files
                                                    // which one wins is not fixed.
                                                    return (candidateDeviceId, file, AzureADDeviceIdSource.UserCertificate);
                                                }
                                                else
                                                {
                                                    _log.Warning($"Failed to parse device ID from subject name \"{certificate.Subject}\" for certificate \"{file}\" for user SID {userSid}.");
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            _log.Exception(ex, TraceEventType.Warning, $@"Failed to process certificate ""{file}"" for user SID {userSid}.");
                                        }
                                    }
                                }
                                else
                                {
                                    _log.Verbose($@"Certificates path ""{subJoinStatePath}"" for user SID {userSid} does not exist.");
                                }
                            }
                            else
                            {
                                _log.Verbose($@"Unable to find app data path for user SID {userSid}.");
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    _log.Exception(ex, TraceEventType.Warning, $@"Failed to look for Azure AD device ID data in registry for user SID {userSid}.");
                }
            }

            return (null, null, AzureADDeviceIdSource.None);
        }

        // The device ID is the certificate's simple name and must be a GUID.
        private static Guid? GetDeviceIdFromCertificate(X509Certificate2 certificate)
        {
            // GetNameInfo with SimpleName and false reads the subject, not the issuer. Example: a
            // simple name of "12345678-1234-1234-1234-123456789abc" yields that Guid, while
            // "MyDevice" yields null.
            if (certificate == null) throw new ArgumentNullException(nameof(certificate));

            return Guid.TryParse(certificate.GetNameInfo(X509NameType.SimpleName, false), out var deviceId)
                ? deviceId
                : null;
        }

        /// <summary>
        /// Two passes over the JoinInfo subkey names. First pass: look up a certificate per name
        /// and return the first whose simple name is a GUID. Names with no certificate, or whose
        /// lookup threw, are set aside. Second pass: return the first set-aside name that itself
        /// parses as a GUID. Any certificate match therefore beats any GUID-shaped key name,
        /// whatever the order of the names. Example: names ["AB12",
        /// "12345678-1234-1234-1234-123456789abc"], no certificates found → "AB12" gets a warning,
        /// the second name is returned as JoinInfoSubkeyName with a null thumbprint.
        /// </summary>
        internal static (Guid? DeviceId, string ThumbPrint, AzureADDeviceIdSource Source) FindDeviceIdFromJoinInfoSubkeys(
            IEnumerable<string> joinInfoKeyNames,
            Func<string, X509Certificate2> findCertificate,
            IApplicationLog log)
        {
            // Names deferred to the second pass, kept in their original order.
            var subkeys = new List<string>();

            foreach (var joinInfoKeyName in joinInfoKeyNames)
            {
                try
                {
                    var certificate = findCertificate(joinInfoKeyName);
                    if (certificate == null)
                    {
                        subkeys.Add(joinInfoKeyName);
                        continue;
                    }

                    var candidateDeviceId = GetDeviceIdFromCertificate(certificate);
                    if (candidateDeviceId != null)
                    {
                        return (candidateDeviceId, joinInfoKeyName, AzureADDeviceIdSource.CertificateThumbprint);
                    }

                    // A certificate that exists but has no GUID name is not deferred, so its key
                    // name is never tried as a GUID in the second pass.
                    log.Warning($"Certificate \"{joinInfoKeyName}\" subject \"{certificate.Subject}\" has no GUID CN; skipped.");
                }
                catch (Exception ex)
                {
                    log.Exception(ex, $"Unexpected exception while processing Azure AD join info \"{joinInfoKeyName}\".");
                    // A name whose lookup threw still gets the key-name fallback below.
                    subkeys.Add(joinInfoKeyName);
                }
            }

            foreach (var joinInfoKeyName in subkeys)
            {
                if (Guid.TryParse(joinInfoKeyName, out var deviceId))
                {
                    return (deviceId, null, AzureADDeviceIdSource.JoinInfoSubkeyName);
                }

                // Logged for each deferred name that is not a GUID; if none parses, the method
                // falls through to the empty result.
                log.Warning($"While processing Azure AD join info \"{joinInfoKeyName}\" unable to find certificate with that thumbprint.");
            }

            return (null, null, AzureADDeviceIdSource.None);
        }

        // Priority #1 — each child key of JoinInfo is named for the registering certificate's thumbprint.
        // Walk all of them until one matches a certificate in the LocalMachine\My store, preferring the
        // certificate that expires last.
        private (Guid? DeviceId, string ThumbPrint, AzureADDeviceIdSource Source) FindDeviceIdFromMachineJoinInfo()
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(JoinInfoKeyName))
            {
                if (key == null)
                {
                    // A machine that has never been joined has no JoinInfo key, so this is logged
                    // as verbose rather than as a warning.
                    _log.Verbose(@"Registry key " + JoinInfoKeyName + " does not exist, skipping FindDeviceId");

                    return (null, null, AzureADDeviceIdSource.None);
                }
                else
                {
                    var certificateStore = new X509Store(StoreName.My, StoreLocation.LocalMachine);
                    try
                    {
                        certificateStore.Open(OpenFlags.ReadOnly);
                        // The certificate collection is read once; every subkey name is then
                        // matched against that same set.
                        var certificates = certificateStore.Certificates.OfType<X509Certificate2>();

                        return FindDeviceIdFromJoinInfoSubkeys(
                            key.GetSubKeyNames(),
                            thumbprint => certificates
                                .Where(c => StringComparer.OrdinalIgnoreCase.Equals(c.Thumbprint, thumbprint))
                                .OrderByDescending(c => c.NotAfter)
                                .FirstOrDefault(),
                            _log);
                    }
                    finally
                    {
                        // Closed in finally, so the store is released even when the subkey search
                        // throws.
                        certificateStore.Close();
                    }
                }
            }
        }

        // Priority #0 — ask the join-state API the way dsregcmd /status does.
        // NetGetAadJoinInformation: https://learn.microsoft.com/en-us/windows/win32/api/netapi32/nf-netapi32-netgetaadjoininformation
        private static AadJoinInformation ReadNetApiJoinInformation()
        {
            // Starts at zero so the finally frees only a block that the API actually returned.
            var joinInfoPtr = IntPtr.Zero;
            try
            {
                var result = new AadJoinInformation();
                // A null tenant ID passes no tenant filter to the API.
                result.Hresult = NetGetAadJoinInformation(null, out joinInfoPtr);
                // A failed HRESULT or a null block both return with HasJoinInformation left false;
                // the caller tells them apart by Hresult.
                if (result.Hresult != 0 || joinInfoPtr == IntPtr.Zero)
                    return result;

                // Not AutoLayout, does an implicit SequentialLayout.
                // https://www.pinvoke.net/default.aspx/Structures/DSREG_JOIN_INFO.html
                var joinInfo = (DSREG_JOIN_INFO)Marshal.PtrToStructure(joinInfoPtr, typeof(DSREG_JOIN_INFO));
                // The device ID string is copied into managed memory here because the native block
                // is freed in the finally before the result is used.
                result.HasJoinInformation = true;
                result.JoinType = joinInfo.joinType;
                result.DeviceId = joinInfo.pszDeviceId == IntPtr.Zero
                    ? null
                    : Marshal.PtrToStringUni(joinInfo.pszDeviceId);

                // pJoinCertificate belongs to the join information and is released by NetFreeAadJoinInformation;
                // only its thumbprint is kept.
                // https://learn.microsoft.com/en-us/windows/win32/api/netapi32/ns-netapi32-dsreg_join_info
                if (joinInfo.pJoinCertificate != IntPtr.Zero)
                {
                    try
                    {
                        // The constructor wraps the native certificate context; disposing it drops
                        // only the managed wrapper, while the thumbprint string outlives it.
                        using (var certificate = new X509Certificate2(joinInfo.pJoinCertificate))
                        {
                            result.CertificateThumbprint = certificate.Thumbprint;
                        }
                    }
                    catch (Exception cannotReadCertificate)
                    {
                        // A certificate that cannot be read is recorded instead of thrown, so the
                        // device ID read above still reaches the caller.
                        result.CertificateError = cannotReadCertificate.Message;
                    }
                }

                return result;
            }
            finally
            {
                // Frees exactly once on every path after a successful call, including an early
                // return or an exception while reading.
                if (joinInfoPtr != IntPtr.Zero)
                    NetFreeAadJoinInformation(joinInfoPtr);
            }
        }

        /// <summary>
        /// Turns a join-information read into a lookup result by checking, in order, the HRESULT,
        /// whether data came back, that the join type is a device join, and that the device ID
        /// parses as a GUID; any failed check returns the empty result so the next lookup runs. A
        /// certificate read error is only logged. Example: join type 1, device ID
        /// "12345678-1234-1234-1234-123456789abc", CertificateError "x" → that ID with a null
        /// thumbprint.
        /// </summary>
        internal static (Guid? DeviceId, string ThumbPrint, AzureADDeviceIdSource Source) FindDeviceIdFromNetApi(
            Func<AadJoinInformation> readJoinInformation,
            IApplicationLog log)
        {
            try
            {
                // A null result from the delegate raises an exception on the next line, which the
                // general catch below logs as a warning.
                var jri = readJoinInformation();
                if (jri.Hresult != 0)
                {
                    log.Warning($"NetGetAadJoinInformation failed with HRESULT 0x{jri.Hresult:X8}; using the JoinInfo registry key.");
                    return (null, null, AzureADDeviceIdSource.None);
                }

                if (!jri.HasJoinInformation)
                {
                    log.Verbose("NetGetAadJoinInformation returned no join information.");
                    return (null, null, AzureADDeviceIdSource.None);
                }

                // Only device joins carry a device ID.
                if (jri.JoinType != DSREG_DEVICE_JOIN)
                {
                    log.Verbose($"NetGetAadJoinInformation: device is not Entra joined (join type {jri.JoinType}).");
                    return (null, null, AzureADDeviceIdSource.None);
                }

                // Guid.TryParse returns false for null, so a missing device ID takes this branch
                // too.
                if (!Guid.TryParse(jri.DeviceId, out var deviceId))
                {
                    log.Verbose($"NetGetAadJoinInformation returned device ID \"{jri.DeviceId}\" that is not a GUID; using the JoinInfo registry key.");
                    return (null, null, AzureADDeviceIdSource.None);
                }

                if (jri.CertificateError != null)
                {
                    log.Verbose($"NetGetAadJoinInformation: unable to read the join certificate: {jri.CertificateError}");
                }

                // The thumbprint may be null here when the join certificate was absent or could
                // not be read.
                return (deviceId, jri.CertificateThumbprint, AzureADDeviceIdSource.NetGetAadJoinInformation);
            }
            catch (Exception ex) when (ex is EntryPointNotFoundException || ex is DllNotFoundException)
            {
                // Older Windows builds lack the export entirely.
                log.Verbose("NetGetAadJoinInformation is not available on this OS; using the JoinInfo registry key.");
                return (null, null, AzureADDeviceIdSource.None);
            }
            catch (Exception ex)
            {
                log.Warning($"NetGetAadJoinInformation failed: {ex.Message}; using the JoinInfo registry key.");
                return (null, null, AzureADDeviceIdSource.None);
            }
        }

        // Try each discovery path in priority order; the first to produce a device ID wins.
        private static (Guid? DeviceId, string ThumbPrint, AzureADDeviceIdSource Source) FindDeviceId(
            params Func<(Guid? DeviceId, string ThumbPrint, AzureADDeviceIdSource Source)>[] lookups)
        {
            // Lookups run one at a time, and those after the first hit are never called. An
            // exception from a lookup is not caught here and ends the whole search.
            foreach (var lookup in lookups)
            {
                var result = lookup();
                if (result.DeviceId != null)
                    return result;
            }

            return (null, null, AzureADDeviceIdSource.None);
        }

        public (Guid? DeviceId, string ThumbPrint, AzureADDeviceIdSource Source) FindDeviceId()
        {
            // Argument order is the priority order: join-state API, then machine JoinInfo, then
            // user certificates.
            return FindDeviceId(_netApiLookup, _machineLookup, _usersLookup);
        }
    }
}
