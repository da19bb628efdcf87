/*
 * Advertises the file inventory services to the Zendedex composition container: MEF finds this
 * provider through its named export, and its Exports list pairs two registry-backed storage
 * classes and two manager classes with the interfaces callers resolve them by.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Zendedex.Attributes;
using Zendedex.ComponentModel.Composition;
using Elderen.Agent.FileInventory.Managers;

namespace Elderen.Agent.FileInventory
{
    /// <summary>
    /// MEF registers this class under the ExportName contract, so an importer must ask for
    /// IExportProvider with that same string.
    /// </summary>
    [Export(ExportName, typeof(IExportProvider))]
    public sealed class FileExportsProvider : IExportProvider
    {
        /// <summary>
        /// Changing this value changes the contract name in the attribute above, so imports using
        /// the old string stop matching.
        /// </summary>
        public const string ExportName = "FileExportsProvider";

        /// <summary>
        /// As an iterator, every read of this property yields freshly built ExportedTypeInfo
        /// objects in the listed order.
        /// </summary>
        public IEnumerable<ExportedTypeInfo> Exports
        {
            get
            {
                // Each entry maps a concrete type to the interface it is resolved by. A null
                // name means the interface alone identifies the service, and Singleton
                // makes every consumer share one instance.
                yield return new ExportedTypeInfo(
                    typeof(DownloadManagerRegistryStorage),
                    typeof(IDownloadManagerStorage),
                    name: null,
                    exportClassFactoryType: ExportClassFactoryType.Singleton);

                yield return new ExportedTypeInfo(
                    typeof(SecurityCatalogManagerRegistryStorage),
                    typeof(ISecurityCatalogManagerStorage),
                    name: null,
                    exportClassFactoryType: ExportClassFactoryType.Singleton);

                yield return new ExportedTypeInfo(
                    typeof(SecurityCatalogManager),
                    typeof(ISecurityCatalogManager),
                    name: null,
                    exportClassFactoryType: ExportClassFactoryType.Singleton);

                yield return new ExportedTypeInfo(
                    typeof(DownloadManager),
                    typeof(IDownloadManager),
                    name: null,
                    exportClassFactoryType: ExportClassFactoryType.Singleton);
            }
        }
    }

}
