using System;
using System.Collections.Generic;
using CommonServiceLocator;
using Unity;

namespace Elderen
{
    /// <summary>
    /// The service locator over a Unity container that ServiceLocation.DefaultServiceLocator
    /// serves (Unity 5's own adapter is in a package that is not used here).
    /// </summary>
    public sealed class UnityServiceLocator : ServiceLocatorImplBase
    {
        private readonly IUnityContainer _container;

        public UnityServiceLocator(IUnityContainer container)
        {
            _container = container ?? throw new ArgumentNullException(nameof(container));
        }

        protected override object DoGetInstance(Type serviceType, string key)
        {
            return _container.Resolve(serviceType, key);
        }

        protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
        {
            return _container.ResolveAll(serviceType);
        }
    }
}
