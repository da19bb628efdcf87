/*
 * Adjusts outgoing replies at the dispatcher. BeforeSendReply appends "Response" to the reply's
 * action when it lacks that suffix, and disposes the correlation state when it is an
 * OperationContextScope. AfterReceiveRequest returns null on both of its paths, and that return
 * value is the correlation state later handed to BeforeSendReply.
 */
using System;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;
using System.ServiceModel;

namespace Elderen.ServiceModel.Dispatcher
{
    public class DuplexSessionlessDispatchMessageInspector : IDispatchMessageInspector
    {
        #region IDispatchMessageInspector Members

        public object AfterReceiveRequest(
            ref Message reply,
            IClientChannel channel,
            InstanceContext instanceContext)
        {
            if (!(channel is IDuplexContextChannel))
            {
                return null;
            }
            EndpointAddress replyTo = channel.RemoteAddress;
            return null;
        }
        public void BeforeSendReply(ref Message request, object correlationState)
        {
            if (request == null)
            {
                return;
            }

            var replyTo = request.Headers.ReplyTo;

            // The suffix check means the step runs safely more than once: "GetData" becomes
            // "GetDataResponse", while "GetDataResponse" stays as it is.
            if (!request.Headers.Action.EndsWith("Response"))
            {
                request.Headers.Action += "Response";
            }

            if (correlationState == null)
            {
                return;
            }
            var scope = correlationState as OperationContextScope;
            if (scope == null)
            {
                return;
            }
            scope.Dispose();
        }

        #endregion
    }
}
