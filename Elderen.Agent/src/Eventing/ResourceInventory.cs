/*
 * Wraps one resourceItem of an inventory event, giving typed access to its resource and
 * resourceData children, its name, description and parent folder child elements, and its ref
 * attribute.
 */
using System;
using Elderen.ServiceBus.XElementDispatch;


using System.Xml.Linq;

namespace Elderen.Agent.Eventing
{
	public class ResourceInventory : XElementAttachable
	{
		ResourceElement _resourceElement;
		ResourceData _resourceData;
		XElement _name;
		XElement _desc;
		XElement _parentFolderId;

		//--- Child Elements ---
		public ResourceElement Resource
		{
			get
			{
				return GetChildElement(ref _resourceElement, "resource");
			}
		}

		public ResourceData ResourceData
		{
			get
			{
				return GetChildElement(ref _resourceData, "resourceData");
			}
		}

		//--- Data ---
		public string Name
		{
			get
			{
				return GetChildElement(ref _name, "name").Value;
			}
			set
			{
				GetChildElement(ref _name, "name").SetValue(value);
			}
		}

		public string Description
		{
			get
			{
				return GetChildElement(ref _desc, "description").Value;
			}
			set
			{
				GetChildElement(ref _desc, "description").SetValue(value);
			}
		}

		public Guid ParentFolderId
		{
			get
			{
				// Parses the parentFolderGuid text, which the setter writes in braced B form.
				return new Guid(GetChildElement(ref _parentFolderId, "parentFolderGuid").Value);
			}
			set
			{
				GetChildElement(ref _parentFolderId, "parentFolderGuid").SetValue(value.ToString("B"));
			}
		}

		public int ResourceRef
		{
			get
			{
				// Returns -1 when no ref attribute exists; InventoryEvent numbers resources from
				// 1.
				var XRef = Element.Attribute("ref");
				if (XRef != null)
				{
					return Convert.ToInt32(XRef.Value);
				}

				return -1;
			}
			set
			{
				Element.SetAttributeValue("ref", value);
			}
		}

	}
}
