/*
 * Sandbox action that names a sandbox and holds a restrictions number. Its legacy writer appends
 * an optional name element and a restrictions element after the base output, and it reports its
 * own legacy node name.
 */
using System;
using System.Runtime.Serialization;
using System.Xml;

namespace Elderen.Data.Contracts.Agent.ApplicationControl.Actions
{
    [DataContract(Namespace = "http://schemas.elderen.com/dc/Agent/ApplicationControl/Actions/")]
    [System.Runtime.InteropServices.Guid("f7089bae-8996-4b08-9b43-5888caca23f6")]
    public class SandboxActionContract : ApplicationActionContract
    {         
        protected const string sLayerName = "layerName";
        protected const string sLayerType = "type";
        protected const string sRestrictions = "restrictions";

        private string _sandboxName;
        [DataMember]
        public string SandboxName
        {
            get { return _sandboxName; }
            set { _sandboxName = value; NotifyPropertyChanged("SandboxName"); }
        }

        /// <summary>
        /// Plain int written as decimal text; this class attaches no meaning to its value.
        /// </summary>
        private int _restrictions;
        [DataMember]
        public int Restrictions
        {
            get { return _restrictions; }
            set { _restrictions = value; NotifyPropertyChanged("Restrictions"); }
        }

        public SandboxActionContract()
        {
        }

        protected override void OnGetLegacyClientXml(XmlTextWriter xmlWriter)
        {
            base.OnGetLegacyClientXml(xmlWriter);

            // Null or empty names skip the name element, while restrictions is always written; for
            // example, 0 gives <restrictions>0</restrictions>.
            if (!string.IsNullOrEmpty(SandboxName))
            {
                xmlWriter.WriteElementString("name", SandboxName);
            }

            xmlWriter.WriteElementString(sRestrictions, Restrictions.ToString());
        }
    
        /// <summary>
        /// Overrides the base value so that this action's legacy node name is SandboxAction.
        /// </summary>
        protected override string LegacyClientItemNodeName
        {
            get
            {
                return "SandboxAction";
            }
        }
    }
}
