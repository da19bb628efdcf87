using System;

namespace Elderen
{
    /// <summary>
    /// This defines an interface to a cloneable type which doesn't participate with the DI container.
    /// </summary>
    /// <remarks>
    /// This interface is mostly used to prevent a dependency issue. Where some types need DI, others don't.
    /// The DI interface <see cref="Zendedex.DependencyInjection.IDeepCloneable"/> defines this interface, and participates with the DI container.
    /// </remarks>
    public interface IDeepCloneable : ICloneable
    {
        /// <returns>Returns the instance of the clone</returns>
        object DeepClone(VisitedGraph objectGraph);
    }

    /// <summary>
    /// This defines an interface to a cloneable type which doesn't participate with the DI container.
    /// </summary>
    /// <remarks>
    /// This interface is mostly used to prevent a dependency issue. Where some types need DI, others don't.
    /// The DI interface <see cref="Zendedex.DependencyInjection.IDeepCloneable{T}"/> defines this interface, and participates with the DI container.
    /// </remarks>
    public interface IDeepCloneable<out T> : IDeepCloneable where T : class
	{
		/// <summary>
		/// Typed form of the clone, with no graph argument, for callers that start a new clone.
		/// </summary>
		T DeepClone();
	}
}
