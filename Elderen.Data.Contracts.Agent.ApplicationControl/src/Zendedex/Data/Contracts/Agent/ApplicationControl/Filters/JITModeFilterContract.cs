using Elderen.Data.Contracts.Agent.ClientItems;
using System;
using System.Runtime.InteropServices;
using System.Xml;


namespace Zendedex.Data.Contracts.Agent.ApplicationControl.Filters
{
    using Serialization = System.Runtime.Serialization;
    /// <summary>
    /// A filter that filters on users being in JIT mode for injection.
    /// </summary>
    [Serialization.DataContract(Namespace = ApplicationControlFiltersNamespace.Namespace)]
    [Guid("376a1011-c0ee-4bd5-aba6-5eb715c3c076")]
    public sealed class JITModeFilterContract : ApplicationFilterBaseContract {
        /// <summary>
        /// Writes to the XmlTextWriter
        /// </summary>
        /// <param name="xmlWriter">Xml Writer to write to</param>
        protected override void OnGetLegacyClientXml( XmlTextWriter xmlWriter ) {
            // The filter has no fields, so its legacy XML is exactly the base output.
            base.OnGetLegacyClientXml( xmlWriter );
        }
    }
}
