namespace Elderen.Data.Contracts.Agent.ApplicationControl.Actions
{
    using System;
    using Serialization = System.Runtime.Serialization;
    using System.Xml;
    using System.Runtime.InteropServices;

    #region Documentation Tags

    //<summary_wiki_section> Data Element Reference | Policy Actions |
    //<summary>
    //<para class="summary"> 
    //</para>
    //</summary>
    //<remarks>
    //</remarks>
    //<Contract scope="VirtualGroupMembershipContract">
    //  <property name="GroupSid" required="true">The group sid of the virtual group to add the endpoint user to.</property> 
    //</Contract>
    //<Sample>
    #region VirtualGroupMembership Action Sample

    //  <Action type="PendingApproval">
    //		<virtualGroupMembershipData groupSid="GroupSid"/>
    //	</Action>

    #endregion

    //</Sample>
    #endregion

    #region Definition

    /// <summary>
    /// Data Contract
    /// </summary>

    [Serialization.DataContract(Namespace = ApplicationControlActionsNamespace.Namespace)]
    [Guid("dce6decd-3973-420d-9d26-9ef2d4616542")]
    public class VirtualGroupMembershipContract : ApplicationActionContract
    {
        #region Private Fields

        string _groupSid;

        #endregion

        [Serialization.DataMember]
        public string GroupSid
        {
            get
            {
                return this._groupSid;

            }
            set
            {
                this._groupSid = value;
                this.NotifyPropertyChanged("GroupSid");
            }
        }

        #region OnGetLegacyClientXml

        protected override void OnGetLegacyClientXml(XmlTextWriter xmlWriter)
        {
            base.OnGetLegacyClientXml(xmlWriter);
            xmlWriter.WriteStartElement("virtualGroupMembershipData");
            // GroupSid is written exactly as stored, with no format check.
            xmlWriter.WriteAttributeString("groupSid", this.GroupSid);
            xmlWriter.WriteEndElement();
        }
        #endregion

        #endregion
    }
}
