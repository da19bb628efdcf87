using System.Xml.Linq;

namespace Elderen.ServiceBus.XElementDispatch
{
	/// <summary>
	/// A wrapper that reads and writes its part of an XML document through the XElement it is
	/// attached to.
	/// </summary>
	public interface IXElementAttachable
	{
		XElement Element { get; set; }
	}
}
