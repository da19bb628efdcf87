/*
 * A client message formatter that sits in front of another IClientMessageFormatter and forwards
 * SerializeRequest and DeserializeReply to it unchanged. The first constructor installs the proxy
 * by capturing the operation's current formatter as the inner one and replacing it on the
 * ClientOperation. The second only records the inner formatter it is given and leaves the
 * operation untouched, so the caller must assign it. When there is no inner formatter, both calls
 * throw NotImplementedException.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Channels;
using Elderen.Diagnostics;

namespace Elderen.ServiceModel.Dispatcher
{
    public class ClientOperationFormatterProxy : System.ServiceModel.Dispatcher.IClientMessageFormatter
    {
        private System.ServiceModel.Dispatcher.IClientMessageFormatter _innerClient = null;
        private System.ServiceModel.Dispatcher.ClientOperation _clientOperation = null;
        private System.ServiceModel.Description.OperationDescription _operationDescription = null;

        public ClientOperationFormatterProxy(OperationDescription operationDescription, ClientOperation clientOperation)
        {
            _operationDescription = operationDescription;
            _clientOperation = clientOperation;
            _innerClient = _clientOperation.Formatter;
            _clientOperation.Formatter = this; // desctructive
        }

        public ClientOperationFormatterProxy(OperationDescription operationDescription, ClientOperation clientOperation, IClientMessageFormatter InnerClient)
        {
            _operationDescription = operationDescription;
            _clientOperation = clientOperation;
            _innerClient = InnerClient;
        }

        #region IClientMessageFormatter Members

        public object DeserializeReply(System.ServiceModel.Channels.Message message, object[] parameters)
        {
            if (_innerClient == null)
            {
                throw new NotImplementedException();
            }
            // Exceptions from the inner formatter reach the caller with their original stack.
            try
            {
                return _innerClient.DeserializeReply(message, parameters);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public System.ServiceModel.Channels.Message SerializeRequest(System.ServiceModel.Channels.MessageVersion messageVersion, object[] parameters)
        {
            if (_innerClient == null)
            {
                throw new NotImplementedException();
            }
            try
            {
                return _innerClient.SerializeRequest(messageVersion, parameters);
            }
            catch (Exception)
            {
                throw;
            }
        }

        #endregion
    }
}
