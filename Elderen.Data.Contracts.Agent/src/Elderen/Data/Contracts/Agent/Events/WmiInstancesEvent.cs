/*
 * Event carrying WMI instance results for one target. It adds a target id and a list of
 * WmiInstances to the BaseEvent fields, and both new setters notify through the base.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.Runtime.InteropServices;
using Elderen.Data.Contracts.Agent.Wmi;

namespace Elderen.Data.Contracts.Agent.Events
{
    [System.Runtime.Serialization.DataContract(Namespace = "http://schemas.elderen.com/dc/Agent/Events/")]
	[Guid("a06ad420-bc56-414d-8d67-76ae643333fb")]
	public class WmiInstancesEvent : BaseEvent
	{
		private Guid _targetId;

        [XmlIgnore]
		[XmlNamespaceDeclarations]
		public static XmlSerializerNamespaces xmlns
		{
			// Builds a new set on each read, holding only the adcawmi prefix for the WMI
			// namespace.
			get
			{
				XmlSerializerNamespaces xns = new XmlSerializerNamespaces();
				xns.Add("adcawmi", "http://schemas.elderen.com/dc/Agent/Wmi/");
				return xns;
			}

		}

        [System.Runtime.Serialization.DataMember]
        public Guid TargetId
		{
			get { return _targetId; }
			set
			{
				_targetId = value;
				NotifyPropertyChanged("TargetId");
			}

		}

		/// <summary>
		/// Starts as an empty list for newly constructed events. Changing the list's contents
		/// raises no notification; only assigning a new list does.
		/// </summary>
		private List<WmiInstances> _instances = new List<WmiInstances>();

        [System.Runtime.Serialization.DataMember]
		public List<WmiInstances> Instances
		{
			get { return _instances; }
			set
			{
				_instances = value;
				NotifyPropertyChanged("Instances");
			}

		}

	}
}
