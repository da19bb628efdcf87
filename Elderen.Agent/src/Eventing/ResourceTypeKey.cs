/*
 * Wraps one resourceTypeKey element; setting Create to true writes a create attribute of true, and
 * false changes nothing.
 */
using System;
using Elderen.ServiceBus.XElementDispatch;


namespace Elderen.Agent.Eventing
{
	public class ResourceTypeKey : XElementAttachable
	{
		public Boolean Create
		{
			set
			{
				if (value)
				{
					Element.SetAttributeValue("create", true);
				}
			}
		}
	}
}
