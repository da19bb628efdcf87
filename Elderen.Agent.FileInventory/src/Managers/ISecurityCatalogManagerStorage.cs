/*
 * Declares storage for security catalogs keyed by name. Each name can hold info, a status, a
 * linked download Guid and pending actions. The enums below name the requested action and the
 * catalog's status values.
 */
using System;
using System.Collections.Generic;

namespace Elderen.Agent.FileInventory.Managers
{
    public interface ISecurityCatalogManagerStorage
    {
        IEnumerable<string> GetSecurityCatalogInfoNames();
        SecurityCatalogInfo GetSecurityCatalogInfo(string name);
        /// <summary>
        /// Status and download id come back nullable, so a name may have neither record stored.
        /// </summary>
        SecurityCatalogStatus? GetSecurityCatalogStatus(string name);
        Guid? GetSecurityCatalogDownloadId(string name);

        void DeleteSecurityCatalogDownloadId(string name);
        void SetSecurityCatalogStatus(string name, SecurityCatalogStatus status);
        void SetSecurityCatalogDownloadId(string name, Guid id);
        void DeleteSecurityCatalogInfo(string name);
        IEnumerable<SecurityCatalogInfoAction> GetSecurityCatalogActions();
        void DeleteSecurityCatalogAction(string name);
        void DeleteSecurityCatalogStatus(string name);
    }

    public enum SecurityCatalogAction
    {
        Install,
        UnInstall
    }

    public enum SecurityCatalogStatus
    {
        Requested,
        Downloading,
        Installed,
        UnInstalled
    }
}
