/*
 * Event carrying approval requests for one target. It adds a target id and a request list to the
 * fields inherited from BaseEvent, and both new setters raise change notification through the
 * base.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.Runtime.InteropServices;
using Elderen.Data.Contracts.Agent.Approval;

namespace Elderen.Data.Contracts.Agent.Events
{
    [System.Runtime.Serialization.DataContract(Namespace = "http://schemas.elderen.com/dc/Agent/Events/")]
	[Guid("1AD1D4A4-7804-420E-82FA-9F78808487F0")]
	public class ApprovalInstancesEvent : BaseEvent
	{
		private Guid _targetId;
        [XmlIgnore]
		[XmlNamespaceDeclarations]
		public static XmlSerializerNamespaces xmlns
		{
			// Builds a new set on each read, holding only the adcaap prefix for the approval
			// namespace.
			get
			{
				XmlSerializerNamespaces xns = new XmlSerializerNamespaces();
				xns.Add("adcaap", "http://schemas.elderen.com/dc/Agent/Approval/");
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
		/// Starts as an empty list, so a newly constructed event returns an empty list rather than
		/// null. Adding items to the list raises no notification; only assigning a new list does.
		/// </summary>
		private List<ApprovalRequest> _instances = new List<ApprovalRequest>();

        [System.Runtime.Serialization.DataMember]
		public List<ApprovalRequest> Instances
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
