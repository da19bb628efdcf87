/*
 * Base data contract for agent events. It carries agent, event, platform and policy ids plus an
 * optional signature, raises PropertyChanged from each public setter, and keeps unrecognized
 * serialized members so they survive a round trip. Derived events add their own members and call
 * the same NotifyPropertyChanged.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.ComponentModel;
using Elderen.Security.Cryptography.XmlSigning;
using Elderen.Serialization;

namespace Elderen.Data.Contracts.Agent.Events
{
    [System.Runtime.Serialization.DataContract(Namespace = "http://schemas.elderen.com/dc/Agent/Events/")]
	[Guid("ddbea7d9-bc9c-4233-bbe5-4cb58e129878")]
	[DynamicKnownTypeAttribute]
	public class BaseEvent : IAgentEvent, ISignableContract, INotifyPropertyChanged, IExtensibleDataObject
	{
	    private Guid _agentId;
	    private Guid _eventId;
	    private Guid _platformId;
	    private Guid _policyId;
	    private XmlWrapper _signature;
	    [NonSerialized]
	    private ExtensionDataObject _extData;

	    [System.Runtime.Serialization.DataMember]
        public Guid AgentId
		{
			get { return _agentId; }
			set
			{
				_agentId = value;
				NotifyPropertyChanged("AgentId");
			}

		}

        [System.Runtime.Serialization.DataMember]
        public Guid EventId
		{
			get { return _eventId; }
			set
			{
				_eventId = value;
				NotifyPropertyChanged("EventId");
			}

		}

        [System.Runtime.Serialization.DataMember]
        public Guid PlatformId
		{
			get { return _platformId; }
			set
			{
				_platformId = value;
				NotifyPropertyChanged("PlatformId");
			}

		}

        /// <summary>
        /// The policy (or data-loading default) the event was raised for.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public Guid PolicyId
		{
			get { return _policyId; }
			set
			{
				_policyId = value;
				NotifyPropertyChanged("PolicyId");
			}

		}

		/// <summary>
		/// EmitDefaultValue = true writes the member even when it is null, and IsRequired = false
		/// lets a payload without it deserialize. The property is virtual so a derived contract can
		/// override the accessor.
		/// </summary>
		[System.Runtime.Serialization.DataMember(EmitDefaultValue = true, IsRequired = false)]
		public virtual XmlWrapper Signature
		{
			get { return _signature; }
			set
			{
				_signature = value;
				NotifyPropertyChanged("Signature");
			}

		}

        [XmlIgnore]
		[XmlNamespaceDeclarations]
		public static XmlSerializerNamespaces xmlns
		{
			// Builds a new set on each read. The arr and mss prefixes take their URIs from
			// XmlDictionaryGlobals, while adca and adcae are fixed.
			get
			{
				
				XmlSerializerNamespaces xns = new XmlSerializerNamespaces();
				xns.Add("arr", XmlDictionaryGlobals.SerializationArrayNamespace.Value);
				xns.Add("mss", XmlDictionaryGlobals.SerializationNamespace.Value);
				xns.Add("adca", "http://schemas.elderen.com/dc/Agent/");
				xns.Add("adcae", "http://schemas.elderen.com/dc/Agent/Events/");

				return xns;
			}

		}

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Skips raising the event when no handler is attached. The method is virtual so a subclass
		/// can intercept every notification.
		/// </summary>
		protected virtual void NotifyPropertyChanged(String propertyName)
		{
			if (this.PropertyChanged != null)
			{
				this.PropertyChanged(this, new
				PropertyChangedEventArgs(propertyName));
			}
		}

		/// <summary>
		/// Explicit implementation. DataContractSerializer stores elements it cannot map here on
		/// read and writes them out again on write, so members from a newer contract survive a pass
		/// through this type.
		/// </summary>
		ExtensionDataObject IExtensibleDataObject.ExtensionData
		{
			get
			{
				return _extData;
			}
			set
			{
				_extData = value;
			}
		}
	}
}
