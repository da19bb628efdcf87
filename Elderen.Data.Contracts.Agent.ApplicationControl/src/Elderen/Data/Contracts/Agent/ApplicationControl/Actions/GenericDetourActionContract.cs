/*
 * Action that names one DLL for x86 and one for x64, and writes them as dllX86 and dllX64 elements
 * after the base class's legacy XML.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Xml;

namespace Elderen.Data.Contracts.Agent.ApplicationControl.Actions
{
    [Guid( "2bf75041-6769-4637-8e86-0af036df6297" )]
    [DataContract(Namespace = "http://schemas.elderen.com/dc/Agent/ApplicationControl/Actions/")]
    public class GenericDetourActionContract : ApplicationActionContract
    {
        public GenericDetourActionContract() : base()
        {
        }

        private string _dllX86;
        [DataMember]
        public string DllX86
        {
            get { return _dllX86; }
            set { _dllX86 = value; NotifyPropertyChanged("DllX86"); }
        }

        private string _dllX64;
        [DataMember]
        public string DllX64
        {
            get { return _dllX64; }
            set { _dllX64 = value; NotifyPropertyChanged("DllX64"); }
        }

        protected override void OnGetLegacyClientXml(XmlTextWriter xmlWriter)
        {
            base.OnGetLegacyClientXml(xmlWriter);
            // Both elements are always written, in this order. A null value yields an empty
            // element, and the writer escapes any special characters in the text.
            xmlWriter.WriteElementString( "dllX86", _dllX86 );
            xmlWriter.WriteElementString( "dllX64", _dllX64 );
        }
    }
}
