/*
 * Turns the public types of one assembly that sit in exactly one namespace into ExportedTypeInfo
 * entries. Services come from the type's MEF Export attributes, and the lifetime comes from
 * ExportClassFactoryTypeAttribute, defaulting to Transient. Subclasses choose the assembly and the
 * namespace.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reflection;

using Zendedex.Attributes;

namespace Zendedex.ComponentModel.Composition
{
    public abstract class NamespaceExportProvider : IExportProvider
    {
        protected abstract Assembly Assembly { get; }

        public abstract string Namespace { get; }

        public IEnumerable<ExportedTypeInfo> Exports
        {
            // This is a lazy iterator: Assembly and Namespace are read when enumeration starts,
            // and every enumeration rescans the assembly.
            get
            {
                var assembly = Assembly;
                string ns = Namespace;
                foreach (var type in assembly.GetExportedTypes())
                {
                    // The comparison is exact, so types in sub-namespaces are excluded.
                    if (type.Namespace == ns)
                    {
                        var factoryTypeAttribute = type.GetCustomAttribute<ExportClassFactoryTypeAttribute>(false);
                        // Only attributes declared on the type itself count; a matching type with
                        // no Export attribute is still yielded, with an empty Services array.
                        var exportAttributes = type.GetCustomAttributes<ExportAttribute>(false);
                        ExportClassFactoryType factoryType = (factoryTypeAttribute == null) ? ExportClassFactoryType.Transient : factoryTypeAttribute.ClassFactoryType;
                        var export = new ExportedTypeInfo(type,
                            exportAttributes.Select(ea => new ExportedTypeServiceInfo(ea)).ToArray(),
                            factoryType);
                        yield return export;
                    }
                }
            }
        }
    }
}
