/*
 * Abstracts one BITS HTTP exchange: the caller supplies the packet type, headers and body, and
 * receives status, headers and body.
 */
using System;
using System.Collections.Generic;
using System.Net;

namespace Zendedex.Agent.Bits
{
    public interface IBitsHttpCommunication
    {
        HttpStatusCode SendBitsMessage(Uri bitsServerUri, string packetType, IDictionary<string, string> requestHeaders,
            byte[] requestBody, uint requestBodyLength, out IDictionary<string, string> responseHeaders,
            out byte[] responseBody);
    }
}
