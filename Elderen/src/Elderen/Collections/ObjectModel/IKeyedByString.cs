namespace Elderen.Collections.ObjectModel
{
    /// <summary>
    /// Defines an accessor which returns a key type of <see cref="string"/>
    /// </summary>
    public interface IKeyedByString
    {
        /// <summary>
        /// Key value
        /// </summary>
        string Key { get; }
    }
}
