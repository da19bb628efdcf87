/*
 * An operation formatter that reads and writes message bodies with serializers built on demand by
 * a DynamicDataContractSerializerOperationBehavior, one for each return value and each part. On
 * read, DeserializeBody checks and enters the optional wrapper element and looks for the return
 * value. It then passes the rest to DeserializeParameters, which matches elements to message parts
 * in declared order and skips elements that match no part. On write, SerializeBody emits the
 * wrapper, the return value and each part inside a Wire serialization context. A value's runtime
 * type is added to the known types when it differs from the declared type. No headers are written.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.ServiceModel;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Description;
using System.Runtime.Serialization;

using System.ServiceModel.Channels;
using Elderen.Diagnostics;
using Elderen.Serialization;
using System.Runtime.CompilerServices;

namespace Elderen.ServiceModel.Dispatcher
{
	public class DataContractSerializerOperationFormatter : OperationFormatter
	{
        private DynamicDataContractSerializerOperationBehavior _serializerFactory;
		public DataContractSerializerOperationFormatter(OperationDescription description, DataContractFormatAttribute dataContractFormatAttribute, DynamicDataContractSerializerOperationBehavior serializerFactory)
			: base(description, dataContractFormatAttribute.Style == OperationFormatStyle.Rpc, false)
		{
			if (description == null)
				throw new ArgumentNullException("description");
            _serializerFactory = serializerFactory;
		}

        protected override object DeserializeBody(XmlDictionaryReader reader, MessageVersion version, string action, MessageDescription messageDescription, object[] parameters, bool isRequest)
        {
            object returnValue = null;
            if (reader == null)
                throw new ArgumentNullException("reader");
            if (parameters == null)
                throw new ArgumentNullException("parameters");

            // MessageBodyStyle.WrappedRequest
            if (!string.IsNullOrEmpty(messageDescription.Body.WrapperName))
            {
                // The reader must sit on the wrapper element itself; anything else throws, with
                // the message naming both the expected and the actual element.
                if (!reader.IsStartElement(messageDescription.Body.WrapperName, messageDescription.Body.WrapperNamespace))
                    throw new SerializationException(string.Format("Invalid message body: Expected {2} ({3}) but got {0} ({1}) at node {4}",
                        messageDescription.Body.WrapperName,
                        messageDescription.Body.WrapperNamespace,
                        reader.Name,
                        reader.NamespaceURI,
                        reader.NodeType));
                // Emptiness is captured before Read moves off the wrapper. An empty wrapper
                // returns null with no return value and leaves parameters as the caller passed
                // them.
                bool isEmptyElement = reader.IsEmptyElement;
                reader.Read();
                if (isEmptyElement)
                    return null;
            }

            // Handle the return value
            MessagePartDescription returnValue1 = messageDescription.Body.ReturnValue;
            if (returnValue1 != null)
            {
                XmlObjectSerializer serializer = _serializerFactory.CreateSerializer(returnValue1.Type, returnValue1.Name, returnValue1.Namespace, OperationDescription.KnownTypes);
                
                // Elements before the return value are discarded with ReadOuterXml until the
                // serializer recognises one; only that first match is read, and the loop stops.
                while (reader.IsStartElement())
                {
                    if (serializer.IsStartObject(reader))
                    {
                        object deserializedObj = serializer.ReadObject(reader);
                        if (returnValue == null)
                            returnValue = deserializedObj;
                        else
                            returnValue = deserializedObj;
                        break;
                    }
                    reader.ReadOuterXml();
                }
            }

            // Parameters are read from wherever the return-value scan left the reader.
            DeserializeParameters(reader, messageDescription.Body.Parts, parameters, isRequest);
            // MessageBodyStyle.WrappedRequest
            if (!string.IsNullOrEmpty(messageDescription.Body.WrapperName))
                reader.ReadEndElement();
            return returnValue;
        }

        protected void DeserializeParameters(XmlDictionaryReader reader, MessagePartDescriptionCollection parts, object[] parameters, bool isRequest)
        {
            // Parts are matched only forward from one past the last match. With parts A, B, C and
            // the body <C/><A/>, A and B fail and are set to null and C is read, which sets index
            // to 3. The trailing <A/> then matches nothing and is skipped with a warning.
            int index = 0; // parts already deserialized
            while (reader.IsStartElement())
            {
                for (int i = index; i < parts.Count; i++)
                {
                    MessagePartDescription part = parts[i];
                    XmlObjectSerializer serializer = _serializerFactory.CreateSerializer(part.Type, part.Name, part.Namespace, OperationDescription.KnownTypes);
                    if (serializer.IsStartObject(reader))
                    {
                        object val = DeserializeParameter(serializer, reader, part, isRequest);
                        parameters[part.Index] = val;
                        index = i + 1;
                    }
                    else
                    {
                        parameters[part.Index] = null;
                    }
                }

                // This is to quietly discard unknown message parts
                if (reader.IsStartElement())
                {
                    Logger.Warning("Skipping element {0} whilst deserializing parameters", reader.Name);
                    reader.Skip();
                }       
            }
        }

        private object DeserializeParameter(XmlObjectSerializer ser, XmlDictionaryReader reader, MessagePartDescription part, bool isRequest)
        {
            // A Multiple part collects consecutive elements that the serializer recognises and
            // returns them as an array of part.Type.
            if (!part.Multiple)
                return DeserializeParameterPart(ser, reader, part, isRequest);
            else
            {
                ArrayList parameterList = new ArrayList();
                // I guess it's possible to have multiple message part descriptions but only one element
                // in the body
                while (ser.IsStartObject(reader))
                    parameterList.Add(DeserializeParameterPart(ser, reader, part, isRequest));
                return parameterList.ToArray(part.Type);
            }
        }

        private object DeserializeParameterPart(System.Runtime.Serialization.XmlObjectSerializer ser, System.Xml.XmlDictionaryReader reader, MessagePartDescription part, bool isRequest)
        {
            // The name check is turned off because every caller has already tested the start
            // element with IsStartObject.
            return ser.ReadObject(reader,false);
        }

        protected override void SerializeBody(XmlDictionaryWriter writer, MessageVersion version, string action, MessageDescription messageDescription, object returnValue, object[] parameters, bool isRequest)
        {
            // The whole body is written inside a Wire-scoped context, which is disposed after the
            // wrapper is closed.
            using (DataContractSerializerContext.CreateContext(SerializationScope.Wire))
            {
                if (messageDescription.Body.WrapperName != null)
                    writer.WriteStartElement(messageDescription.Body.WrapperName, messageDescription.Body.WrapperNamespace);

                // This test checks if this is the Rpc formatter or a Document with no ReturnValue
                if (messageDescription.Body.ReturnValue != null)
                {
                    // A null return value falls back to the declared type. A value of a different
                    // runtime type adds that type, plus whatever KnownTypeBuilder finds for it, to
                    // a per-call copy of the operation's known types.
                    Type outType = returnValue == null ? messageDescription.Body.ReturnValue.Type : returnValue.GetType();
                    // The list is a copy, so the types added here do not change
                    // OperationDescription.KnownTypes.
                    List<Type> knownTypes = new List<Type>(OperationDescription.KnownTypes);
                    if (outType != messageDescription.Body.ReturnValue.Type && !knownTypes.Contains(outType))
                    {
                        knownTypes.Add(outType);
                        knownTypes.AddRange(KnownTypeBuilder.GetKnownTypes(outType, false));
                    }

					XmlObjectSerializer serializer = _serializerFactory.CreateSerializer(messageDescription.Body.ReturnValue.Type, messageDescription.Body.ReturnValue.Name, messageDescription.Body.ReturnValue.Namespace, knownTypes);
                    serializer.WriteObject(writer, returnValue);
                }

                for (int i = 0; i < messageDescription.Body.Parts.Count; i++)
                {
                    MessagePartDescription part = messageDescription.Body.Parts[i];
                    // Values are looked up by part.Index rather than by loop position, so each
                    // part reads its own slot of the parameters array.
                    object value = parameters[part.Index];
                    Type sourceType = value == null ? part.Type : value.GetType();

                    // build additional known types from object
                    List<Type> knownTypes = new List<Type>(OperationDescription.KnownTypes);
                    if (sourceType != part.Type && !knownTypes.Contains(sourceType))
                    {
                        knownTypes.Add(sourceType);
                        knownTypes.AddRange(KnownTypeBuilder.GetKnownTypes(sourceType, false));
                    }
					XmlObjectSerializer serializer = _serializerFactory.CreateSerializer(part.Type, part.Name, part.Namespace, knownTypes);
                    serializer.WriteObject(writer, value);
                }

                if (messageDescription.Body.WrapperName != null)
                    writer.WriteEndElement();
            }
        }


        #region Message Headers

        /// <summary>
        /// Left empty, so messages go out with no headers added by this formatter.
        /// </summary>
        protected override void AddHeadersToMessage(System.ServiceModel.Channels.Message message, System.ServiceModel.Description.MessageDescription messageDescription, object[] parameters, bool isRequest)
        {

        }

        #endregion

    }
}
