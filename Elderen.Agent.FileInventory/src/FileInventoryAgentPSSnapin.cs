using System.ComponentModel;
using Elderen;
using Elderen.Agent;
using Elderen.Agent.FileInventory;
using System.Management.Automation;

namespace Elderen.Agent.FileInventory
{
	/// <summary>
	/// Helper snapin to allow bootstrapping the agent and registering with WMI.
	/// </summary>
	[RunInstaller(true)]
	public class FileInventoryAgentPSSnapin : PSSnapIn
	{
		/// <summary>
		/// The name of the PowerShell snap-in.
		/// </summary>
		/// <value></value>
		/// <returns>The name of the PowerShell snap-in.</returns>
		public override string Name
		{
		    // The snap-in name follows the assembly name, so renaming the assembly changes the
		    // name used to register and load the snap-in.
		    get { return ThisAssembly.AssemblyName; }
		}


		/// <summary>
		/// Gets the name of the manufacturer of the snap-in.
		/// </summary>
		/// <value></value>
		/// <returns>The name of the manufacturer of the snap-in.</returns>
		public override string Vendor
		{
			get { return "Elderen"; }
		}

		/// <summary>
		/// Gets a string that contains the culture-specific manufacturer name and a reference to an embedded string resource that identifies the snap-in maker.
		/// </summary>
		/// <value></value>
		/// <returns>A string that contains the culture-specific manufacturer name and a reference to an embedded string resource that identifies the manufacturer of the snap-in.</returns>
		public override string VendorResource
		{
            // The resource reference has the form "base name,resource name".
            get { return ThisAssembly.AssemblyName + ",Microsoft"; }
		}

		/// <summary>
		/// Gets the description of the PowerShell snap-in.
		/// </summary>
		/// <value></value>
		/// <returns>A string that contains the description of the PowerShell snap-in.</returns>
		public override string Description
		{
			get { return "This is a PowerShell snap-in that includes the get-proc cmdlet."; }
		}

		/// <summary>
		/// Gets a string that contains the culture-specific description and a reference to an embedded string resource that has a brief description of the snap-in.
		/// </summary>
		/// <value></value>
		/// <returns>A string that contains the culture-specific description and a reference to an embedded string resource that has a brief description of the snap-in.</returns>
		public override string DescriptionResource
		{
			// Same "base name,resource name" form as VendorResource.
			get { return "Elderen.Agent,This is a PowerShell snap-in that includes the get-proc cmdlet."; }
		}
	}
}
