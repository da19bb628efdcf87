/*
 * Event data naming an assembly and the XML and data-contract types found in it, held in private
 * lists filled from the constructor arguments.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Elderen.Serialization
{
    [System.Serializable]
    public class DataContractAssemblyLoadedEventArgs : EventArgs
    {
        #region Private members

        private Assembly _assembly;
        private List<Type> _dataContractTypes = new List<Type>();
        private List<Type> _xmlTypes = new List<Type>();

        #endregion

        #region Ctor/Dtor

        /// <summary>
        /// A null list argument makes AddRange throw ArgumentNullException; empty lists are
        /// accepted.
        /// </summary>
        public DataContractAssemblyLoadedEventArgs(Assembly assembly, List<Type> XmlTypes, List<Type> DataContractTypes)
        {
            _assembly = assembly;
            // Each list passed in is copied into its matching property.
            _xmlTypes.AddRange(XmlTypes);
            _dataContractTypes.AddRange(DataContractTypes);
        }

        #endregion

        #region Public Interface

        public Assembly Assembly
        {
            get { return _assembly; }
            set { _assembly = value; }
        }

        /// <summary>
        /// Both list getters hand out the internal lists themselves, so a handler that adds or
        /// removes types changes what every later reader of these args sees.
        /// </summary>
        public List<Type> DataContractTypes
        {
            get { return _dataContractTypes; }
        }

        public List<Type> XmlTypes
        {
            get { return _xmlTypes; }
        }

        #endregion
    }
}
