/*
 * Wraps an XmlObjectSerializer and hands it the reads, the start and end element writes and the
 * content writes. Each override puts its call in a try/catch that rethrows unchanged, so callers
 * see exceptions and stack traces as the inner serializer raised them. The three WriteObject
 * overloads call the base class rather than the inner serializer. XmlObjectSerializer builds a
 * whole-object write from WriteStartObject, WriteObjectContent and WriteEndObject, and this class
 * overrides those to forward, so whole-object writes still reach the inner serializer one step at
 * a time. The public constructor sets the inner serializer. The protected one leaves it for a
 * derived type to assign.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Xml;

namespace Elderen.Serialization
{
    public class XmlObjectSerializerProxy : XmlObjectSerializer
    {
        /// <summary>
        /// Receives every forwarded call. While it is null, each forwarding method fails with
        /// NullReferenceException.
        /// </summary>
        internal XmlObjectSerializer _innerSerializer;
        /// <summary>
        /// Leaves _innerSerializer null. A derived type must assign it before the first forwarded
        /// call.
        /// </summary>
        protected XmlObjectSerializerProxy()
        {
        }
        /// <summary>
        /// The argument is not checked for null, so a null only shows up on the first forwarded
        /// call.
        /// </summary>
        public XmlObjectSerializerProxy(XmlObjectSerializer InnerSerializer)
        {
            this._innerSerializer = InnerSerializer;
        }

        public override bool IsStartObject(XmlDictionaryReader reader)
        {
            try
            {
                return this._innerSerializer.IsStartObject(reader);
            }
            catch (Exception)
            {
                // A bare throw keeps the original stack trace, so this handler changes nothing
                // about what the caller sees.
                throw;
            }
        }

        public override bool IsStartObject(XmlReader reader)
        {
            try
            {
                return this._innerSerializer.IsStartObject(reader);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override object ReadObject(Stream stream)
        {
            try
            {
                return this._innerSerializer.ReadObject(stream);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override object ReadObject(XmlDictionaryReader reader)
        {
            try
            {
                return this._innerSerializer.ReadObject(reader);
            }
            catch(SerializationException)
            {
                throw;
            }
        }

        public override object ReadObject(XmlDictionaryReader reader, bool verifyObjectName)
        {
            try
            {
                // verifyObjectName is passed on as given, so the inner serializer decides whether
                // the element name must match.
                return this._innerSerializer.ReadObject(reader, verifyObjectName);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override object ReadObject(XmlReader reader)
        {
            try
            {
                return this._innerSerializer.ReadObject(reader);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override object ReadObject(XmlReader reader, bool verifyObjectName)
        {
            try
            {
                return this._innerSerializer.ReadObject(reader, verifyObjectName);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Closes the element opened by WriteStartObject. Both calls go to the same inner
        /// serializer, so the opening and closing tags match.
        /// </summary>
        public override void WriteEndObject(XmlDictionaryWriter writer)
        {
            try
            {
                this._innerSerializer.WriteEndObject(writer);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void WriteEndObject(XmlWriter writer)
        {
            try
            {
                this._innerSerializer.WriteEndObject(writer);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void WriteObject(Stream stream, object graph)
        {
            try
            {
                // The base class wraps the stream in an XmlDictionaryWriter and then follows the
                // XmlDictionaryWriter overload.
                base.WriteObject(stream, graph);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void WriteObject(XmlDictionaryWriter writer, object graph)
        {
            try
            {
                // The base class writes the object as WriteStartObject, WriteObjectContent and
                // then WriteEndObject, each overridden below to forward to _innerSerializer.
                base.WriteObject(writer, graph);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void WriteObject(XmlWriter writer, object graph)
        {
            try
            {
                // The base class adapts the XmlWriter to an XmlDictionaryWriter and takes the same
                // three-step path.
                base.WriteObject(writer, graph);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void WriteObjectContent(XmlDictionaryWriter writer, object graph)
        {
            try
            {
                // Writes only the body of graph. The element around it comes from the start and
                // end calls.
                this._innerSerializer.WriteObjectContent(writer, graph);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void WriteObjectContent(XmlWriter writer, object graph)
        {
            try
            {
                this._innerSerializer.WriteObjectContent(writer, graph);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void WriteStartObject(XmlDictionaryWriter writer, object graph)
        {
            try
            {
                // Opens the root element for graph. A write must call start, then content, then
                // end.
                this._innerSerializer.WriteStartObject(writer, graph);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void WriteStartObject(XmlWriter writer, object graph)
        {
            try
            {
                this._innerSerializer.WriteStartObject(writer, graph);
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
