/*
 * Holds resourceAssociations children keyed by a guid attribute, one per data class id; the
 * indexer returns the existing child or creates it, wrapped in a new ResourceAssociations each
 * time, and needs OnAttach to have built the map first.
 */
using System;
using Elderen.ServiceBus.XElementDispatch;
using System.Xml.Linq;


namespace Elderen.Agent.Eventing
{
	public class ResourceAssociationsCollection : XElementAttachable
	{

		EventXElementMap<Guid> _guidDataClasses;


		//--- ok to over writte
		protected override void OnAttach(XElement thisNode)
		{
			_guidDataClasses = new EventXElementMap<Guid>();
			_guidDataClasses.Initialise(Element, "resourceAssociations");
		}


		ResourceAssociations GetChild(Guid refChildGuid)
		{
			return _guidDataClasses.GetChild<ResourceAssociations>(refChildGuid);
		}

		public ResourceAssociations this[Guid dataClassId]
		{
			get
			{
				return GetChild(dataClassId);
			}
		}
	}
}
