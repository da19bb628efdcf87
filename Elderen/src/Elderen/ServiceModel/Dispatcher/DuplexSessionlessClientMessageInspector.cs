/*
 * Sets the addressing ReplyTo header on outgoing client requests so replies can go to a callback
 * endpoint without a session. An explicit callback URI wins, then a duplex context channel given
 * at construction, then the sending channel itself if it is an IDuplexContextChannel.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;

namespace Elderen.ServiceModel.Dispatcher
{
    public class DuplexSessionlessClientMessageInspector : IClientMessageInspector
    {
        private IDuplexContextChannel _duplexContextChannel;
        /// <summary>
        /// When set, this overrides any channel address.
        /// </summary>
        private Uri _callbackUri;

        public DuplexSessionlessClientMessageInspector()
        {
        }

        public DuplexSessionlessClientMessageInspector(IDuplexContextChannel duplexContextChannel)
        {
            this._duplexContextChannel = duplexContextChannel;
        }

        public DuplexSessionlessClientMessageInspector(Uri callbackUri)
        {
            this._callbackUri = callbackUri;
        }

        public void AfterReceiveReply(ref System.ServiceModel.Channels.Message reply, object correlationState)
        {
            if (correlationState == null)
                return;

            // Disposing the scope restores the operation context that was current before it was
            // created.
            if (correlationState is OperationContextScope scope)
            {
                scope.Dispose();
            }
        }

        /// <summary>
        /// Returns null on every path, so no correlation state is handed to AfterReceiveReply.
        /// </summary>
        public object BeforeSendRequest(ref System.ServiceModel.Channels.Message request, IClientChannel channel)
        {
            if (this._callbackUri != null)
            {
                request.Headers.ReplyTo = new EndpointAddress(this._callbackUri);
                return null;
            }

            IDuplexContextChannel target = this._duplexContextChannel ?? channel as IDuplexContextChannel;
            // With no duplex target, the request goes out with its headers unchanged.
            if (target == null)
            {
                return null;
            }

            // Replies are addressed to the channel's local address.
            request.Headers.ReplyTo = target.LocalAddress;

            return null;
        }
    }
}
