/*
 * Declares an action contract with a fixed Guid and no data members of its own; its legacy client
 * XML is exactly what ApplicationActionContract writes.
 */
namespace Elderen.Data.Contracts.Agent.ApplicationControl.Actions {
	using System;
	using Serialization = System.Runtime.Serialization;
	using System.Xml;
	using System.Runtime.InteropServices;

	[Serialization.DataContract( Namespace=ApplicationControlActionsNamespace.Namespace )]
	[Guid("A5191A30-4E64-497E-9DB2-224EE370970D")]
	public class CreateChildProcessesAsUserContract : ApplicationActionContract {
		protected override void OnGetLegacyClientXml( XmlTextWriter xmlWriter ) {
			base.OnGetLegacyClientXml( xmlWriter );
		}
	}
}
