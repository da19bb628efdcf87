/*
 * Marks a class with the lifetime that NamespaceExportProvider records for it; only one is allowed
 * per class, it is not inherited, and the parameterless form means Transient.
 */
using System;

namespace Zendedex.Attributes
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class ExportClassFactoryTypeAttribute : Attribute
    {
        private readonly ExportClassFactoryType _classFactoryType;

        public ExportClassFactoryType ClassFactoryType => _classFactoryType;

        /// <summary>
        /// With no argument the lifetime is Transient, the same value the provider uses when the
        /// attribute is absent.
        /// </summary>
        public ExportClassFactoryTypeAttribute()
        {
            _classFactoryType = ExportClassFactoryType.Transient;
        }

        public ExportClassFactoryTypeAttribute(ExportClassFactoryType classFactoryType)
        {
            _classFactoryType = classFactoryType;
        }
    }
}
