/*
 * Wraps a set of resourceAssociation elements that can be keyed either by a resourceGuid attribute
 * or by a resourceReference number, each through its own map over the same element and child name.
 * AddAssociation returns the existing entry or creates one, and both maps are rebuilt on every
 * attach.
 */
using System;
using Elderen.ServiceBus.XElementDispatch;

using System.Xml.Linq;

namespace Elderen.Agent.Eventing
{
	public class ResourceAssociations : XElementAttachable
	{
		EventXElementMap<Guid> _guidAssocs;
		EventXElementMap<int> _dwordAssocs;


		//--- ok to over writte
		protected override void OnAttach(XElement thisNode)
		{
			base.OnAttach(thisNode);
			_guidAssocs = new EventXElementMap<Guid>();
			_guidAssocs.Initialise(Element, "resourceAssociation", "resourceGuid");

			_dwordAssocs = new EventXElementMap<int>();
			_dwordAssocs.Initialise(Element, "resourceAssociation", "resourceReference");
		}

		public XElement AddAssociation(Guid childGuid)
		{
			return _guidAssocs.GetChild(childGuid);
		}

		public void RemoveAssociation(Guid refChildGuid)
		{
			_guidAssocs.RemoveChild(refChildGuid);
		}
		
		public XElement AddAssociation(int dwRef)
		{
			return _dwordAssocs.GetChild(dwRef);
		}

		public void RemoveAssociation(int dwRef)
		{
			_dwordAssocs.RemoveChild(dwRef);
		}

		public void SetIsAdditive(bool IsAdditive)
		{
			// Writes True or False, as bool.ToString gives them.
			Element.SetAttributeValue("isAdditive", IsAdditive.ToString());
		}
	}
}
