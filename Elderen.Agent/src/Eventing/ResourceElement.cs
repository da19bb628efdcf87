/*
 * Wraps the resource element of a resource, holding its type Guid in a resourceTypeGuid child and
 * its type keys in a resourceTypeKeys child.
 */
using System;
using Elderen.ServiceBus.XElementDispatch;
using System.Xml.Linq;


namespace Elderen.Agent.Eventing
{
	public class ResourceElement : XElementAttachable
	{
		XElement _resourceTypeEle;
		ResourceTypeKeys _resourceTypeKeys;
		XElement _managedEle;


		protected XElement GetResourceTypeEle()
		{
			return GetChildElement(ref _resourceTypeEle, "resourceTypeGuid");
		}

		protected XElement GetManagedEle()
		{
			return GetChildElement(ref _managedEle, "managed");
		}

		public Guid ResourceTypeId
		{
			get
			{
				// Empty while the element holds no type. Reading never creates the element.
				if(_resourceTypeEle == null && Element?.Element("resourceTypeGuid") == null)
				{
					return Guid.Empty;
				}

				return new Guid(GetResourceTypeEle().Value);
			}
			set
			{
				// Stored in braced B form, which the Guid constructor in the getter parses back.
				GetResourceTypeEle().Value = value.ToString("B");
			}
		}
		
		public ResourceTypeKeys ResourceTypeKeys
		{
			get
			{
				return GetChildElement(ref _resourceTypeKeys, "resourceTypeKeys");
			}
		}
	}
}
