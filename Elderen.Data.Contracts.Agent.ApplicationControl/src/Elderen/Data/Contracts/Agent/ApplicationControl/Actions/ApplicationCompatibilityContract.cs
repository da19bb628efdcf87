/*
 * Describes an application compatibility layer: a layer name, a standard-layer flag, lists of flag
 * and shim references, and separate x86 and x64 shim lists. The lists are created lazily by their
 * getters. OnGetLegacyClientXml writes flat elements for the layer and then one wrapper per list.
 * It checks the backing fields, not the properties, so whether a list appears depends on whether
 * it was ever read or assigned. Two nested contracts, ShimReference and Shim, hold each
 * reference's name with a parameter, and each shim's name with a DLL name.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Xml;

using Elderen.Data.Contracts.Agent;
using Elderen.Data.Contracts.Agent.ClientItems;
using Elderen.Serialization;
using Elderen.Utils;

namespace Elderen.Data.Contracts.Agent.ApplicationControl.Actions
{
    [Guid("6e9f012e-28d8-450f-aa9b-728857eb59d6")]
    [DataContract(Namespace = DataContractConstants.Namespaces.ApplicationControl.Actions)]
    public class ApplicationCompatibilityContract : ApplicationActionContract
    {
        private String _layerName;
        private Boolean _isStandardLayer;
        /// <summary>
        /// Start as null and stay null until a getter or setter touches them. The XML writer uses
        /// that null to skip the list entirely.
        /// </summary>
        private ObservableCollection<String> _flagRefs = null;
        private ObservableCollection<ShimReference> _shimRefs = null;
        private ObservableCollection<Shim> _shimsX86 = null;
        private ObservableCollection<Shim> _shimsX64 = null;

        /// <summary>
        /// Names for the XML elements; RefName is the attribute that carries each reference or shim
        /// name.
        /// </summary>
        private static class XmlConstants
        {
            public const String LayerName = "LayerName";
            public const String IsStandardLayer = "IsStandardLayer";

            public const String FlagReferences = "FlagReferences";
            public const String FlagReference = "FlagReference";

            public const String ShimReferences = "ShimReferences";
            public const String ShimReferenceConst = "ShimReference";
            public const String ShimsX86 = "ShimsX86";
            public const String ShimsX64 = "ShimsX64";
            public const String Shim = "Shim";
            public const String Commandline = "Commandline";

            public const String RefName = "name";

            public static String DbName = "DbName";
            public const String DbGuidX86 = "DbGuidX86";
            public const String DbGuidX64 = "DbGuidX64";
        }

        //
        // constructors
        //
        public ApplicationCompatibilityContract()
            : base()
        {
        }

        [DataMember]
        public Boolean IsStandardLayer
        {
            get { return _isStandardLayer; }
            set
            {
                _isStandardLayer = value;
                NotifyPropertyChanged("IsStandardLayer");
            }
        }

        [DataMember]
        public String LayerName
        {
            get { return _layerName; }
            set
            {
                _layerName = value;
                NotifyPropertyChanged("LayerName");
            }
        }

        /// <summary>
        /// The getter never returns null: the first read stores a new empty collection. As a
        /// result, merely reading the property, even without adding items, makes the XML writer
        /// emit an empty FlagReferences wrapper. The same pattern holds for the other three list
        /// properties.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public ObservableCollection<String> FlagReferences
        {
            get
            {
                if (_flagRefs == null)
                {
                    _flagRefs = new ObservableCollection<String>();
                }
                return _flagRefs;
            }
            set
            {
                _flagRefs = value;
                NotifyPropertyChanged("FlagReferences");
            }
        }

        [DataMember(EmitDefaultValue = false)]
        public ObservableCollection<ShimReference> ShimReferences
        {
            get
            {
                if (_shimRefs == null)
                {
                    _shimRefs = new ObservableCollection<ShimReference>();
                }
                return _shimRefs;
            }
            set
            {
                _shimRefs = value;
                NotifyPropertyChanged("ShimReferences");
            }
        }

        [DataMember(EmitDefaultValue = false)]
        public ObservableCollection<Shim> ShimsX86
        {
            get
            {
                if (_shimsX86 == null)
                {
                    _shimsX86 = new ObservableCollection<Shim>();
                }
                return _shimsX86;
            }
            set
            {
                _shimsX86 = value;
                NotifyPropertyChanged("ShimsX86");
            }
        }

        [DataMember(EmitDefaultValue = false)]
        public ObservableCollection<Shim> ShimsX64
        {
            get
            {
                if (_shimsX64 == null)
                {
                    _shimsX64 = new ObservableCollection<Shim>();
                }
                return _shimsX64;
            }
            set
            {
                _shimsX64 = value;
                NotifyPropertyChanged("ShimsX64");
            }
        }

        /// <summary>
        /// Does not call the base writer, so output starts directly with DbName. Order is DbName,
        /// LayerName, IsStandardLayer, the two database Guids, then the flag, shim reference, x86
        /// shim and x64 shim lists.
        /// </summary>
        protected override void OnGetLegacyClientXml(System.Xml.XmlTextWriter xmlWriter)
        {
            // Name comes from the base contract and is written as the DbName element;
            // IsStandardLayer is written as "True" or "False".
            xmlWriter.WriteElementString(XmlConstants.DbName, Name);

            xmlWriter.WriteElementString(XmlConstants.LayerName, _layerName);

            xmlWriter.WriteElementString(XmlConstants.IsStandardLayer, IsStandardLayer.ToString());
            // Calls GuidGenerator.Create with the item id and a different name string for each
            // architecture. Guid.ToString() with no format gives the hyphenated form without
            // braces, unlike the "B" form used by the ActiveX contract.
            xmlWriter.WriteElementString(XmlConstants.DbGuidX86, GuidGenerator.Create(this.ItemId, XmlConstants.DbGuidX86).ToString());
            xmlWriter.WriteElementString(XmlConstants.DbGuidX64, GuidGenerator.Create(this.ItemId, XmlConstants.DbGuidX64).ToString());

            // Tests the field, not the property, so reading FlagReferences here cannot create the
            // list; the loop then uses the property, which is already non-null.
            if (_flagRefs != null)
            {
                xmlWriter.WriteStartElement(XmlConstants.FlagReferences);
                foreach (String flagRef in this.FlagReferences)
                {
                    xmlWriter.WriteStartElement(XmlConstants.FlagReference);
                    xmlWriter.WriteAttributeString(XmlConstants.RefName, flagRef);
                    xmlWriter.WriteEndElement();
                }
                xmlWriter.WriteEndElement();
            }

            if (_shimRefs != null)
            {
                xmlWriter.WriteStartElement(XmlConstants.ShimReferences);
                foreach (ShimReference shimRef in this.ShimReferences)
                {
                    xmlWriter.WriteStartElement(XmlConstants.ShimReferenceConst);
                    xmlWriter.WriteAttributeString(XmlConstants.RefName, shimRef.Name);
                    // The parameter is written as CDATA inside the ShimReference element only when
                    // it is non-empty. A parameter that contains "]]>" makes XmlTextWriter's
                    // WriteCData throw.
                    if (!String.IsNullOrEmpty(shimRef.Parameter))
                    {
                        xmlWriter.WriteCData(shimRef.Parameter);
                    }
                    xmlWriter.WriteEndElement();
                }
                xmlWriter.WriteEndElement();
            }

            if (_shimsX86 != null)
            {
                xmlWriter.WriteStartElement(XmlConstants.ShimsX86);
                foreach (Shim shim in _shimsX86)
                {
                    xmlWriter.WriteStartElement(XmlConstants.Shim);
                    xmlWriter.WriteAttributeString(XmlConstants.RefName, shim.Name);
                    // The DLL name becomes escaped text content of the Shim element when present;
                    // a shim with no DLL name is an empty element carrying only its name
                    // attribute.
                    if (!String.IsNullOrEmpty(shim.DllName))
                    {
                        xmlWriter.WriteString(shim.DllName);
                    }
                    xmlWriter.WriteEndElement();
                }
                xmlWriter.WriteEndElement();
            }

            // The x64 list is written exactly as the x86 list, under the ShimsX64 wrapper.
            if (_shimsX64 != null)
            {
                xmlWriter.WriteStartElement(XmlConstants.ShimsX64);
                foreach (Shim shim in _shimsX64)
                {
                    xmlWriter.WriteStartElement(XmlConstants.Shim);
                    xmlWriter.WriteAttributeString(XmlConstants.RefName, shim.Name);
                    if (!String.IsNullOrEmpty(shim.DllName))
                    {
                        xmlWriter.WriteString(shim.DllName);
                    }
                    xmlWriter.WriteEndElement();
                }
                xmlWriter.WriteEndElement();
            }
        }

        /// <summary>
        /// One shim reference, a name plus an optional parameter, serialized in the AppCompat
        /// namespace and written by the parent's XML writer.
        /// </summary>
        [DataContract(Namespace = DataContractConstants.Namespaces.ApplicationControl.AppCompat)]
        public class ShimReference : BaseContract
        {
            private String _parameter;
            private String _name;

            [DataMember]
            public String Name
            {
                get { return _name; }
                set
                {
                    _name = value;
                    NotifyPropertyChanged("Name");
                }
            }

            [DataMember]
            public String Parameter
            {
                get { return _parameter; }
                set
                {
                    _parameter = value;
                    NotifyPropertyChanged("Parameter");
                }
            }
        }

        /// <summary>
        /// One shim entry, a name plus an optional DLL name, used in both the x86 and x64 lists.
        /// </summary>
        [DataContract(Namespace = DataContractConstants.Namespaces.ApplicationControl.AppCompat)]
        public class Shim : BaseContract
        {
            private String _dllName;
            private String _name;

            [DataMember]
            public String Name
            {
                get { return _name; }
                set
                {
                    _name = value;
                    NotifyPropertyChanged("Name");
                }
            }

            [DataMember]
            public String DllName
            {
                get { return _dllName; }
                set
                {
                    _dllName = value;
                    NotifyPropertyChanged("DllName");
                }
            }
        }
    }
}
