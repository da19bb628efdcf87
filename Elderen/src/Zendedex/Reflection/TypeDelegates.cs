/*
 * Delegate shapes for late-bound calls: the instance forms take a target and an argument array,
 * and the static forms take only arguments.
 */
namespace Zendedex.Reflection
{
	public delegate object InvokeDelegate(object obj, object[] args);
	public delegate void InvokeDelegateVoid(object obj, object[] args);
	public delegate T InvokeDelegate<out T>(object obj, object[] args);
	public delegate object StaticInvokeDelegate(object[] args);
	public delegate T StaticInvokeDelegate<out T>(object[] args);
}
