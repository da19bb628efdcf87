namespace Zendedex.Data.Contracts.Agent.ApplicationControl.Actions {
	using System;
	using Serialization = System.Runtime.Serialization;
	using System.Xml;
	using System.Runtime.InteropServices;
	using Elderen.Data.Contracts.Agent.ApplicationControl.Actions;

#region Documentation Tags

	//<summary_wiki_section> Data Element Reference|Agent Actions|
	//<summary>
	//<para class="summary"> 
	//</para>
	//</summary> 
	//<remarks>
	//</remarks>
	//<Contract scope="InjectJITModeDataContract">
	//	<property name="InjectEventHandle" required="true">True if we should inject an event handle, false if we should not</property> 
	//	<property name="InjectProcessHandle" required="true">True if we should inject a process handle, false if we should not</property>
	//</Contract>
#endregion
	[Serialization.DataContract( Namespace=ApplicationControlActionsNamespace.Namespace )]
	[Guid("6b13a3f0-17fe-4f4d-bcb3-8521f484a483")]
	public class InjectJITModeDataContract : ApplicationActionContract {
		[Serialization.DataMember]
		public bool InjectEventHandle { get; set; }
		[Serialization.DataMember]
		public bool InjectProcessHandle { get; set; }

		/// <summary>
		/// The element is written after the base content, so readers see the common action data
		/// first.
		/// </summary>
		protected override void OnGetLegacyClientXml( XmlTextWriter xmlWriter ) {
			base.OnGetLegacyClientXml( xmlWriter );
			xmlWriter.WriteStartElement("injectJITModeData");
			// bool.ToString yields "True"/"False" with a capital letter, e.g. event="True".
			xmlWriter.WriteAttributeString("event", this.InjectEventHandle.ToString( ));
			xmlWriter.WriteAttributeString("process", this.InjectProcessHandle.ToString( ));
			xmlWriter.WriteEndElement();
		}
	}
}
