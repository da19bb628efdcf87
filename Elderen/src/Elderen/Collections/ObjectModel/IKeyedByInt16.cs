namespace Elderen.Collections.ObjectModel
{
	/// <summary>
	/// Defines an accessor which returns a key type of <see cref="System.Int16"/>
	/// </summary>
	public interface IKeyedByInt16
	{
		/// <summary>
		/// Key value
		/// </summary>
		short Key { get; }
	}
}
