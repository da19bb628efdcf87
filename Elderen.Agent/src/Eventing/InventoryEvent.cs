/*
 * Builds an inventory event as an XML document: a body root holding params and
 * inventory/resources, with each resource a resourceItem element. CreateEvent parses a fresh body
 * document, makes its root the event element and stamps the agent id. OnAttach adds the params and
 * inventory children and resets numbering, and adding a resource needs those children in place.
 * Resources get sequential ref numbers and are found again through two maps keyed by string or
 * SID, which see only resources added through this object since the last attach.
 */
using System;
using System.Collections.Generic;
using Elderen.ServiceBus.XElementDispatch;

using System.Xml.Linq;
using Elderen.Agent.Management;
using System.Security.Principal;
using ElderenAgentDataConstants = Elderen.Data.Contracts.Agent.Constants;

namespace Elderen.Agent.Eventing
{
	public class InventoryEvent : XElementAttachable
	{
		XDocument _document = null;

		/// <summary>
		/// Next ref number to hand out; after attach the computer resource takes 1, so the first
		/// keyed resource gets 2 and the next 3.
		/// </summary>
		int _resourceRef = 1;

		Dictionary<string, XElement> _stringResourceMap = new Dictionary<string, XElement>();
		Dictionary<SecurityIdentifier, XElement> _sidResourceMap = new Dictionary<SecurityIdentifier, XElement>();
		ResourceInventory _thisResource = null;

		public InventoryEvent()
		{
			CreateEvent();
		}

		public void CreateEvent()
		{
			_document = XDocument.Parse("<body />");
			Element = _document.Root;

			this.AgentId = CoreManagementAgent.GetAmsAgentId();
		}


		//--- ok to over writte
		protected override void OnAttach(XElement thisNode)
		{
			base.OnAttach(thisNode);

			Element.Add(new XElement("params"));
			Element.Add(new XElement("inventory", new XElement("resources")));

			// Refs, _thisResource and the key maps restart on attach, so a second attach points
			// at the new elements.
			_resourceRef = 1;
			_thisResource = null;
			_stringResourceMap.Clear();
			_sidResourceMap.Clear();
			GetThisResource();
		}

		/// <summary>
		/// Reads and writes the agentId attribute on the document root, not on Element, so it stays
		/// on the root even if the event is attached elsewhere; a missing attribute gives
		/// Guid.Empty, and values are stored in braced B form.
		/// </summary>
		public Guid AgentId
		{
			get
			{
				var agentId = _document.Root.Attribute("agentId");
				if (agentId == null)
				{
					return Guid.Empty;
				}

				return new Guid(agentId.Value);
			}
			set
			{
				var agentId = _document.Root.Attribute("agentId");
				if (agentId == null)
				{
					_document.Root.SetAttributeValue("agentId", value.ToString("B"));
				}
				else
				{
					agentId.Value = value.ToString("B");
				}
			}
		}



		/// <summary>
		/// Appends a new resourceItem under Resources and gives it the next ref; type and name are
		/// written only when supplied. Callers must record the element in a key map for GetResource
		/// to find it.
		/// </summary>
		private ResourceInventory AddResource(Guid? resourceType = null, String pszName = null)
		{
			ResourceInventory resInv = new ResourceInventory();

			var Resource = new XElement("resourceItem");
			Resources.Add(Resource);
			resInv.Element = Resource;
			resInv.ResourceRef = _resourceRef++;

			if (pszName != null)
			{
				resInv.Name = pszName;
			}

			if (resourceType.HasValue)
			{
				resInv.Resource.ResourceTypeId = resourceType.Value;
			}

			return resInv;
		}

		/// <summary>
		/// Looks only in the string map, never in the XML, and wraps the stored element in a new
		/// TResource on each call; an unknown key gives null.
		/// </summary>
		public TResource GetResource<TResource>(String key, Guid? resourceType = null, String pszName = null) where TResource : ResourceInventory, new()
		{
			if (!_stringResourceMap.ContainsKey(key))
			{
				return null;
			}

			TResource resourceInfo = new TResource();
			resourceInfo.Element = _stringResourceMap[key];

			return resourceInfo;
		}

		public ResourceInventory GetResource(String key, Guid? resourceType = null, String pszName = null)
		{
			return GetResource<ResourceInventory>(key, resourceType, pszName);
		}


		/// <summary>
		/// Always appends a new resource; reusing a key points the map at the new element and
		/// leaves the old one in the resources list, no longer reachable by key.
		/// </summary>
		public ResourceInventory AddResource(String key, Guid? resourceType = null, String pszName = null)
		{
			ResourceInventory resourceInfo = AddResource(resourceType, pszName);
			_stringResourceMap[key] = resourceInfo.Element;
			return resourceInfo;
		}

		public TResource GetResource<TResource>(SecurityIdentifier key, Guid? resourceType = null, String pszName = null) where TResource : ResourceInventory, new()
		{
			if (!_sidResourceMap.ContainsKey(key))
			{
				return null;
			}

			TResource resourceInfo = new TResource();
			resourceInfo.Element = _sidResourceMap[key];

			return resourceInfo;
		}

		public ResourceInventory GetResource(SecurityIdentifier key, Guid? resourceType = null, String pszName = null)
		{
			return GetResource<ResourceInventory>(key, resourceType, pszName);
		}

		public ResourceInventory AddResource(SecurityIdentifier key, Guid? resourceType = null, String pszName = null)
		{
			ResourceInventory resourceInfo = AddResource(resourceType, pszName);
			_sidResourceMap[key] = resourceInfo.Element;
			return resourceInfo;
		}


		/// <summary>
		/// The computer resource is created on first use after each attach, typed as Computer and
		/// tagged with the agent id.
		/// </summary>
		private ResourceInventory GetThisResource()
		{
			if (_thisResource == null)
			{
				_thisResource = AddResource(ElderenAgentDataConstants.ResourceTypes.Computer);
				_thisResource.Element.SetAttributeValue("guid", CoreManagementAgent.GetAmsAgentId());
			}

			return _thisResource;
		}

		

		XElement Inventory
		{
			get
			{
				return Element.Element("inventory");
			}
		}


		public XElement Resources
		{
			get
			{
				return this.Inventory.Element("resources");
			}
		}

		public XElement Params
		{
			get
			{
				return this.Element.Element("params");
			}
		}
		
		public ResourceInventory ThisResource
		{
			get
			{
				return GetThisResource();
			}
		}



		public XElement Body { get { return _document.Root; } }








	}
}
