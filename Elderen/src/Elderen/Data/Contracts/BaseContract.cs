/*
 * Root type for the data contracts. It gives them a data contract namespace, a fixed Guid and a
 * display name for automatic registration, and it raises PropertyChanged so that listeners can
 * follow edits. Derived contracts call NotifyPropertyChanged from their setters.
 */
using Elderen.Attributes;
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace Elderen.Data.Contracts
{
    [Serializable]
    [DataContract(Namespace = "http://schemas.contracts.example/dc/")]
    [Guid("604f66bc-10d5-40d6-ab84-1a1bc31a5e6b")]
    [AutoRegisterClass(DisplayName = "Base Contract")]
    public class BaseContract
        : INotifyPropertyChanged
    {
        /// <summary>
        /// Builds a new prefix set on every read, binding arr, mss, adc and dc. The adc prefix maps
        /// to the same namespace as this class's DataContract.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        [System.Xml.Serialization.XmlNamespaceDeclarations]
        public static System.Xml.Serialization.XmlSerializerNamespaces xmlns
        {
            get
            {
                var n = new System.Xml.Serialization.XmlSerializerNamespaces();
                n.Add("arr", Serialization.XmlDictionaryGlobals.SerializationArrayNamespace.Value);
                n.Add("mss", Serialization.XmlDictionaryGlobals.SerializationNamespace.Value);
                n.Add("adc", "http://schemas.contracts.example/dc/");
                n.Add("dc", Serialization.XmlDictionaryGlobals.DataContractNamespace.Value);
                return n;
            }
        }
        
        public BaseContract()
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void NotifyPropertyChanged( string propertyName )
        {
            // The ?. operator reads the delegate once, so nothing is raised when no handler is
            // attached.
            PropertyChanged?.Invoke( this, new PropertyChangedEventArgs( propertyName ) );
        }
    }
}
