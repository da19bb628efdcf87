/*
 * Holds an XmlSerializerFactoryEx in a scoped context. GetContext returns a new context with a
 * fresh factory when GetCurrentContext yields null. Otherwise it returns a new context built from
 * the current one, which creates no factory of its own.
 */
using Elderen.Context;

namespace Elderen.Serialization
{
    public class XmlSerializerContext : ContextBase<XmlSerializerContext>
    {
        private XmlSerializerFactoryEx _factory;
        public XmlSerializerFactoryEx Factory
        {
            get
            {
                // When m_objContextReference is non-null, the referenced context's factory is
                // returned, so a chain of contexts resolves to one factory.
                if (this.m_objContextReference != null)
                {
                    return this.m_objContextReference.Factory;
                }
                else
                {
                    return this._factory;
                }
            }
        }

        public XmlSerializerContext()
        {
            _factory = new XmlSerializerFactoryEx();
        }
        /// <summary>
        /// Leaves _factory null, so Factory returns null unless m_objContextReference is set.
        /// </summary>
        public XmlSerializerContext(XmlSerializerContext inner) : base(inner)
        {
        }
        public static XmlSerializerContext GetContext()
        {
            var current = GetCurrentContext();

            if (current == null)
            {
                current = new XmlSerializerContext();
            }
            else
            {
                current = new XmlSerializerContext(current);
            }
            return current;
        }
    }
}
