/*
 * Describes a manifest filter that runs one of two tests: manifest presence, or an execution-level
 * test given by an EnumTest value. A single flag holds the choice, and IsManifestPresentTest is
 * its computed inverse. The legacy XML writes the flag after the base output, and adds the
 * execution-level test only when that test is chosen.
 */
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using Elderen.Data.Contracts.Agent.FlagEnum;
using Elderen.Data.Contracts.Agent.ClientItems;

namespace Elderen.Data.Contracts.Agent.FileInventory.Filters
{
    [DataContract(Namespace = "http://schemas.elderen.com/dc/Agent/FileInventory/Filters/")]
    [Guid("37f53e12-2353-4b70-a8cd-2d7f6c451858")]
    public class ManifestFilterContract : DynamicFileFilterContract
    {
        #region Field(s)
        private EnumTest _executionLevel;
        private bool _bIsExecutionLevelCheck;
        #endregion

        #region Property(s)
        [DataMember(IsRequired = false)]
        public bool IsExecutionLevelTest
        {
            get { return _bIsExecutionLevelCheck; }
            set
            {
                _bIsExecutionLevelCheck = value;
                NotifyPropertyChanged("IsExecutionLevelTest");
                NotifyPropertyChanged("IsManifestPresentTest");
            }
        }

        /// <summary>
        /// Not a data member, so it is never serialized. Its setter routes through
        /// IsExecutionLevelTest so that both change notifications fire.
        /// </summary>
        public bool IsManifestPresentTest
        {
            get { return !_bIsExecutionLevelCheck; }
            set { IsExecutionLevelTest = !value; }
        }
        [DataMember]
        public EnumTest ExecutionLevelTest
        {
            get { return _executionLevel; }
            set
            {
                _executionLevel = value;
                NotifyPropertyChanged("ExecutionLevelTest");
            }
        }
        #endregion

        #region Constructor(s)
        public ManifestFilterContract()
        {
        }
        #endregion

        protected override void OnGetLegacyClientXml(System.Xml.XmlTextWriter xmlWriter)
        {
            base.OnGetLegacyClientXml(xmlWriter);
            xmlWriter.WriteElementString("isExecutionLevelTest", _bIsExecutionLevelCheck.ToString());
            // When the flag is false, the ExecutionLevelTest value is left out of the legacy XML
            // even if it is set.
            if (_bIsExecutionLevelCheck)
                _executionLevel.ToXml(xmlWriter, "executionLevelTest");
        }
    }
}
