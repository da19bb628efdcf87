/*
 * Builds one data class element: AddRow appends a row wrapped as a ResourceDataClassRow, AddFilter
 * appends a filter holding the given text, and SetIsAdditive writes True or False.
 */
using System;
using System.Linq;
using Elderen.ServiceBus.XElementDispatch;

using System.Xml.Linq;

namespace Elderen.Agent.Eventing
{
	public class ResourceDataClass : XElementAttachable
	{
		public ResourceDataClassRow AddRow()
		{
			XElement XRow = new XElement("row");
			Element.Add(XRow);

			return new ResourceDataClassRow() { Element = XRow };
		}

		XElement AddFilter()
		{
			XElement XTemp = new XElement("filter");
			Element.Add(XTemp);
			return XTemp;
		}

		public XElement AddFilter( string pszFilter )
		{
			XElement XTemp = AddFilter();
			XTemp.Value = pszFilter;
			return XTemp;
		}


		public void SetIsAdditive(Boolean isAdditive)
		{
			Element.SetAttributeValue("isAdditive", isAdditive.ToString());
		}

		public int GetRowCount()
		{
			// Counts every direct child, filters as well as rows, so two rows and one filter give
			// 3.
			return Element.Elements().Count();
		}
	}
}
