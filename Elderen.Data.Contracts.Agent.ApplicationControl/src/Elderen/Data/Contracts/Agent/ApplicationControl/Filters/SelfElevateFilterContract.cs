/*
 * Writes no settings of its own: OnGetLegacyClientXml writes whatever the base class produces and
 * then a single empty selfElevateFilter element. In the legacy client XML, the filter is carried
 * only by the presence of that element.
 */
using Elderen.Data.Contracts.Agent.Properties;
using Elderen.Data.Contracts.Agent.ClientItems;
using System;
using System.Xml;
using System.Resources;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;


namespace Elderen.Data.Contracts.Agent.ApplicationControl.Filters
{
    [DataContract(Namespace = "http://schemas.elderen.com/dc/Agent/ApplicationControl/Filters/")]
    [Guid("639b4954-a087-4dce-a425-0eae272c8647")]
    public class SelfElevateFilterContract : ProcessContextFilterBaseContract
    {
        private class XmlConstants
        {
            public static string SelfElevateFilter { get { return "selfElevateFilter"; } }
        }

        #region Client Serialization
        protected override void OnGetLegacyClientXml(XmlTextWriter xmlWriter)
        {
            base.OnGetLegacyClientXml(xmlWriter);
            // A start followed directly by an end gives an element with no attributes and no
            // children.
            xmlWriter.WriteStartElement(XmlConstants.SelfElevateFilter);
            xmlWriter.WriteEndElement();
        }
        #endregion
    }
}
