/*
 * Adds two helpers on top of IDataContractSerializer: one serializes to a formatted string, and
 * the other deserializes without letting failures escape.
 */
using System;
using System.IO;
using System.Xml;

namespace Zendedex.Serialization
{
   public static class IDataContractSerializerExtensions
    {
        public static string Serialize(this IDataContractSerializer serializer, object value, Formatting formatting, int indentation)
        {
            using (var sw = new StringWriter())
            {
                using (var tw = new XmlTextWriter(sw) { Formatting = formatting, Indentation = indentation})
                {
                    serializer.Serialize(value, tw);
                }
                // The inner using has already disposed the XmlTextWriter, which flushes it, so the
                // buffer is complete before it is read here.
                return sw.ToString();
            }
        }

        public static T TryDeserialize<T>(this IDataContractSerializer serializer, string xml, Func<T> getDefault = null, Action<Exception> onException = null) where T : class
        {
            try
            {
                if (!string.IsNullOrEmpty(xml))
                {
                    return serializer.Deserialize<T>(xml);
                }
            }
            catch (Exception ex)
            {
                onException?.Invoke(ex);
            }

            // This line is reached when xml is null or empty, or when deserialization threw and
            // onException was called. Exceptions thrown by onException itself are not caught.
            return getDefault?.Invoke() ?? null;
        }
    }
}
