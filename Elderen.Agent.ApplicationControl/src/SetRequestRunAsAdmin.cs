using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Security.Principal;
using Elderen.Agent.Logging;
using Microsoft.Win32;

namespace Elderen.Agent.ApplicationControl
{
    [Export(typeof(IRequestRunAsAdminSetupStorage))]
    public sealed class RequestRunAsAdminSetupStorage : IRequestRunAsAdminSetupStorage
    {
        /// <summary>
        /// The handler is keyed by this CLSID; every shellex entry written below stores this same
        /// string as its default value, so it must not change without migrating existing
        /// registrations.
        /// </summary>
        const string AcsContextMenuHandlerId            = @"{B72AEB47-B89D-4B3E-94FA-6C8BD20178F6}";
        const string AcsContextMenuHandlerClassKey      = @"CLSID\" + AcsContextMenuHandlerId;
        const string AcsContextMenuSupportedTypesKey    = @"CLSID\" + AcsContextMenuHandlerId + @"\SupportedTypes";
        const string AcsContextMenuVerbsKey             = @"CLSID\" + AcsContextMenuHandlerId + @"\Verbs";
        const string AcsContextMenuStringsKey           = @"CLSID\" + AcsContextMenuHandlerId + @"\Strings";
        const string AcsContextMenuHandlerShellExKey    = @"shellex\ContextMenuHandlers\ACSRunScriptAsAdmin";

        /// <summary>
        /// Opened under HKLM rather than HKCR, so writes here need machine-level registry access.
        /// </summary>
        const string SystemFileAssociationsKey          = @"SOFTWARE\Classes\SystemFileAssociations";

        public void AddContextMenuForTypeName(string typeName)
        {
            if(string.IsNullOrEmpty(typeName))
                throw new ArgumentException("typeName cannot be null or empty.", nameof(typeName));

            // CreateSubKey opens the key if it already exists, so repeated calls only overwrite
            // the default value.
            using(RegistryKey shellexContextMenuRegistryKey = Registry.ClassesRoot.CreateSubKey(typeName + (@"\" + AcsContextMenuHandlerShellExKey)))
                shellexContextMenuRegistryKey.SetValue(string.Empty, AcsContextMenuHandlerId, RegistryValueKind.String);
        }

        //Each (input is converted to in the method if required)
        //extension has to be in the format ".whatever"
        //open verb must not be empty or null
        public void AddSupportedExtension(string extension, string openVerb)
        {
            // After this call the extension always carries a leading dot, e.g. "ps1" becomes
            // ".ps1", so both value names below match what GetTypeNameForExtension looks up.
            ValidateExtension(ref extension);
            if (string.IsNullOrEmpty(openVerb)) throw new ArgumentException("openVerb cannot be null or empty", nameof(openVerb));
            using (var key = Registry.ClassesRoot.CreateSubKey(AcsContextMenuSupportedTypesKey))
            {
                // The value name is the extension and its data is empty; GetSupportedExtensions
                // reads back only the names.
                key.SetValue(extension, string.Empty, RegistryValueKind.String);
            }
            using (var key = Registry.ClassesRoot.CreateSubKey(AcsContextMenuVerbsKey))
            {
                key.SetValue(extension, openVerb, RegistryValueKind.String);
            }
        }

        /// <summary>
        /// Returns an empty sequence when the SupportedTypes key does not exist, so callers can
        /// enumerate without a null check.
        /// </summary>
        public IEnumerable<string> GetSupportedExtensions()
        {
            using (var key = Registry.ClassesRoot.OpenSubKey(AcsContextMenuSupportedTypesKey))
            {
                if (key == null) return new string[0];
                return key.GetValueNames();
            }
        }

        //extension has to be in the format ".whatever"
        //returns the type name for a supported extension otherwise throws  
        public string GetTypeNameForExtension(string extension)
        {
            ValidateExtension(ref extension);
            using (var key = Registry.ClassesRoot.OpenSubKey(extension))
            {
                // Throws when the extension has no key under HKCR; a key that exists but has no
                // string default value returns null instead.
                if (key == null) throw new ArgumentException($"Unable to find extension named \"{extension}\" in the registry", nameof(extension));
                return key.GetValue(string.Empty) as string;
            }
        }

        public void RemoveContextMenuForTypeName(string typeName)
        {
            // Throws if the key is missing, and also when typeName is null, because the path then
            // becomes only the shellex suffix.
            Registry.ClassesRoot.DeleteSubKeyTree(typeName + (@"\" + AcsContextMenuHandlerShellExKey));
        }

        //Converts the extension value to the correct format ".whatever"
        //throws if the extension is not valid
        private void ValidateExtension(ref string extension)
        {
            if (string.IsNullOrEmpty(extension)) throw new ArgumentException("extension cannot be null or empty.", nameof(extension));
            // Only prefixes a dot; other characters are not checked, so "..x" or "a.b" pass
            // through unchanged.
            if (!extension.StartsWith(".", StringComparison.Ordinal)) extension = "." + extension;
        }

        //extension has to be in the format ".whatever"
        //extension has to not be null or empty
        public void RemoveSupportedExtension(string extension)
        {
            ValidateExtension(ref extension);
            using (var key = Registry.ClassesRoot.OpenSubKey(AcsContextMenuSupportedTypesKey, true))
                key?.DeleteValue(extension);
            using (var key = Registry.ClassesRoot.OpenSubKey(AcsContextMenuVerbsKey, true))
                key?.DeleteValue(extension);
        }

        //Each strings dictionary
        //Key = lcid value
        //Value = string, must not be empty or null
        public void SetAllowRequestRunAsAdmin(bool allowed, IDictionary<int, string> displayStringsByLcid)
        {
            using (var key = Registry.ClassesRoot.CreateSubKey(AcsContextMenuHandlerClassKey))
            {
                // Stored as a DWord 1 or 0.
                key.SetValue("AllowRequestRunAsAdmin", allowed ? 1 : 0, RegistryValueKind.DWord);
            }

            using (var key = Registry.ClassesRoot.CreateSubKey(AcsContextMenuStringsKey))
            {
                // Each LCID is written as its decimal string, e.g. 1033 becomes the value name
                // "1033".
                foreach (var item in displayStringsByLcid)
                {
                    key.SetValue($"{item.Key}", item.Value, RegistryValueKind.String);
                }

                // Runs after the writes, so only numeric names that are not in the dictionary are
                // deleted; names that do not parse as integers are kept.
                foreach (var v in key.GetValueNames())
                {
                    if (int.TryParse(v, out int lcid) && !displayStringsByLcid.ContainsKey(lcid))
                    {
                        key.DeleteValue(v);
                    }
                }
            }
        }

        //extension has to be in the format ".whatever"
        //extension has to not be null or empty
        //extension new MUST have a system file association
        public void SystemFileAssociationAddContextMenu(string extension)
        {
            if (string.IsNullOrEmpty(extension)) throw new ArgumentException("extension cannot be null or empty.", nameof(extension));

            // The extension is not normalised here, unlike ValidateExtension, so it must already
            // have its leading dot.
            using (RegistryKey extensionSystemFileAssociationRegistryKey = Registry.LocalMachine.OpenSubKey(SystemFileAssociationsKey + @"\" + extension, true))
            {
                if (extensionSystemFileAssociationRegistryKey == null) throw new ArgumentException("extension has no system file association.", nameof(extension));

                //Note we merge ok if the key already exists

                using (var shellexContextMenuRegistryKey = extensionSystemFileAssociationRegistryKey.CreateSubKey(AcsContextMenuHandlerShellExKey))
                {
                    // The message includes the full parent key name to show which association
                    // failed.
                    if (shellexContextMenuRegistryKey == null) throw new Exception($"Failed to create registry key \"{extensionSystemFileAssociationRegistryKey.Name}\\{AcsContextMenuHandlerShellExKey}\".");

                    shellexContextMenuRegistryKey.SetValue(string.Empty, AcsContextMenuHandlerId, RegistryValueKind.String);
                }
            }
        }

        //extension has to be in the format ".whatever"
        //extension has to not be null or empty
        //Does not care if the extension key to begin with
        public void SystemFileAssociationRemoveContextMenu(string extension)
        {
            if (string.IsNullOrEmpty(extension)) throw new ArgumentException("extension cannot be null or empty.", nameof(extension));

            using (RegistryKey extensionSystemFileAssociationRegistryKey =
                Registry.LocalMachine.OpenSubKey(SystemFileAssociationsKey + @"\" + extension, true))
            {
                // Both a missing association key and a missing shellex key are ignored, because
                // throwOnMissingSubKey is false.
                extensionSystemFileAssociationRegistryKey
                    ?.DeleteSubKeyTree(AcsContextMenuHandlerShellExKey, false);
            }
        }

        //extension has to be in the format ".whatever"
        //extension has to not be null or empty
        //shellCommandName has to not be null or empty
        public string SystemFileAssociationGetShellCommand(string extension, string shellCommandName)
        {
            if (string.IsNullOrEmpty(extension)) throw new ArgumentException("extension cannot be null or empty.", nameof(extension));
            if (string.IsNullOrEmpty(shellCommandName)) throw new ArgumentException("shellCommandName cannot be null or empty.", nameof(shellCommandName));

            using (RegistryKey extensionSystemFileAssociationRegistryKey =
                    Registry.LocalMachine.OpenSubKey(SystemFileAssociationsKey + @"\" + extension + @"\Shell", false))
            {
                if (extensionSystemFileAssociationRegistryKey == null) return null;

                using (RegistryKey shellCommandShellCommandRegistryKey = extensionSystemFileAssociationRegistryKey.OpenSubKey(shellCommandName + @"\Command", false))
                {
                    if (shellCommandShellCommandRegistryKey == null) return null;
                    // Only a plain String default value is accepted; ExpandString or a missing
                    // value gives null instead of the raw data.
                    if (shellCommandShellCommandRegistryKey.GetValueKind(string.Empty) != RegistryValueKind.String) return null;
                    string shellCommandValue = (string) shellCommandShellCommandRegistryKey.GetValue(string.Empty);
                    if(string.IsNullOrEmpty(shellCommandValue)) return null;
                    return shellCommandValue;
                }
            }
        }

        //extension has to be in the format ".whatever"
        //extension has to not be null or empty
        //shellCommandName has to not be null or empty
        //shellCommandVerbName has to not be null or empty
        //shellCommandValue has to not be null or empty
        public bool SystemFileAssociationSetShellCommand(string extension, string shellCommandName, string shellCommandVerbName, string shellCommandValue)
        {
            if (string.IsNullOrEmpty(extension)) throw new ArgumentException("extension cannot be null or empty.", nameof(extension));
            if (string.IsNullOrEmpty(shellCommandName)) throw new ArgumentException("shellCommandName cannot be null or empty.", nameof(shellCommandName));
            if (string.IsNullOrEmpty(shellCommandVerbName)) throw new ArgumentException("shellCommandVerbName cannot be null or empty.", nameof(shellCommandVerbName));
            if (string.IsNullOrEmpty(shellCommandValue)) throw new ArgumentException("shellCommandValue cannot be null or empty.", nameof(shellCommandValue));

            using (RegistryKey extensionSystemFileAssociationRegistryKey = Registry.LocalMachine.OpenSubKey(SystemFileAssociationsKey + @"\" + extension, true))
            {
                if (extensionSystemFileAssociationRegistryKey == null) return false;

                // Writes Shell\<name> with MUIVerb as its display text and Command holding the
                // command line, the same layout that SystemFileAssociationGetShellCommand reads.
                using (RegistryKey shellRegistryKey = extensionSystemFileAssociationRegistryKey.CreateSubKey(@"Shell\" + shellCommandName))
                {
                    if (shellRegistryKey == null) return false;

                    shellRegistryKey.SetValue("MUIVerb", shellCommandVerbName, RegistryValueKind.String);
                    using (RegistryKey shellCommandShellCommandRegistryKey = shellRegistryKey.CreateSubKey("Command"))
                    {
                        if (shellCommandShellCommandRegistryKey == null) return false;
                        shellCommandShellCommandRegistryKey.SetValue(string.Empty, shellCommandValue, RegistryValueKind.String);
                    }
                }

            }
            // Returns false only when the association key is missing or a subkey could not be
            // created; argument errors still throw.
            return true;
        }
    }

    [Export(typeof(IRequestRunAsAdminSetup))]
    public sealed class RequestRunAsAdminSetup : IRequestRunAsAdminSetup
    {
        private readonly IApplicationLog _log;
        private readonly IRequestRunAsAdminSetupStorage _storage;
        public RequestRunAsAdminSetup(IApplicationLog log, IRequestRunAsAdminSetupStorage storage)
        {
            _log = log ?? throw new ArgumentNullException(nameof(log));
            _storage = storage ?? throw new ArgumentNullException(nameof(storage));
        }

        //Each string dictionary
        //Key = lcid value
        //Value = string, must not be empty or null
        //Throws should there be a problem setting up registry keys
        public void Configure(bool allowRequestRunAsAdmin, IDictionary<int, string> displayStringsByLcid, IDictionary<string, string> supportedExtensionAndOpenVerbs)
        {
            // Reset on every success and set on every failure, so it only describes the item
            // handled last.
            bool retryUnsuccessfulAddRemove = false;

            // Runs before any extension work, so the allow flag and display strings are updated
            // even if every extension below fails.
            _storage.SetAllowRequestRunAsAdmin(allowRequestRunAsAdmin, displayStringsByLcid);

            foreach (KeyValuePair<string, string> supportedExtensionAndOpenVerb in supportedExtensionAndOpenVerbs)
            {
                //None of this should throw if inputs are good (build forces string checks; but runtime is runtime...)

                try
                {
                    _storage.AddSupportedExtension(supportedExtensionAndOpenVerb.Key, supportedExtensionAndOpenVerb.Value);

                    string typename = _storage.GetTypeNameForExtension(supportedExtensionAndOpenVerb.Key);
                    _storage.AddContextMenuForTypeName(typename);

                    retryUnsuccessfulAddRemove = false;
                }
                catch (Exception ex)
                {
                    retryUnsuccessfulAddRemove = true;

                    // Failures for .ps1 are not logged here because the System File Associations
                    // path below retries them and logs on its own failure.
                    if (string.Compare(supportedExtensionAndOpenVerb.Key, ".ps1", StringComparison.InvariantCultureIgnoreCase) != 0)
                        _log.Exception(ex, $"Error adding request run as admin support for extension \"{supportedExtensionAndOpenVerb.Key}\".");
                }
                //If failed try adding with the system file association instead
                if (retryUnsuccessfulAddRemove && string.Compare(supportedExtensionAndOpenVerb.Key, ".ps1", StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    try
                    {
                        string shellCommandValue = _storage.SystemFileAssociationGetShellCommand(supportedExtensionAndOpenVerb.Key, "Windows.PowerShell.Run");
                        if (string.IsNullOrEmpty(shellCommandValue))
                        {
                            _log.Error($"Error adding request run as admin support for extension \"{supportedExtensionAndOpenVerb.Key}\"; \"Windows.PowerShell.Run\" shell command is missing.");
                            // A missing Windows.PowerShell.Run command skips this extension, and
                            // no shell or context-menu entry is written for it.
                            continue;
                        }

                        // The shell entry named "0" copies the existing PowerShell run command
                        // before the context menu is attached.
                        if (!_storage.SystemFileAssociationSetShellCommand(supportedExtensionAndOpenVerb.Key, "0", "Windows PowerShell", shellCommandValue))
                        {
                            _log.Error($"Error adding request run as admin support for extension \"{supportedExtensionAndOpenVerb.Key}\"; failed to set default shell command.");
                            continue;
                        }

                        // Attached only after the default shell command was set successfully.
                        _storage.SystemFileAssociationAddContextMenu(supportedExtensionAndOpenVerb.Key);
                    }
                    catch (Exception ex)
                    {
                        _log.Exception(ex, $"Error adding request run as admin support for extension \"{supportedExtensionAndOpenVerb.Key}\" [via System File Associations].");
                    }
                }
            }

            // Extensions that are registered but no longer requested are removed; the comparison
            // uses the dictionary's own key comparer.
            foreach (string v in _storage.GetSupportedExtensions().Where(x => !supportedExtensionAndOpenVerbs.ContainsKey(x) && !(x.StartsWith(".", StringComparison.Ordinal) && supportedExtensionAndOpenVerbs.ContainsKey(x.Substring(1)))))
            {
                //Note that none of this should throw if we get as far as this part; unless the registry is not writeable (which has to be way out of the BAU scenario)

                try
                {
                    // The supported-extension values are deleted before the type name lookup, so a
                    // failed lookup leaves the shellex key behind.
                    _storage.RemoveSupportedExtension(v);
                    _storage.RemoveContextMenuForTypeName(_storage.GetTypeNameForExtension(v));

                    retryUnsuccessfulAddRemove = false;
                }
                catch (Exception ex)
                {
                    retryUnsuccessfulAddRemove = true;

                    if (string.Compare(v, ".ps1", StringComparison.InvariantCultureIgnoreCase) != 0)
                        _log.Exception(ex, $"Error removing request run as admin extension \"{v}\" that is no longer allowed.");
                }
                //If failed try removing with the system file association instead
                if (retryUnsuccessfulAddRemove && string.Compare(v, ".ps1", StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    try
                    {
                        _storage.SystemFileAssociationRemoveContextMenu(v);
                    }
                    catch (Exception ex)
                    {
                        _log.Exception(ex, $"Error removing request run as admin extension \"{v}\" that is no longer allowed [via System File Associations].");
                    }
                }
            }
        }
    }
}
