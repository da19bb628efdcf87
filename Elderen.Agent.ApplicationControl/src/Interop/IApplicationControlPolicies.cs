using System.Collections;
using System.Runtime.InteropServices;

namespace Elderen.Agent.ApplicationControl.Interop
{
	/// <summary>
	/// COM collection of policy client items; the indexer starts at 1.
	/// </summary>
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IApplicationControlPolicies
	{
		[DispId(-4)]
		IEnumerator GetEnumerator();

		[DispId(0)]
		object this[int index] { get; }
	}
}
