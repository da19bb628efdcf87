using System;

namespace Elderen
{
    /// <summary>
    /// Represents a safe version of <see cref="Lazy{T}" /> which can attempt to retrieve a value without
    /// waiting for a potentially long-running initialization to complete. 
    /// </summary>
    /// <remarks>
    /// Others will be able to use the safe <see cref="Value"/> and <see cref="ValueLoaded"/> if the return value does not indicate the value has loaded we can at least use the hosts resolver response. If the host did not resolve it is safe to assume that we wont be able to resolve as well .. so null..
    /// </remarks>
    /// <typeparam name="T"></typeparam>
    public interface ISafeLazy<T>
    {

        /// <summary>
        /// Blocks until the value is loaded; TryGetValue and ValueLoaded are the non-blocking
        /// routes.
        /// </summary>
        T Value { get; }

        /// <summary>
        /// Indicates if the value is loaded.
        /// </summary>
        bool ValueLoaded { get; }

        /// <summary>
        /// Tries to get the value immediately; if not loaded atm it will return out null.
        /// 
        /// </summary>
        /// <param name="timeoutMs"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        /// <exception cref="TimeoutException">Timeout for operation reached; if want signs of life recommend using ValueLoaded after the 'Start' bool is set or not..</exception>
        /// <exception cref="NotSupportedException">The default behavior of LazyThreadSafeMode.None is not supported.</exception>
        bool TryGetValue(int timeoutMs, out T value);

        /// <summary>
        /// Clears the value and allows the value to be re-initialized.
        /// </summary>
        void Reset();
    }


}
