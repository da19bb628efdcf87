namespace Elderen.Collections.ObjectModel
{
	/// <summary>
	/// Defines an accessor which returns a key type of <see cref="System.Int64"/>
	/// </summary>
	public interface IKeyedByInt64
	{
		/// <summary>
		/// Key value
		/// </summary>
		long Key { get; }
	}
}
