/*
 * Adds no members to AdjustProcessRightsContract, only its own Guid and data contract; the legacy
 * XML override delegates to the base, so output is unchanged.
 */
namespace Elderen.Data.Contracts.Agent.ApplicationControl.Actions {
	using System;
	using Serialization = System.Runtime.Serialization;
	using System.Xml;
	using System.Runtime.InteropServices;

	[Serialization.DataContract( Namespace=ApplicationControlActionsNamespace.Namespace )]
	[Guid("723bc069-1c42-4d92-8678-0493219b128c")]
	public class ImpersonationTokenContract : AdjustProcessRightsContract {
		protected override void OnGetLegacyClientXml( XmlTextWriter xmlWriter ) {
			base.OnGetLegacyClientXml( xmlWriter );
		}
	}
}
