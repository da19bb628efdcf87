using System.ServiceModel.Dispatcher;
using System.ServiceModel;

namespace Elderen.ServiceModel.Dispatcher
{
    /// <summary>
    /// This can be used to inject some extension to the InstanceContext
    /// for example, you can inject a context to share the the dependency injection framework
    /// aka Autofac, Spring.NET other what you use
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class InstanceContextInitializer<T> : IInstanceContextInitializer
        where T:class, IExtension<InstanceContext>, new()
    {
        public virtual void Initialize(InstanceContext instanceContext, System.ServiceModel.Channels.Message message)
        {
            // A new T for every instance context, so extension state is never shared between
            // contexts.
            instanceContext.Extensions.Add(new T());
        }
    }
}
