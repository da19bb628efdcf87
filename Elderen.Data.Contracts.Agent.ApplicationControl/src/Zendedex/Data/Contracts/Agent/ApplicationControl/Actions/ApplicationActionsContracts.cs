/*
 * Defines an action that carries a list of Win32 function control entries, and the entry type
 * itself. Each entry holds an API category, a control type and a 64-bit flag set, and every setter
 * raises a change notification whether or not the value changed. For the legacy client XML the
 * action appends, after the base output, a Win32APIFunctionControlItems scope with one
 * Win32APIFunctionControlItem per entry whose attributes hold the three numbers.
 */
using System;
using System.Xml.Serialization;
using System.Xml;
using System.Xml.Schema;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using Elderen.Data.Contracts;
using Elderen.Data.Contracts.Agent;
using Elderen.Data.Contracts.Agent.ApplicationControl.Actions;


namespace Zendedex.Data.Contracts.Agent.ApplicationControl.Actions
{
    using Serialization = System.Runtime.Serialization;
    #region ControlWin32ApiAgentActionContract

    /// <summary>
    /// Win32 function control entry.
    /// </summary>
    [Serialization.DataContract(Namespace = ApplicationControlActionsNamespace.Namespace)]
    [Guid("3356d6c9-3c90-4451-87ad-bd1466066485")]
    public sealed class ControlWin32ApiAgentActionContract : ApplicationActionContract
    {
        #region Private Fields

        /// <summary>
        /// No default collection is created, so this stays null until assigned or deserialized.
        /// </summary>
        private ObservableCollection<Win32FunctionControlEntry> _functionControlEntries;

        #endregion Private Fields

        #region Public Properties

        /// <summary>
        /// Api function control settings.
        /// </summary>
        /// <value>The function control entries.</value>
        [Serialization.DataMember]
        public ObservableCollection<Win32FunctionControlEntry> FunctionControlEntries
        {
            get
            {
                return this._functionControlEntries;
            }
            set
            {
                this._functionControlEntries = value;
                this.NotifyPropertyChanged("FunctionControlEntries");
            }
        }
        #endregion Public Properties
        protected override void OnGetLegacyClientXml(XmlTextWriter xmlWriter)
        {
            base.OnGetLegacyClientXml(xmlWriter);
            // The ElementWriter for the wrapper is created before the null check, so its scope
            // exists even when FunctionControlEntries is null.
            using (new Elderen.Xml.ElementWriter(xmlWriter, "Win32APIFunctionControlItems"))
            {
                if (this.FunctionControlEntries != null)
                {
                    foreach (var user in this.FunctionControlEntries)
                    {
                        // Each entry gets its own ElementWriter, disposed at the end of this block
                        // before the next entry begins.
                        using (new Elderen.Xml.ElementWriter(xmlWriter, "Win32APIFunctionControlItem"))
                        {
                            // The numbers are written with plain ToString, so they appear in
                            // decimal: category 0x2 becomes "2" and flags 0x100 become "256".
                            xmlWriter.WriteAttributeString("category", user.ApiCategory.ToString());
                            xmlWriter.WriteAttributeString("type", user.ControlType.ToString());
                            xmlWriter.WriteAttributeString("flags", user.FunctionFlags.ToString());
                        }
                    }
                }
            }
        }
    }

    #endregion ControlWin32ApiAgentActionContract

    #region Win32FunctionControlEntry

    /// <summary>
    /// Carries no Guid attribute, unlike the action contract above; here it serves as the item type
    /// of FunctionControlEntries.
    /// </summary>
    [Serialization.DataContract(Namespace = ApplicationControlActionsNamespace.Namespace)]
    public sealed class Win32FunctionControlEntry : BaseContract
    {
        #region Private fields

        private uint _apiCategory;
        private uint _apiControlType;
        private ulong _functionFlags;
        #endregion Private fields

        #region Public Properties

        /// <summary>
        /// Function control API category.   0x1 CreateProcess APIs, 0x2 File I/O APIs.
        /// </summary>
        /// <value>The category.</value>
        [Serialization.DataMember]
        public uint ApiCategory
        {
            get { return this._apiCategory; }
            set
            {
                this._apiCategory = value;
                this.NotifyPropertyChanged("ApiCategory");
            }
        }

        /// <summary>
        /// Function set control type.  0x1 - Allow, 0x2 - Deny.
        /// </summary>
        /// <value>The type.</value>
        [Serialization.DataMember]
        public uint ControlType
        {
            get { return this._apiControlType; }
            set
            {
                this._apiControlType = value;
                this.NotifyPropertyChanged("ControlType");
            }
        }

        /// <summary>
        /// 64 bit set of flags controlling this function.
        /// </summary>
        /// <value>The function flags.</value>
        [Serialization.DataMember]
        public ulong FunctionFlags
        {
            // The full 64-bit range is kept; the largest value is written to the XML as
            // "18446744073709551615".
            get
            {
                return this._functionFlags;
            }
            set
            {
                this._functionFlags = value;
                this.NotifyPropertyChanged("FunctionFlags");
            }
        }

        #endregion Public Properties
    }

    #endregion Win32FunctionControlEntry
}
