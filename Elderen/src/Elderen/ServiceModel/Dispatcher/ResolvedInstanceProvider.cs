using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;

namespace Elderen.ServiceModel.Dispatcher
{
    /// <summary>
    /// Обертка для того, чтобы использовать в качестве ресурса экземпляры, созданные в сторонних контейнерах, например
    /// в контейнере зависимостей
    /// </summary>
    public class ResolvedInstanceProvider : IInstanceProvider
    {
        /// <summary>
        /// Called for every instance request. Whether it returns a fresh or a shared object is up
        /// to the delegate.
        /// </summary>
        private readonly Func<object> _resolveInstanceFunc;

        /// <summary>
        /// Инициализация с использованием делегата, возвращающего ресурс
        /// </summary>
        /// <param name="resolveInstanceFunc">Делегат, возвращающий ресурс</param>
        public ResolvedInstanceProvider(Func<object> resolveInstanceFunc)
        {
            // A null delegate fails here at construction rather than on the first request.
            _resolveInstanceFunc = resolveInstanceFunc ?? throw new ArgumentNullException(nameof(resolveInstanceFunc));
        }

        /// <inheritdoc />
        public object GetInstance(InstanceContext instanceContext, Message message)
        {
            return _resolveInstanceFunc.Invoke();
        }

        /// <inheritdoc />
        public object GetInstance(InstanceContext instanceContext)
        {
            // The overload without a message forwards null, which the delegate never sees.
            return GetInstance(instanceContext, null);
        }

        /// <inheritdoc />
        public void ReleaseInstance(InstanceContext instanceContext, object instance)
        {
            // Release disposes whatever the delegate returned when it is IDisposable. The delegate
            // must hand out instances this provider may end.
            if (instance is IDisposable disposable)
            {
                disposable.Dispose();
            }
        }
    }
}
