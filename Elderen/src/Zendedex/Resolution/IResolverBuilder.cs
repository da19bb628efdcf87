using System;
using System.Collections.Generic;
using Zendedex.Annotations;
using Zendedex.ComponentModel.Composition;

namespace Zendedex.Resolution
{
    /// <summary>
    /// Builds a resolver instance
    /// </summary>
    public interface IResolverBuilder
    {
        /// <summary>
        /// Builds a resolver instance for the specified services.
        /// </summary>
        /// <param name="exports">A sequence of exported type 
        /// information to resolve.</param>
        /// <param name="onException">An action 
        /// to take if the factory throws an exception.
        /// This is usually used for logging purposes.
        /// </param>
        IResolver Build(IEnumerable<ExportedTypeInfo> exports, Action<Exception,ExportedTypeInfo> onException);
    }
}
