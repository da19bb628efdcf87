/*
 * Holds the name and an integer type of a layer to apply. Both are data contract members.
 * OnGetLegacyClientXml writes them, after the base output, as attributes of a single applySvsLayer
 * element.
 */
using System;
using System.Xml;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

using Elderen.Utils;
using Elderen.Serialization;
using Elderen.Data.Contracts.Agent;

namespace Elderen.Data.Contracts.Agent.ApplicationControl.Actions
{
    [Guid("f7089bae-8996-4b08-9b43-5888caca23f6")]
    [DataContract(Namespace=DataContractConstants.Namespaces.ApplicationControl.Actions)]
    public class ApplySVSLayerContract : ApplicationActionContract
    {
        /// <summary>
        /// Protected names for subclasses; of these three, only sLayerType is used by the writer
        /// below.
        /// </summary>
        protected const String sLayerName = "layerName";
        protected const String sLayerType = "type";
        protected const String sLayer = "layer";

        private String _layerName;
        private Int32 _layerType;

        #region properties

        [DataMember]
        public Int32 LayerType
        {
            get { return _layerType; }
            set { _layerType = value; NotifyPropertyChanged("LayerType"); }
        }

        [DataMember]
        public String LayerName
        {
            get { return _layerName; }
            set { _layerName = value; NotifyPropertyChanged("LayerName"); }
        }

        #endregion

        public ApplySVSLayerContract()
        {
        }

        #region legacy serialization

        protected override void OnGetLegacyClientXml(System.Xml.XmlTextWriter xmlWriter)
        {
            base.OnGetLegacyClientXml(xmlWriter);

            xmlWriter.WriteStartElement("applySvsLayer");

            // The name attribute is written with the literal "name", not sLayerName. LayerType
            // goes through Int32.ToString, so a type of 3 gives type="3".
            xmlWriter.WriteAttributeString("name", LayerName);
            xmlWriter.WriteAttributeString(sLayerType, LayerType.ToString());

            xmlWriter.WriteEndElement();
        }

        #endregion
    }
}
