/*
 * Marks an action that denies execution. It has no data of its own. Its legacy XML is the base
 * output followed by an empty denyExecute element.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.InteropServices;
using System.Xml;

using Elderen.Utils;
using Elderen.Serialization;
using Elderen.Data.Contracts.Agent;

namespace Elderen.Data.Contracts.Agent.ApplicationControl.Actions
{
    [Guid("4aae550f-a97a-4f61-a745-0f5504fa49b0")]
    [DataContract(Namespace=DataContractConstants.Namespaces.ApplicationControl.Actions)]
    public class DenyExecuteContract : ApplicationActionContract
    {
        public DenyExecuteContract() : base()
        {
        }

        protected override void OnGetLegacyClientXml(XmlTextWriter xmlWriter)
        {
            base.OnGetLegacyClientXml(xmlWriter);
            // The element carries no content; its presence alone signals the action.
            xmlWriter.WriteElementString("denyExecute", "");
        }

    }
}
