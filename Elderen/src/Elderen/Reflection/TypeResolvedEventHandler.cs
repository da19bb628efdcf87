/*
 * Declares a void callback signature whose only argument is TypeResolvedEventArgs.
 */
namespace Elderen.Reflection
{
    public delegate void TypeResolvedEventHandler(TypeResolvedEventArgs args);
}
