/*
 * A dispatch message formatter that forwards DeserializeRequest and SerializeReply to an inner
 * IDispatchMessageFormatter, optionally impersonating a Windows identity around each call. The
 * one-argument constructor captures the operation's existing formatter and installs the proxy in
 * its place. The two-argument constructor only records the inner formatter it is given. Each call
 * reads SerializationIdentity when it runs; if it is set, the inner formatter runs under that
 * identity. Impersonation ends when the using block disposes the context.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;
using System.Security.Principal;

namespace Elderen.ServiceModel.Dispatcher
{
    public class DispatchOperationFormatterProxy : System.ServiceModel.Dispatcher.IDispatchMessageFormatter
    {
        private System.ServiceModel.Dispatcher.IDispatchMessageFormatter _innerDispatcher;
        private System.ServiceModel.Dispatcher.DispatchOperation _dispatchOperation;
        private WindowsIdentity _serializationIdentity;

        public DispatchOperationFormatterProxy(DispatchOperation dispatchOperation)
        {
            _dispatchOperation = dispatchOperation;
            _innerDispatcher = dispatchOperation.Formatter;
            _dispatchOperation.Formatter = this; // desctructive

        }

        public DispatchOperationFormatterProxy(DispatchOperation dispatchOperation, System.ServiceModel.Dispatcher.IDispatchMessageFormatter InnerDispatcher)
        {
            _innerDispatcher = InnerDispatcher;
            _dispatchOperation = dispatchOperation;
        }

        /// <summary>
        /// Null means the inner formatter runs under the thread's current identity; the value can
        /// change between calls.
        /// </summary>
        public WindowsIdentity SerializationIdentity
        {
            get { return _serializationIdentity; }
            set { _serializationIdentity = value; }
        }

        #region IDispatchMessageFormatter Members

        public void DeserializeRequest(System.ServiceModel.Channels.Message message, object[] parameters)
        {
            if (_innerDispatcher == null) 
            {
                throw new NotImplementedException();
            }

            try
            {
                if (_serializationIdentity != null)
                {
                    // Impersonation covers only the inner call; disposing the context reverts it
                    // even when that call throws.
                    using (_serializationIdentity.Impersonate())
                    {
                        _innerDispatcher.DeserializeRequest(message, parameters);
                    }
                }
                else
                {
                    _innerDispatcher.DeserializeRequest(message, parameters);
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
                throw;
            }
        }

        public System.ServiceModel.Channels.Message SerializeReply(System.ServiceModel.Channels.MessageVersion messageVersion, object[] parameters, object result)
        {
            if (_innerDispatcher == null)
            {
                throw new NotImplementedException();
            }

            try
            {
                System.ServiceModel.Channels.Message message = null;
                if (_serializationIdentity != null) 
                {
                    // Same scoping as DeserializeRequest: the reply is produced under the
                    // identity, and the message is returned after impersonation has ended.
                    using (_serializationIdentity.Impersonate())
                    {
                        message = _innerDispatcher.SerializeReply(messageVersion, parameters, result);
                    }
                }
                else 
                {
                    message = _innerDispatcher.SerializeReply(messageVersion, parameters, result);
                }

                return message;
            }
            catch (Exception ex)
            {
                ex.ToString();
                throw;
            }
        }

        #endregion
    }
}
