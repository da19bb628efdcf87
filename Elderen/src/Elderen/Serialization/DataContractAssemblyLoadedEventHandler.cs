/*
 * Declares a serializable void callback signature that takes DataContractAssemblyLoadedEventArgs.
 */
using System;

namespace Elderen.Serialization
{
    [Serializable]
    public delegate void DataContractAssemblyLoadedEventHandler(DataContractAssemblyLoadedEventArgs args);
}
