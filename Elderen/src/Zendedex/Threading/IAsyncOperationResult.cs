using System;

namespace Zendedex.Threading
{
	/// <summary>
	/// The result of operating using a Task[typeparamref name="T"]--inspecting may yield exceptions
	/// </summary>
	/// <typeparam name="TResult">The result if created</typeparam>
	public interface IAsyncOperationResult<out TResult>
    {
		/// <summary>
		/// The result of a successful operation
		/// </summary>
        TResult Result { get; }

		/// <summary>
		/// The exception causing a faulted operation (mutually exclusive with the actual result)
		/// </summary>
        Exception Exception { get; }
    }
}
