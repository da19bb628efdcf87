using System.Xml.Linq;

namespace Elderen.Collections.ObjectModel
{
	/// <summary>
	/// Defines an accessor which returns a key type of <see cref="System.Xml.Linq.XName"/>
	/// </summary>
	public interface IKeyedByXName
	{
		/// <summary>
		/// Key value
		/// </summary>
		XName Key { get; }
	}
}
