/*
 * Describes a registry access action as a list of key rules plus an optional impersonation token
 * id, with every setter raising a change notification. The contract half holds the data for data
 * contract serialization. The handler half turns the same data into legacy client XML: the
 * contract name, the token id when present, and one Rule element per key rule carrying hive, path,
 * access, scope and token flag as attributes.
 */
namespace Elderen.Data.Contracts.Agent.ApplicationControl.Actions {
	using System;
	using Serialization = System.Runtime.Serialization;
	using System.Security.AccessControl;
	using System.Xml;
	using System.Collections.ObjectModel;
	using System.Runtime.InteropServices;
	using System.Security.Principal;
	
	#region contract
	[Serialization.DataContract( Namespace=ApplicationControlActionsNamespace.Namespace )]
	[Guid("935915e0-548c-4123-b62e-84b87301aff5")]
	public partial class RegistryControlContract : ApplicationActionContract {
		/// <summary>
		/// Null means no token id, and the legacy XML then omits the ImpersonationTokenId element.
		/// </summary>
		Guid? _impersonationTokenId;
		ObservableCollection<RegistryKeyRule> _keyRules;

		[Serialization.DataMember( EmitDefaultValue=false )]
		public ObservableCollection<RegistryKeyRule> KeyRules {
			// Creates the collection on first read without raising a change notification, so any
			// caller of the getter, serializers included, never gets null.
			get {
				if (_keyRules == null)
					_keyRules = new ObservableCollection<RegistryKeyRule>();

				return this._keyRules;
			} 
			set {
				this._keyRules = value;
				base.NotifyPropertyChanged( "KeyRules" );
			}
		}

		/// <summary>
		/// Impersonation token id. Optionally passed in to use a previously logged on user. 
		/// If an ImpersonationTokenId is not supplied, an impersonation token will be created using the requestor's identity.
		/// </summary>
		[Serialization.DataMember]
		public Guid? ImpersonationTokenId {
			get {
				return this._impersonationTokenId;
			} 
			set {
				this._impersonationTokenId = value;
				base.NotifyPropertyChanged( "ImpersonationTokenId" );
			}
		}

		/// <summary>
		/// One rule: a hive and key path, an access value kept as a plain int, a scope, and whether
		/// the rule uses the impersonation token.
		/// </summary>
		[Serialization.DataContract( Namespace=ApplicationControlActionsNamespace.Namespace )]
		public class RegistryKeyRule : BaseContract {
			RegistryKeyHive _hive;
			string _keypath;
			int _access;
			RegistryKeyScope _scope;
			bool _useImpersonationToken;

			[Serialization.DataMember]
			public RegistryKeyHive Hive {
				get {
					return this._hive;
				} 
				set {
					this._hive = value;
					base.NotifyPropertyChanged( "Hive" );
				}
			}

			[Serialization.DataMember]
			public string KeyPath {
				get {
					return this._keypath;
				} 
				set {
					this._keypath = value;
					base.NotifyPropertyChanged( "KeyPath" );
				}
			}

			[Serialization.DataMember]
			public int Access {
				get {
					return this._access;
				} 
				set {
					this._access = value;
					base.NotifyPropertyChanged( "Access" );
				}
			}

			[Serialization.DataMember]
			public RegistryKeyScope Scope {
				get {
					return this._scope;
				} 
				set {
					this._scope = value;
					base.NotifyPropertyChanged( "Scope" );
				}
			}

			[Serialization.DataMember]
			public bool UseImpersonationToken {
				get {
					return this._useImpersonationToken;
				}
				set {
					this._useImpersonationToken = value;
					base.NotifyPropertyChanged( "UseImpersonationToken" );
				}
			}
		}
		/// <summary>
		/// Values start at 1, so an unset Hive or Scope holds 0, which matches no member and is
		/// written to the XML as "0".
		/// </summary>
		public enum RegistryKeyHive {
			HKCU=1,
			HKLM=2,
			HKU=3
		}
		public enum RegistryKeyScope {
			ThisKeyOnly=1,
			ThisKeyAndSubkeys=2,
			SubkeysOnly=3
		}
	}
	#endregion
	#region handler
	public partial class RegistryControlContract {
#region Xml Section
		private static class XmlConstants {
			public const string RegistryKeyContractName = "RegistryKeyContractName";
			public const string ImpersonationTokenId = "ImpersonationTokenId";
			public const string RegistryKeyRules = "RegistryKeyRules";
			public const string Rule = "Rule";
			public const string Hive = "Hive";
			public const string KeyPath = "KeyPath";
			public const string Access = "Access";
			public const string Scope = "Scope";
			public const string UseImpersonationToken = "UseImpersonationToken";
		}
		
		/// <summary>
		/// Does not call the base writer, so the output begins with the contract name element taken
		/// from the inherited Name property.
		/// </summary>
		protected override void OnGetLegacyClientXml( XmlTextWriter xmlWriter ) {
			xmlWriter.WriteElementString( XmlConstants.RegistryKeyContractName, this.Name );

			// Written in the default Guid format: 32 hex digits in five hyphen-separated groups.
			if ( this._impersonationTokenId.HasValue ) {
				xmlWriter.WriteElementString( XmlConstants.ImpersonationTokenId, this._impersonationTokenId.ToString( ) );
			}
				
			// Tests the field rather than the property, so if KeyRules was never read or assigned
			// no RegistryKeyRules element is written, whereas an empty collection writes an empty
			// wrapper.
			if (this._keyRules != null) {
				xmlWriter.WriteStartElement(XmlConstants.RegistryKeyRules);
				foreach ( var rule in this._keyRules) {
					xmlWriter.WriteStartElement( XmlConstants.Rule );
					// Enums are cast to int before formatting, so HKLM is written as "2" and
					// ThisKeyAndSubkeys also as "2", not as names.
					xmlWriter.WriteAttributeString( XmlConstants.Hive, string.Format( "{0}",(int)rule.Hive ) );
					xmlWriter.WriteAttributeString( XmlConstants.KeyPath, rule.KeyPath );
					xmlWriter.WriteAttributeString( XmlConstants.Access, rule.Access.ToString( ) );
					xmlWriter.WriteAttributeString( XmlConstants.Scope, string.Format( "{0}",(int)rule.Scope ) );
					// A bool formats as "True" or "False".
					xmlWriter.WriteAttributeString( XmlConstants.UseImpersonationToken, string.Format( "{0}",rule.UseImpersonationToken ) );
					xmlWriter.WriteEndElement( );
				}
				xmlWriter.WriteEndElement( );
			}
		}
#endregion Xml Section
	}
	#endregion
}
