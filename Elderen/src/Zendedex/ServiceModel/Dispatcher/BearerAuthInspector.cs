/*
 * A WCF client message inspector that puts a bearer token on every outgoing request. The token is
 * read from the static ClientBaseFactory.ClientSettings each time a request is sent, so a changed
 * token applies to the next call. No correlation state is returned, and replies are left
 * untouched.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;

using Elderen.ServiceModel;

namespace Zendedex.ServiceModel.Dispatcher
{
    public class BearerAuthInspector : IClientMessageInspector
    {
        public void AfterReceiveReply(ref System.ServiceModel.Channels.Message reply, object correlationState)
        {
        }

        public object BeforeSendRequest(ref System.ServiceModel.Channels.Message request, IClientChannel channel)
        {
            HttpRequestMessageProperty httpRequestMessage;
            // An existing HTTP property is reused, so headers set earlier are kept and only
            // Authorization is replaced.
            if (request.Properties.ContainsKey(HttpRequestMessageProperty.Name))
            {
                httpRequestMessage = (HttpRequestMessageProperty)request.Properties[HttpRequestMessageProperty.Name];
            }
            else
            {
                httpRequestMessage = new HttpRequestMessageProperty();
                request.Properties.Add(HttpRequestMessageProperty.Name, httpRequestMessage);
            }
            // A null token interpolates to an empty string, which leaves the header as "Bearer ".
            httpRequestMessage.Headers["Authorization"] = $"Bearer {ClientBaseFactory.ClientSettings.BearerToken}";

            return null;
        }
    }
}
