namespace System
{
	/// <summary>
	/// Supports cloning, which creates a new instance of a class with the same value as an existing instance.
	/// </summary>
	public interface ICloneable
	{
		/// <summary>
		/// Returns object, so callers must cast the copy to the concrete type.
		/// </summary>
		object Clone();
	}
}
