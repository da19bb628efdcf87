/*
 * Declares a void callback signature whose only argument is AssemblyLoadEventArgs.
 */
namespace Elderen.Reflection
{
    public delegate void AssemblyLoadEventHandler(AssemblyLoadEventArgs args);
}
