using System;

namespace Elderen.Agent.ApplicationControl.BrowserExtensions.Constants
{
    /// <summary>
    /// Resource type and data class GUIDs for browser extension inventory events.
    /// These must match the entries in the Elderen Server catalog.
    /// </summary>
    public static class BrowserExtensionGuids
    {
        /// <summary>
        /// ResourceType guid: "Browser Extension".
        /// </summary>
        public static readonly Guid ResourceTypeGuid = new Guid("{f9bc2891-f94a-4d86-a7c6-9da382a3235d}");

        /// <summary>
        /// DataClass: Identity — per-resource identifier data.
        /// </summary>
        public static readonly Guid IdentityDataClassGuid = new Guid("{d2dbbef2-4738-4995-9cf0-a22ed5a74232}");

        /// <summary>
        /// DataClass: Details — per-resource display data (name, version, author, etc.).
        /// </summary>
        public static readonly Guid DetailsDataClassGuid = new Guid("{7cc64759-9083-4106-b617-b5dd954019ad}");

        /// <summary>
        /// DataClass: Permissions — manifest requested permissions list.
        /// </summary>
        public static readonly Guid PermissionsDataClassGuid = new Guid("{9e277225-bf82-4af4-9a6f-048d758442fb}");

        /// <summary>
        /// DataClass: Inventory — links a browser extension to a user profile and browser.
        /// </summary>
        public static readonly Guid InventoryDataClassGuid = new Guid("{dcdd1d74-7802-4f8c-bf1b-1070913ccdde}");

        /// <summary>
        /// ResourceTypeKey: Store ID — the browser extension's unique identifier.
        /// </summary>
        public static readonly Guid StoreIdRtkGuid = new Guid("{7ef0b669-f9fd-40d2-86e6-972aec7d27e5}");

        /// <summary>
        /// Product ID.
        /// </summary>
        public static readonly Guid ProductIdGuid = new Guid("{27bedb8a-db37-4d53-b748-bc6651461fe4}");

        /// <summary>
        /// CLSID of this agent's browser extension discoverer class.
        /// </summary>
        public static readonly Guid AgentDiscovererClsid = new Guid("{2db712b9-9ba9-42c9-83d7-944fe03c291b}");
    }
}
