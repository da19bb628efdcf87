/*
 * Keeps a serialization scope and a cache of data contract serializers for code running inside a
 * context, and uses GetCurrentContext from the base class to find the active one. A context either
 * owns its own factory and scope, or wraps another context, in which case m_objContextReference
 * supplies both. GetContext wraps an existing current context, so callers share its factory cache
 * and scope. The static properties read the scope of the current context and return false or None
 * when there is none.
 */
using Elderen;
using Elderen.Context;
using Elderen.Reflection;
using Elderen.Security;
using System.ComponentModel.Design;
using System.Security.Principal;

namespace Elderen.Serialization
{
    public class DataContractSerializerContext : CreatableContextBase<DataContractSerializerContext>
    {
        /// <summary>
        /// Read only when m_objContextReference is null; a wrapping context never uses it.
        /// </summary>
        private DataContractSerializerFactory _factory;
        /// <summary>
        /// Null means no scope was given, and Scope then reports SerializationScope.None.
        /// </summary>
        private SerializationScope? _scope = null;

        public DataContractSerializerFactory Factory { get { return m_objContextReference != null?m_objContextReference.Factory:_factory;} }

        public DataContractSerializerContext() : base()
        {
            _factory = new DataContractSerializerFactory();
        }

        public DataContractSerializerContext(SerializationScope scope) : base()
        {
            _factory = new DataContractSerializerFactory();
            _scope = scope;
        }

        /// <summary>
        /// Sets no factory or scope of its own, so Factory and Scope rely on m_objContextReference
        /// to supply them.
        /// </summary>
        public DataContractSerializerContext(DataContractSerializerContext inner) : base(inner) 
        { }

        public SerializationScope Scope {
            get {
                if(m_objContextReference != null)
                    return m_objContextReference.Scope;
                return _scope ?? SerializationScope.None;
            }
        }

        /// <summary>
        /// With no current context, the result has a new, empty factory cache and scope None.
        /// </summary>
        public static DataContractSerializerContext GetContext()
        {
            var current = GetCurrentContext();
            if (current == null)
            {
                current = new DataContractSerializerContext();
                return current;
            }
            else
                return new DataContractSerializerContext(current);
        }

        /// <summary>
        /// Ignores any current context, so the new context starts with a fresh factory cache.
        /// </summary>
        public static DataContractSerializerContext CreateContext(SerializationScope scope)
        {
            return new DataContractSerializerContext(scope);
        }

        public static SerializationScope CurrentSerializationScope {
            get {
                var current = GetCurrentContext();
                return (current == null ? SerializationScope.None : current.Scope);
            }
        }

        public static bool CurrentSerializationScopeIsToStorage
        {
            get
            {
                var current = GetCurrentContext();
                return (current != null && current.Scope == SerializationScope.ToStorage);
            }
        }

        public static bool CurrentSerializationScopeIsFromStorage
        {
            get
            {
                var current = GetCurrentContext();
                return (current != null && current.Scope == SerializationScope.FromStorage);
            }
        }

        public static bool CurrentSerializationScopeIsExport
        {
            get
            {
                var current = GetCurrentContext();
                return (current != null && current.Scope == SerializationScope.Export);
            }
        }

        public static bool CurrentSerializationScopeIsToStorageOrExport
        {
            get
            {
                var current = GetCurrentContext();
                return (current != null && (current.Scope == SerializationScope.ToStorage || current.Scope == SerializationScope.Export));
            }
        }

        /// <summary>
        /// True for every scope except FromStorage, including None, as long as a context exists.
        /// With no current context it is false.
        /// </summary>
        public static bool CurrentSerializationScopeIsMinimise
        {
            get
            {
                var current = GetCurrentContext();
                return (current != null && !(current.Scope == SerializationScope.FromStorage));
            }
        }

    }
}
