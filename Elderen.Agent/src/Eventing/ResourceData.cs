/*
 * Exposes a resource's parent and child association collections and its data classes as wrappers
 * over the parentResourceAssociations, childResourceAssociations and dataClasses children, each
 * got through the base GetChildElement helper with its backing field passed by ref.
 */
using Elderen.ServiceBus.XElementDispatch;



namespace Elderen.Agent.Eventing
{
	public class ResourceData : XElementAttachable
	{
		ResourceAssociationsCollection _parentAssocsEle;
		ResourceAssociationsCollection _childAssocsEle;
		ResourceDataClasses _dataClassesEle;

		public ResourceAssociationsCollection ParentResourceAssociations 
		{
			get
			{
				return GetChildElement(ref _parentAssocsEle, "parentResourceAssociations");
			}
		}

		public ResourceAssociationsCollection ChildResourceAssociations
		{
			get
			{
				return GetChildElement(ref _childAssocsEle, "childResourceAssociations");
			}
		}

		public ResourceDataClasses DataClasses
		{
			get
			{
				return GetChildElement(ref _dataClassesEle, "dataClasses");
			}
		}

	}
}
