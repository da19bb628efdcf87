/*
 * Maps data class Guids to dataClass children keyed by a guid attribute; the indexer finds or
 * creates the child and wraps it in a new ResourceDataClass, and it needs OnAttach to have run
 * first.
 */
using System;
using Elderen.ServiceBus.XElementDispatch;

using System.Xml.Linq;

namespace Elderen.Agent.Eventing
{
	public class ResourceDataClasses : XElementAttachable
	{
		EventXElementMap<Guid> _guidDataClasses;

		//--- ok to over writte
		protected override void OnAttach(XElement thisNode)
		{
			_guidDataClasses = new EventXElementMap<Guid>();
			_guidDataClasses.Initialise(Element, "dataClass");
		}


		ResourceDataClass GetChild(Guid refChildGuid)
		{
			return _guidDataClasses.GetChild<ResourceDataClass>(refChildGuid);
		}

		public ResourceDataClass this[Guid dataClassId]
		{
			get
			{
				return GetChild(dataClassId);
			}
		}
	}
}
