using System.Collections.Generic;

namespace Zendedex.ComponentModel.Composition
{
    /// <summary>
    /// Supplies the types a host registers in its container.
    /// </summary>
    public interface IExportProvider
    {
        IEnumerable<ExportedTypeInfo> Exports { get; }
    }
}
