namespace Elderen.Data.Contracts.Agent.ApplicationControl.Policies {
	using System.Collections.ObjectModel;
	using Elderen.Data.Contracts.Agent.ClientItems;
	using Elderen.Data.Contracts.Wfp.Conditions;
	using Elderen.Serialization;
	using Serialization = System.Runtime.Serialization;
	using System.Runtime.InteropServices;

	/// <summary>
	/// Data contract for Network Filter Policy
	/// </summary>
	[Serialization.DataContract(Namespace = ApplicationControlPoliciesNamespace.Namespace)]
	[Guid("329015de-161e-4e1a-8155-297ac207edd4")]
	public class NetworkFilterPolicyContract : BaseClientItemContract {
#region Private fields

		/// <summary>
		/// May be null (no initializer); consumers must treat a null collection as "no conditions".
		/// </summary>
		ObservableCollection<NetworkFilterCondition> _conditions;
		string _applicationClassification;
		bool _isDeny;
		/// <summary>
		/// Defaults to true only when constructed in code. DataContractSerializer does not run
		/// field initializers, so a payload that omits IpV4 deserializes as false.
		/// </summary>
		bool _ipV4Filter=true;
		/// <summary>
		/// Same as IPv4: true by construction, but false after deserializing a payload without
		/// IpV6.
		/// </summary>
		bool _ipV6Filter=true;
#endregion

#region Public Properties

		/// <summary>
		/// INT:( 0x01 = UWP App, 0x02 = Non-UWP App, 0x03 = UWP and Non-UWP App, 0x10 = Business App, 0x20 = Non-System App, 0x30 = Business/Non-System App,0x40 = System App, 0x80 = Native system App)
		/// </summary>
		[Serialization.DataMember]
		public string ApplicationClassification {
			get { return this._applicationClassification; }
			set {
				this._applicationClassification = value;
				base.NotifyPropertyChanged( "ApplicationClassification" );
			}
		}

		/// <summary>
		/// If true, this policy rule will deny connection when condition are matched.If false, it will permit connection.
		/// </summary>
		[Serialization.DataMember]
		public bool IsDeny {
			get { return this._isDeny; }
			set {
				this._isDeny = value;
				base.NotifyPropertyChanged( "IsDeny" );
			}
		}
		/// <summary>
		/// IPv4 is enabled
		/// </summary>
		[Serialization.DataMember]
		public bool IpV4 {
			get { return this._ipV4Filter; }
			set {
				this._ipV4Filter = value;
				base.NotifyPropertyChanged( "IpV4" );
			}
		}
		/// <summary>
		/// IPV6 is enabled
		/// </summary>
		[Serialization.DataMember]
		public bool IpV6 {
			get { return this._ipV6Filter; }
			set {
				this._ipV6Filter = value;
				base.NotifyPropertyChanged( "IpV6" );
			}
		}

		/// <summary>
		/// Collection of WFP condition that could reference service and process. When defined, the service or the process needs to match a condition to bring the policy into effect.
		/// </summary>
		[DynamicKnownType]
		[Serialization.DataMember]
		public ObservableCollection<NetworkFilterCondition> Conditions {
			get { return this._conditions; }
			set {
				this._conditions = value;
				base.NotifyPropertyChanged( "Conditions" );
			}
		}


#endregion
	}
}
