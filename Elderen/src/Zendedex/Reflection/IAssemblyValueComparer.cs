namespace Zendedex.Reflection
{
	/// <summary>
	/// Compares two values of type T
	/// </summary>
	public interface IAssemblyValueComparer<T>
	{
		/// <summary>
		/// The order of the arguments matters: the requested value comes first and the candidate
		/// value second.
		/// </summary>
		bool IsMatch(T requested, T check);
	}
}
