/*
 * Defines how code resolves components, picked by generic type, by an explicit Type, by a name, or
 * by both. Resolve2 returns an untyped object. ResolveAll returns every match. The TryResolve
 * overloads report through IResolutionResult whether resolution succeeded.
 */
using System;
using System.Collections.Generic;

namespace Zendedex
{
    /// <summary>
    /// Resolves components; handed to factories and overrides while a component is built.
    /// </summary>
    public interface IResolverComponentContext
    {
        T Resolve<T>();

        T Resolve<T>(string name);

        T Resolve<T>(Type type);

        T Resolve<T>(Type type, string name);

        object Resolve2(Type type);

        object Resolve2(Type type, string name);

        IEnumerable<T> ResolveAll<T>();

        IEnumerable<T> ResolveAll<T>(Type type);

        IResolutionResult<T> TryResolve<T>();

        IResolutionResult<T> TryResolve<T>(Type t);

        IResolutionResult<T> TryResolve<T>(string name);

        IResolutionResult<T> TryResolve<T>(Type t, string name);
    }
}
