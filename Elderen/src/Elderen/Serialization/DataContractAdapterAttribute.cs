/*
 * Declares two attributes: one that only marks an assembly, and one that pairs an adapted type
 * with a data contract type and, optionally, an adapter type. They only store the types they are
 * given.
 */
using System;

namespace Elderen.Serialization
{
    [AttributeUsage(AttributeTargets.Assembly)]
    public class DataContractAdapterAssemblyAttribute : System.Attribute
    {
    }
    /// <summary>
    /// AllowMultiple lets a single assembly or class declare several such pairings.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class, AllowMultiple = true)]
    public class DataContractAdapterAttribute : System.Attribute
    {
        private readonly System.Type _adaptedType;
        private readonly System.Type _dataContractType;
        private readonly System.Type _adapterType;

        public Type AdaptedType { get { return _adaptedType; } }
        public Type DataContractType { get { return _dataContractType; } }
        public Type AdapterType { get { return _adapterType; } }

        /// <summary>
        /// This form leaves AdapterType null.
        /// </summary>
        public DataContractAdapterAttribute(System.Type AdaptedType, System.Type DataContractType)
        {
            _adaptedType = AdaptedType;
            _dataContractType = DataContractType;
        }

        public DataContractAdapterAttribute(System.Type AdaptedType, System.Type DataContractType, System.Type AdapterType)
        {
            _adaptedType = AdaptedType;
            _dataContractType = DataContractType;
            _adapterType = AdapterType;
        }
    }
}
