using CommonServiceLocator;
using Unity;

namespace Elderen.Context
{
    /// <summary>
    /// Scopes a service locator and Unity container: while it is the current context,
    /// <see cref="ServiceLocation"/> reads them instead of its static ones.
    /// </summary>
    public class ServiceLocationContext : ContextBase<ServiceLocationContext>
    {
        public IUnityContainer Container { get; }

        public IServiceLocator Locator { get; }

        public ServiceLocationContext(IUnityContainer container, IServiceLocator locator = null)
        {
            Container = container;
            Locator = locator;
        }
    }
}
