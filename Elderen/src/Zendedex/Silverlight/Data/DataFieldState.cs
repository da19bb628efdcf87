namespace Zendedex.Silverlight.Data
{
/// <summary>
   /// Describes the current state of a field.
   /// </summary>
   public enum DataFieldState
   {
	  /// <summary>
	  /// The field has been modified. 
	  /// </summary>
	  Modified = 0,
	  /// <summary>
	  /// The field has not changed.
	  /// </summary>
	  Unchanged = 1	
   }
}
