/*
 * Keeps one child element per key under a parent XML element, so callers can fetch, create or drop
 * a child by a Guid or int key. Initialise must run first to set the parent, the child element
 * name and the key attribute, which defaults to guid. GetChild checks a dictionary cache, then
 * searches the parent with XPath, and creates and appends the child only if both miss. RemoveChild
 * takes the child out of the tree and the cache and returns it, or null when no child matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Elderen.ServiceBus.XElementDispatch;

using System.Xml.Linq;
using System.Xml.XPath;


namespace Elderen.Agent.Eventing
{
	class EventXElementMap<TKey>
	{

		private String _childName;
		private XElement _parent;
		private String _childGuidAttrName = "guid";
		private Dictionary<TKey, XElement> _childMap = new Dictionary<TKey, XElement>();

		public void Initialise(XElement parent, String childName, String childGuidAttrName = null)
		{
			_parent = parent;
			_childName = childName;
			if (!String.IsNullOrEmpty(childGuidAttrName))
			{
				_childGuidAttrName = childGuidAttrName;
			}
		}

		/// <summary>
		/// Matches the attribute text against childKey.ToString(), so a child is found only when
		/// its attribute was written in that same text form; returns null when none matches.
		/// </summary>
		public XElement Lookup(TKey childKey)
		{
			var xPathString = String.Format("{0}[@{1}='{2}']", _childName, _childGuidAttrName, childKey.ToString());
			return _parent.XPathSelectElement(xPathString);
		}

		public XElement GetChild(TKey childKey)
		{
			if (!_childMap.ContainsKey(childKey))
			{
				//--- check to see if it alrready exists
				var resolvedChild = Lookup(childKey);
				if (resolvedChild == null)
				{
					//--- It doesn't exist so create it
					resolvedChild = new XElement(_childName);
					resolvedChild.SetAttributeValue(_childGuidAttrName, childKey);
					_parent.Add(resolvedChild);
				}

				//--- put this in the dictionary for next time.
				_childMap[childKey] = resolvedChild;
				return resolvedChild;
			}

			return _childMap[childKey];
		}

		public TElem GetChild<TElem>(TKey childKey) where TElem : class, IXElementAttachable, new()
		{
			var retval = new TElem();
			retval.Element = GetChild(childKey);
			return retval;
		}


		public XElement RemoveChild(TKey childKey)
		{
			XElement retVal = null;

			if (_childMap.ContainsKey(childKey))
			{
				retVal = _childMap[childKey]; 
				retVal.Remove();
				_childMap.Remove(childKey);
			}
			else
			{
				//--- check to see if it alrready exists
				var resolvedChild = Lookup(childKey);
				if (resolvedChild != null)
				{
					resolvedChild.Remove();
				}

				retVal = resolvedChild;
			}

			return retVal;
		}


	}


}
