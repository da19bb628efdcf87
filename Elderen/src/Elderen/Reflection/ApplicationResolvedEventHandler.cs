/*
 * Declares the void callback signature that receives ApplicationResolvedEventArgs.
 */
namespace Elderen.Reflection
{
    public delegate void ApplicationResolvedEventHandler(ApplicationResolvedEventArgs args);
}
