/*
 * Event data built from a data-contract serialization failure, carrying the exception, the XML
 * name to resolve and a slot where a handler can supply the matching type.
 */
using System;
using System.Xml;

namespace Elderen.Serialization
{
    public class DataContractResolveEventArgs : EventArgs
    {
        #region Private Members

        private XmlQualifiedName _qualifiedName = new XmlQualifiedName();
        private DataContractSerializationException _exception;
        private Type _datacontract;

        #endregion

        #region Ctor/Dtor

        public DataContractResolveEventArgs(DataContractSerializationException ser)
        {
            _exception = ser;
            // Prefers the actual name and falls back to the root name when it is null or empty. A
            // null ser throws NullReferenceException here.
            if ((ser.ActualQualifiedName != null) && !ser.ActualQualifiedName.IsEmpty)
                _qualifiedName = ser.ActualQualifiedName;
            else
                _qualifiedName = ser.RootQualifiedName;
        }

        #endregion

        #region Public Interface

        public DataContractSerializationException Exception
        {
            get { return _exception; }
        }

        public XmlQualifiedName QualifiedName
        {
            get { return _qualifiedName; }
        }

        /// <summary>
        /// Stays null until a handler sets it.
        /// </summary>
        public Type DataContract
        {
            get
            {
                return _datacontract;
            }
            set
            {
                _datacontract = value;
            }
        }

        #endregion
    }
}
