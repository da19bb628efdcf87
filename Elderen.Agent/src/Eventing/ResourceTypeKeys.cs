/*
 * Holds resourceTypeKey children keyed by a guid attribute under a resourceTypeKeys element;
 * indexing by a type key Guid returns the existing key or appends a new one, wrapped in a new
 * ResourceTypeKey, so repeated indexing writes to the same element.
 */
using System;
using Elderen.ServiceBus.XElementDispatch;

using System.Xml.Linq;

namespace Elderen.Agent.Eventing
{
	public class ResourceTypeKeys : XElementAttachable
	{

		EventXElementMap<Guid> _guidResourceTypeKeys;




		//--- ok to over writte
		protected override void OnAttach(XElement thisNode)
		{
			base.OnAttach(thisNode);
			_guidResourceTypeKeys = new EventXElementMap<Guid>();
			_guidResourceTypeKeys.Initialise(Element, "resourceTypeKey");
		}


		ResourceTypeKey GetChild(Guid refChildGuid)
		{
			return _guidResourceTypeKeys.GetChild<ResourceTypeKey>(refChildGuid);
		}

		public ResourceTypeKey this[Guid dataClassId]
		{
			get
			{
				return GetChild(dataClassId);
			}
		}
	}
}
