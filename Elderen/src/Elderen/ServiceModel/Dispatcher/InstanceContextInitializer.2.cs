/*
 * Attaches a newly constructed T as an extension to each InstanceContext it initializes, without
 * looking at the message.
 */
using System.ServiceModel;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Channels;

namespace Elderen.ServiceModel.Dispatcher
{
	public class InstanceContextInitializer<T> 
        : IInstanceContextInitializer where T : class,IExtension<InstanceContext>, new()
	{
        #region IInstanceContextInitializer Members

        public void Initialize(InstanceContext instanceContext, Message message)
        {
            // Each call constructs its own T, so no two instance contexts share an extension
            // object.
            T te = new T();
            instanceContext.Extensions.Add((IExtension<InstanceContext>)te);
        }

        #endregion
    }
}
