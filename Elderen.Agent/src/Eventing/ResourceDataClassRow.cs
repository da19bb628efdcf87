/*
 * Adds column values to a data class row, either as a reference to another resource's ref number
 * or as a resource type key with braced Guids.
 */
using System;
using Elderen.ServiceBus.XElementDispatch;

using System.Xml.Linq;


namespace Elderen.Agent.Eventing
{
	public class ResourceDataClassRow : XElementAttachable
	{
		public XElement AddResourceRef( string pszColName, int dwRef )
		{
			// A ref of 0 adds nothing and returns null; refs handed out by InventoryEvent start at
			// 1.
			if (dwRef != 0)
			{
				XElement XTemp = new XElement("resourceRef");
				Element.Add(XTemp);
				XTemp.SetAttributeValue("col", pszColName);
				XTemp.SetAttributeValue("ref", dwRef);

				return XTemp;
			}

			return null;
		}

		public XElement AddResourceTypeKey( string pszColName,  Guid guidRTK,  Guid guidRT, bool create = true)
		{
			XElement XTemp = new XElement("resourceTypeKey");
			Element.Add(XTemp);
			XTemp.SetAttributeValue("col", pszColName);
			XTemp.SetAttributeValue("guid", guidRTK.ToString("B"));
			XTemp.SetAttributeValue("resourceTypeGuid", guidRT.ToString("B"));

			// The create attribute is written only when requested, never as false.
			if (create)
			{
				XTemp.SetAttributeValue("create", "true");
			}

			return XTemp;
		}
	}
}
