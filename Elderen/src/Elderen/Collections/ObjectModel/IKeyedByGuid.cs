using System;
	
namespace Elderen.Collections.ObjectModel
{
	/// <summary>
	/// Defines an accessor which returns a key type of <see cref="Guid"/>
	/// </summary>
	public interface IKeyedByGuid
	{
		/// <summary>
		/// Key value
		/// </summary>
		Guid Key { get; }
	}
}
