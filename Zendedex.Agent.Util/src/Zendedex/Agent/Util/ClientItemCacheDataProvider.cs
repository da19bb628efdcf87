/*
 * Builds an in-memory grid table of cached client items, one row per item, showing its category,
 * name, last update time and whether an update is needed. LoadClientItemData walks every category
 * in UtilConstants.Categories over one shared database connection, reads the stored rows, fetches
 * fresh digests from ClientItemsProxy when it can, and compares checksums to set the update flag.
 * BuildSchemaTable supplies the column layout and key that LoadClientItemData fills, so both must
 * agree on the column-name constants. The two collaborators come from providers injected at
 * construction and are used only inside LoadClientItemData.
 */
using System;
using System.ComponentModel.Composition;
using System.Data;
using System.Data.SQLite;
using Elderen.Agent;
using Elderen.Agent.ClientItems;
using Elderen.Agent.Services;
using Elderen.Agent.Services.ClientItems;
using Elderen.Data.Contracts.Agent.ClientItems;
using System.Linq;
using System.Xml;

namespace Zendedex.Agent.Util
{
    [Export(typeof(IClientItemCacheDataProvider))]
    public sealed class ClientItemCacheDataProvider : IClientItemCacheDataProvider
    {
        /// <summary>
        /// Values written to the Update Required column: UpdateRequiredFalse when the two checksums
        /// match ordinally, UpdateRequiredTrue otherwise.
        /// </summary>
        public const string UpdateRequiredTrue = "Yes";
        public const string UpdateRequiredFalse = "No";

        public const string GridColumnType = "Type";
        public const string GridColumnName = "Name";
        public const string GridColumnLastUpdated = "Last Updated";
        public const string GridColumnUpdateRequired = "Update Required";
        /// <summary>
        /// Holds the item Guid and is the table's primary key.
        /// </summary>
        public const string GridColumnItemId = "_ItemId";

        private readonly ClientItemManager _clientItemManager;
        private readonly ILocalControl _localControl;

        /// <summary>
        /// Reads ClientItemManager and LocalControl from the providers once, at construction,
        /// rather than on every load.
        /// </summary>
        public ClientItemCacheDataProvider(IClientItemManagerProvider ciprov, ILocalControlProvider lcprov)
        {
            _clientItemManager = ciprov.ClientItemManager;
            _localControl = lcprov.LocalControl;
        }

        public DataTable BuildSchemaTable()
        {
            var dataTable =
                new DataTable
                {
                    Columns =
                    {
                        { GridColumnType, typeof(string) },
                        { GridColumnName, typeof(string) },
                        { GridColumnLastUpdated, typeof(DateTime) },
                        { GridColumnUpdateRequired, typeof(string) },
                        { GridColumnItemId, typeof(Guid) },
                    }
                };

            // With this key, adding a second row with the same item Guid throws, so an id that
            // appears in more than one category stops the load at Rows.Add.
            dataTable.PrimaryKey = new[] { dataTable.Columns[GridColumnItemId] };

            return dataTable;
        }

        public DataTable LoadClientItemData()
        {
            var dataTable = BuildSchemaTable();
            // The database location comes from the client item manager, and the connection opened
            // below is shared by every category's query.
            var db = new ClientItemDatabase(_clientItemManager.GetDatabaseLocation());

            using (var clientItemDatabaseConnection = db.GetConnection())
            {
                foreach (var entry in UtilConstants.Categories)
                {
                    var categoryId = entry.Key;
                    var categoryName = entry.Value;
                    ClientItemDigest[] clientItemDigests = null;

                    // Any failure getting digests is swallowed, so clientItemDigests stays null
                    // and this category's rows keep the cached checksum from column 4.
                    try
                    {
                        clientItemDigests = ClientItemsProxy.GetClientItemDigestsByCategory(categoryId);
                    }
                    catch
                    {
                    }

                    // The reader is disposed at the end of each category iteration, before the
                    // next category's query runs.
                    using var reader = db.GetClientItems(entry.Key, clientItemDatabaseConnection);
                    ApplicablePolicy[] applicablePolicies = null;

                    // Only the agent policies category is filtered, keeping items whose Guid
                    // matches a PolicyId returned by the local control.
                    if (categoryId == UtilConstants.AgentPoliciesCategoryId)
                    {
                        applicablePolicies = _localControl.GetApplicablePolicies();
                    }

                    while (reader.Read())
                    {
                        // Rows with no checksum in column 5 are skipped.
                        if (reader.IsDBNull(5))
                        {
                            continue;
                        }

                        // get hash, check for update required
                        var clientId = reader.GetGuid(0);
                        var cachedChecksum = reader.GetString(4);
                        var checksum = reader.IsDBNull(5) ? "" : reader.GetString(5);
                        var data = reader.IsDBNull(6) ? "" : reader.GetString(6);
                        // A missing update time falls back to the current local time.
                        var updated = reader.IsDBNull(7) ? DateTime.Now : reader.GetDateTime(7);

                        // Items with no cached data are left out of the grid.
                        if (string.IsNullOrEmpty(data))
                        {
                            continue;
                        }

                        // Retrieve the XML document
                        var XMLDoc = new XmlDocument();
                        // Malformed XML throws here and ends the whole load. The name is
                        // the first root child element whose local name is Name, whatever its
                        // namespace.
                        XMLDoc.LoadXml(data);
                        // Load the Name node based on the XPath Node
                        var name = XMLDoc.SelectSingleNode("/*/*[local-name() = 'Name']").InnerText;

                        if (applicablePolicies != null && applicablePolicies.FirstOrDefault(p => p.PolicyId == clientId) == null)
                        {
                            continue;
                        }

                        // Fetch the most up to date information for select item types
                        if (clientItemDigests != null)
                        {
                            // Check for an up to date string representation of the item
                            var checkeDigest = clientItemDigests.FirstOrDefault(dig => dig.ItemId.Equals(clientId));
                            // A matching digest replaces the cached checksum, and if none matches
                            // the value from column 4 stays.
                            if (checkeDigest != null)
                            {
                                cachedChecksum = checkeDigest.Hash;
                            }
                        }

                        var row = dataTable.NewRow();

                        row[GridColumnType] = categoryName;
                        row[GridColumnName] = name;
                        row[GridColumnLastUpdated] = updated;
                        row[GridColumnItemId] = clientId;

                        // Example: a checksum of "a1" against a digest hash of "a1" gives No,
                        // while against "A1" it gives Yes, since the comparison is ordinal and
                        // case-sensitive.
                        bool clientItemChecksumMatch = StringComparer.Ordinal.Equals(checksum, cachedChecksum);
                        string updateRequired = (clientItemChecksumMatch == true) ? UpdateRequiredFalse : UpdateRequiredTrue;
                        row[GridColumnUpdateRequired] = updateRequired;

                        dataTable.Rows.Add(row);
                    }
                }
            }

            return dataTable;
        }
    }
}
