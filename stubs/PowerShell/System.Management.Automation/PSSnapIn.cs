// Stand-in for Windows PowerShell's System.Management.Automation (not the real thing): the base of
// a snap-in's installer class. It registers nothing: the stand-in finds cmdlets in the assemblies
// given to it (see Engine/CommandDiscovery.cs), not through registered snap-ins.

using System.Configuration.Install;

namespace System.Management.Automation
{
	public abstract class PSSnapIn : Installer
	{
		public abstract string Name { get; }

		public abstract string Vendor { get; }

		public virtual string VendorResource => null;

		public abstract string Description { get; }

		public virtual string DescriptionResource => null;
	}
}
