/*
 * Extends the WCF data contract operation behavior so that each serializer it creates knows the
 * operation's known types and also those SerializationFactory finds for the part type.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel.Description;
using Elderen.Serialization;

namespace Elderen.ServiceModel
{
    /// <summary>
    /// Builds the operation's serializers with the part type's known and dynamic known types
    /// added to the operation's own.
    /// </summary>
    public class DynamicDataContractSerializerOperationBehavior : DataContractSerializerOperationBehavior
    {
        public DynamicDataContractSerializerOperationBehavior(OperationDescription operation)
            : base(operation)
        {
        }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            // Copies into a new list so the caller's knownTypes stays unchanged. A type in both
            // lists is added only once.
            List<Type> allKnownTypes = new List<Type>(knownTypes);
            foreach (Type knownType in SerializationFactory.GetKnownTypes(type, true))
            {
                if (!allKnownTypes.Contains(knownType))
                    allKnownTypes.Add(knownType);
            }
            return base.CreateSerializer(type, name, ns, allKnownTypes);
        }
    }
}
