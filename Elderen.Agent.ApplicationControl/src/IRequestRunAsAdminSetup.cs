/*
 * Two contracts for the request-run-as-admin option. Configure applies the allowed flag, the
 * localised display strings and the map of extensions to verbs in one call. The storage interface
 * exposes separate steps for supported extensions, context menus by type name, and shell commands
 * on system file associations for each extension.
 */
using System.Collections.Generic;

namespace Elderen.Agent.ApplicationControl
{
    public interface IRequestRunAsAdminSetup
    {
        /// <summary>
        /// Display strings are keyed by LCID, the Windows locale ID, and each extension maps to its
        /// open verb.
        /// </summary>
        void Configure(bool allowRequestRunAsAdmin, IDictionary<int, string> displayStringsByLcid,
            IDictionary<string, string> supportedExtensionAndOpenVerbs);
    }

    public interface IRequestRunAsAdminSetupStorage
    {
        void SetAllowRequestRunAsAdmin(bool allowed, IDictionary<int, string> displayStringsByLcid);

        IEnumerable<string> GetSupportedExtensions();

        void AddSupportedExtension(string extension, string openVerb);

        void RemoveSupportedExtension(string extension);


        string GetTypeNameForExtension(string extension);
        void AddContextMenuForTypeName(string typeName);
        void RemoveContextMenuForTypeName(string typeName);

        void SystemFileAssociationAddContextMenu(string extension);
        void SystemFileAssociationRemoveContextMenu(string extension);

        string SystemFileAssociationGetShellCommand(string extension, string shellCommandName);
        /// <summary>
        /// The only mutator that returns a result, reported as a bool.
        /// </summary>
        bool SystemFileAssociationSetShellCommand(string extension, string shellCommandName,
            string shellCommandDisplayName, string shellCommandValue);
    }
}
