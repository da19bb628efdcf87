/*
 * Marks an action that denies Windows hooking, with no data of its own. Its legacy XML is the base
 * output followed by an empty denyWindowsHooking element.
 */
using System;
using System.Runtime.Serialization;
using System.Xml;
using System.Runtime.InteropServices;

using Elderen.Utils;
using Elderen.Serialization;
using Elderen.Data.Contracts.Agent;

namespace Elderen.Data.Contracts.Agent.ApplicationControl.Actions
{
    [Guid("e541db2b-79f1-4619-95c1-6f6a63a70127")]
    [DataContract(Namespace=DataContractConstants.Namespaces.ApplicationControl.Actions)]
    public class DenyWindowsHookingContract : ApplicationActionContract
    {
        #region construction

        public DenyWindowsHookingContract() : base()
        {
        }

        #endregion

        protected override void OnGetLegacyClientXml(System.Xml.XmlTextWriter xmlWriter)
        {
            base.OnGetLegacyClientXml(xmlWriter);

            // An element with no content; its presence alone signals the action.
            xmlWriter.WriteElementString("denyWindowsHooking", "");
        }
    }
}
