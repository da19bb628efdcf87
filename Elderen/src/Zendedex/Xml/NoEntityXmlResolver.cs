/*
 * An XmlResolver that refuses every external resource. Any attempt to load one throws
 * InvalidOperationException, so XML read with this resolver cannot pull in outside content such as
 * external entities or DTDs.
 */
using System;
using System.Net;
using System.Xml;

namespace Zendedex.Xml
{
    public sealed class NoEntityXmlResolver
        : XmlResolver
    {
        ICredentials _credentials;

        public override ICredentials Credentials
        {
            set { _credentials = value; }
        }

        public override object GetEntity(Uri absoluteUri, String role, Type ofObjectToReturn)
        {
            // Throws for every URI, role and requested type, without looking at any of them.
            throw new InvalidOperationException("Entities are not allowed in contract XML.");
        }
    }
}
