/*
 * Holds the switches for a restrict-file-dialog action: five booleans and a list of context-menu
 * option ids, with each setter raising a change notification. For the legacy client XML it
 * appends, after the base output, one restrictFileDialog element whose attributes carry the
 * booleans and whose disableContextMenuOptions child lists one option element per id.
 */
namespace Elderen.Data.Contracts.Agent.ApplicationControl.Actions {
	using System;
	using Serialization = System.Runtime.Serialization;
	using System.Collections.Generic;
	using System.Xml;
	using System.Runtime.InteropServices;

#region Documentation Tags

	//<summary_wiki_section> Data Element Reference|Agent Actions|
	//<summary>
	//<para class="summary"> 
	//</para>
	//</summary> 
	//<remarks>
	//</remarks>
	//<Contract scope="RestrictFileDialog">
	//	<property name="CreateProcessesAsUser" required="false">Create the processes as the child user</property> 
	//	<property name="DisableContextMenu" required="false">Disable the context menu</property> 
	//	<property name="DisableFileOpenDialog" required="false">Disable the file open dialog</property> 
	//	<property name="DisableFileSaveDialog" required="false">Disable the file save dialog</property> 
	//	<property name="PreventFileOperations" required="false">Prevent regular file operations</property> 
	//</Contract>
	//<Sample>
#region Restrict File Dialog Data Element Sample

	//	<Action type="RestrictFileDialog">
	//		<restrictFileDialog
	//			createProcessAsUser="true|false"
	//			disableContextMenu="true|false"
	//			disableFileOpenDialog="true|false"
	//			disableFileSaveDialog="true|false"
	//			preventFileOperations="true|false">
	//			<disableContextMenuOptions>
	//				<option name="MessageID"/>
	//			</disableContextMenuOptions>
	//		</restrictFileDialog>
	//	</Action>
#endregion RestrictFileDialog Data Element Sample
	//</Sample>
#endregion	
	[Serialization.DataContract( Namespace=ApplicationControlActionsNamespace.Namespace )]
	[Guid("F66F94C1-CF56-47F7-9EDE-D9DEBADBAC8E")]
	public class RestrictFileDialogContract : ApplicationActionContract {
		#region Private fields

		private bool _createProcessesAsUser;
		private bool _disableContextMenu;
		/// <summary>
		/// The only field that can be null; see the constructor and the null check in the XML
		/// writer.
		/// </summary>
		private List<long> _disableContextMenuOptions;
		private bool _disableFileOpenDialog;
		private bool _disableFileSaveDialog;
		private bool _preventFileOperations;

		#endregion

		#region Public Properties

		[Serialization.DataMember]
		public bool CreateProcessesAsUser {
			get { return this._createProcessesAsUser; }
			set {
				this._createProcessesAsUser = value;
				base.NotifyPropertyChanged( "CreateProcessesAsUser" );
			}
		}

		[Serialization.DataMember]
		public bool DisableContextMenu {
			get { return this._disableContextMenu; }
			set {
				this._disableContextMenu = value;
				base.NotifyPropertyChanged( "DisableContextMenu" );
			}
		}

		[Serialization.DataMember]
		public List<long> DisableContextMenuOptions {
			get { return this._disableContextMenuOptions; }
			set {
				this._disableContextMenuOptions = value;
				base.NotifyPropertyChanged( "DisableContextMenuOptions" );
			}
		}

		[Serialization.DataMember]
		public bool DisableFileOpenDialog {
			get { return this._disableFileOpenDialog; }
			set {
				this._disableFileOpenDialog = value;
				base.NotifyPropertyChanged( "DisableFileOpenDialog" );
			}
		}

		[Serialization.DataMember]
		public bool DisableFileSaveDialog {
			get { return this._disableFileSaveDialog; }
			set {
				this._disableFileSaveDialog = value;
				base.NotifyPropertyChanged( "DisableFileSaveDialog" );
			}
		}

		[Serialization.DataMember]
		public bool PreventFileOperations {
			get { return this._preventFileOperations; }
			set {
				this._preventFileOperations = value;
				base.NotifyPropertyChanged( "PreventFileOperations" );
			}
		}

		#endregion Public Properties
		/// <summary>
		/// has constructor
		/// </summary>
		public RestrictFileDialogContract() {
			// Set through the property, so construction itself raises a DisableContextMenuOptions
			// notification. DataContractSerializer does not run constructors, so a deserialized
			// instance can still hold null here.
			this.DisableContextMenuOptions = new List<long>();
		}
		protected override void OnGetLegacyClientXml( XmlTextWriter xmlWriter ) {
			// Base content comes first, so the restrictFileDialog element follows whatever the
			// base contract writes.
			base.OnGetLegacyClientXml( xmlWriter );
			
			xmlWriter.WriteStartElement("restrictFileDialog");
			// The attribute name is createProcessAsUser, not the property's plural spelling;
			// changing it changes the XML format. Each bool is written as "True" or "False".
			xmlWriter.WriteAttributeString("createProcessAsUser", this.CreateProcessesAsUser.ToString( ));
			xmlWriter.WriteAttributeString("disableContextMenu", this.DisableContextMenu.ToString( ));
			xmlWriter.WriteAttributeString("disableFileOpenDialog", this.DisableFileOpenDialog.ToString( ));
			xmlWriter.WriteAttributeString("disableFileSaveDialog", this.DisableFileSaveDialog.ToString( ));
			xmlWriter.WriteAttributeString("preventFileOperations", this.PreventFileOperations.ToString( ));
			
			// The wrapper element is always written, so a null or empty list yields an empty
			// disableContextMenuOptions element rather than none.
			xmlWriter.WriteStartElement("disableContextMenuOptions");
			if (this.DisableContextMenuOptions != null) {
				foreach ( var longVal in this.DisableContextMenuOptions) {
					xmlWriter.WriteStartElement("option");
					// Ids go into the name attribute in decimal, e.g. 1025 becomes name="1025".
					xmlWriter.WriteAttributeString("name", longVal.ToString( ) );
					xmlWriter.WriteEndElement();
				}
			}
			// The first end closes disableContextMenuOptions and the second closes
			// restrictFileDialog; dropping either leaves the writer inside the wrong element for
			// whatever the caller writes next.
			xmlWriter.WriteEndElement();
			xmlWriter.WriteEndElement();
		}
	}
}
