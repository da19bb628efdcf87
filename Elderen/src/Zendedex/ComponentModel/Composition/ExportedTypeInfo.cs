/*
 * Describes one exported type: its implementation type, an optional factory delegate, the service
 * contracts it is registered under, and its lifetime. The constructor overloads chain down to the
 * four-argument one, which is where the implementation type and the services array are
 * null-checked. The static helpers fix the lifetime, and their generic constraint makes the
 * compiler prove that the implementation is assignable to the service.
 */
using System;
using System.ComponentModel.Composition;
using Zendedex.Attributes;

namespace Zendedex.ComponentModel.Composition
{
    /// <summary>
    /// One contract: an optional name plus the service type it is exposed as.
    /// </summary>
    public struct ExportedTypeServiceInfo
    {
        public string Name { get; }

        public Type ServiceType { get; }

        public ExportedTypeServiceInfo(string name, Type serviceType)
        {
            Name = name;
            // The name may be null, for an unnamed contract, but the service type may not.
            ServiceType = serviceType ?? throw new ArgumentNullException(nameof(serviceType));
        }

        /// <summary>
        /// Copies the contract from a MEF ExportAttribute; unlike the other constructor, a null
        /// ContractType is not rejected here.
        /// </summary>
        public ExportedTypeServiceInfo(ExportAttribute ea)
        {
            Name = ea.ContractName;
            ServiceType = ea.ContractType;
        }
    }

    public struct ExportedTypeInfo
    {
        public Type ImplementationType { get; }

        /// <summary>
        /// Factory that builds the instance from a resolver context; null when the caller supplied
        /// none.
        /// </summary>
        public Func<IResolverComponentContext, object> Implementation { get; }

        public ExportedTypeServiceInfo[] Services { get; }

        public ExportClassFactoryType ExportClassFactoryType { get; }

        public ExportedTypeInfo(Type implementationType, Func<IResolverComponentContext, object> implementation, ExportedTypeServiceInfo[] services, ExportClassFactoryType exportClassFactoryType)
        {
            // Implementation is deliberately left unchecked, because the overloads without a
            // factory pass null.
            Implementation = implementation;
            ImplementationType = implementationType ?? throw new ArgumentNullException(nameof(implementationType));
            Services = services ?? throw new ArgumentNullException(nameof(services));
            ExportClassFactoryType = exportClassFactoryType;
        }

        public ExportedTypeInfo(Type implementationType, ExportedTypeServiceInfo[] services, ExportClassFactoryType exportClassFactoryType)
            : this(implementationType, null, services, exportClassFactoryType)
        {
        }

        /// <summary>
        /// Wraps a single service in a one-element array; the lifetime defaults to Transient.
        /// </summary>
        public ExportedTypeInfo(Type implementationType, ExportedTypeServiceInfo service, ExportClassFactoryType exportClassFactoryType = ExportClassFactoryType.Transient)
            : this(implementationType, new[] { service }, exportClassFactoryType)
        {
        }

        public ExportedTypeInfo(Type implementationType, Func<IResolverComponentContext, object> implementation, ExportedTypeServiceInfo service, ExportClassFactoryType exportClassFactoryType = ExportClassFactoryType.Transient)
            : this(implementationType, implementation, new[] { service }, exportClassFactoryType)
        {
        }

        /// <summary>
        /// Builds the service info inline; an omitted name stays null.
        /// </summary>
        public ExportedTypeInfo(Type implementationType, Type serviceType, string name = null, ExportClassFactoryType exportClassFactoryType = ExportClassFactoryType.Transient)
            : this(implementationType, new ExportedTypeServiceInfo(name, serviceType), exportClassFactoryType)
        {
        }

        public ExportedTypeInfo(Type implementationType, Func<IResolverComponentContext, object> implementation, Type serviceType, string name = null, ExportClassFactoryType exportClassFactoryType = ExportClassFactoryType.Transient)
            : this(implementationType, implementation, new ExportedTypeServiceInfo(name, serviceType), exportClassFactoryType)
        {
        }

        /// <summary>
        /// Example: Transient&lt;Foo, IFoo&gt;() gives ImplementationType typeof(Foo), one service
        /// (null, typeof(IFoo)), no factory and Transient.
        /// </summary>
        public static ExportedTypeInfo Transient<TImpl, TService>(string name = null) where TImpl : TService
        {
            return new ExportedTypeInfo(typeof(TImpl), typeof(TService), name, ExportClassFactoryType.Transient);
        }

        public static ExportedTypeInfo Singleton<TImpl, TService>(string name = null) where TImpl : TService
        {
            return new ExportedTypeInfo(typeof(TImpl), typeof(TService), name, ExportClassFactoryType.Singleton);
        }

        /// <summary>
        /// Same as the Singleton above, but with a factory; the name must be passed positionally,
        /// though it may be null.
        /// </summary>
        public static ExportedTypeInfo Singleton<TImpl, TService>(string name, Func<IResolverComponentContext, object> implementation) where TImpl : TService
        {
            return new ExportedTypeInfo(typeof(TImpl), implementation, typeof(TService), name, ExportClassFactoryType.Singleton);
        }

        /// <summary>
        /// Like Transient and Singleton, this differs only in the lifetime value it records.
        /// </summary>
        public static ExportedTypeInfo PerContainer<TImpl, TService>(string name = null) where TImpl : TService
        {
            return new ExportedTypeInfo(typeof(TImpl), typeof(TService), name, ExportClassFactoryType.PerContainer);
        }

        public static ExportedTypeInfo PerContainer<TImpl, TService>(string name, Func<IResolverComponentContext, object> implementation) where TImpl : TService
        {
            return new ExportedTypeInfo(typeof(TImpl), implementation, typeof(TService), name, ExportClassFactoryType.PerContainer);
        }
    }
}
