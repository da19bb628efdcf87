using Unity.Lifetime;

namespace Elderen.EntLib
{
    /// <summary>
    /// A singleton lifetime: the container creates the instance once, under a lock, and every
    /// resolution shares it.
    /// </summary>
    public class SafeSingletonLifetimeManager : ContainerControlledLifetimeManager
    {
        protected override LifetimeManager OnCreateLifetimeManager()
        {
            return new SafeSingletonLifetimeManager();
        }
    }
}
