namespace Elderen.Collections.ObjectModel
{
	/// <summary>
	/// Defines an accessor which returns a key type of <see cref="System.Int32"/>
	/// </summary>
	public interface IKeyedByInt32
	{
		/// <summary>
		/// Key value
		/// </summary>
		int Key { get; }
	}
}
