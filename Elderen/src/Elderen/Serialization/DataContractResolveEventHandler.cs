/*
 * Declares a callback that takes DataContractResolveEventArgs and returns a bool result.
 */
namespace Elderen.Serialization
{
    public delegate bool DataContractResolveEventHandler(DataContractResolveEventArgs args);
}
