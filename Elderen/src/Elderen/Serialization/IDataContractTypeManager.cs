using System;
using System.Xml;

namespace Elderen.Serialization
{
    /// <summary>
    /// Knows the data contracts registered by name: Item1 is the registered type name, Item2 the
    /// loaded type (null when it could not be loaded). Null when the name is not registered.
    /// </summary>
    public interface IDataContractTypeManager
    {
        Tuple<string, Type> GetRegisteredDataContract(XmlQualifiedName name);
    }
}
