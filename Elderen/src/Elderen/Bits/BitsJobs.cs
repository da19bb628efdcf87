using System;
using System.Collections.Generic;

namespace Elderen.Bits
{
	/// <summary>
	/// The jobs listed by BitsManager.EnumJobs, keyed by job id.
	/// </summary>
	public sealed class BitsJobs : Dictionary<Guid, BitsJob>
	{
	}
}
