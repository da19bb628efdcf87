/*
 * Extends the dynamic file filter with two optional checks: an execution-level enum test and a
 * setup flag test, each switched on by its own bool. All four values are data members.
 * OnGetLegacyClientXml appends them to the base class's legacy XML, and writes a test only when
 * its switch is on.
 */
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Xml;
using Elderen.Data.Contracts.Agent.ClientItems;
using Elderen.Data.Contracts.Agent.FlagEnum;

namespace Elderen.Data.Contracts.Agent.FileInventory.Filters
{
    [DataContract(Namespace = "http://schemas.elderen.com/dc/Agent/FileInventory/Filters/")]
    [Guid("fd3f3b34-9d7c-40dc-be1a-807fea9d3a50")]
    public class AppCompatFileFilterContract : DynamicFileFilterContract
    {
        #region Protected Members

        private EnumTest _executionLevel;
        /// <summary>
        /// DataContractSerializer does not run field initializers, but a bool defaults to false
        /// anyway, so a deserialized object and a newly built one start alike.
        /// </summary>
        private bool _bIsExecutionLevelCheck = false;
        private bool _bIsSetupCheck = false;
        private FlagTest _setupTest;

        #endregion

        #region Attributes and Properties

        /// <summary>
        /// IsRequired = false is also the DataMember default, so this member behaves the same as
        /// IsSetupTest when it is absent from the input.
        /// </summary>
        [DataMember(IsRequired = false)]
        public bool IsExecutionLevelTest
        {
            get { return _bIsExecutionLevelCheck; }
            set
            {
                _bIsExecutionLevelCheck = value;
                NotifyPropertyChanged("IsExecutionLevelTest");
            }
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

        [DataMember]
        public bool IsSetupTest
        {
            get { return _bIsSetupCheck; }
            set
            {
                _bIsSetupCheck = value;
                NotifyPropertyChanged("IsSetupTest");
            }
        }

        [DataMember]
        public FlagTest SetupTest
        {
            get { return _setupTest; }
            set
            {
                _setupTest = value;
                NotifyPropertyChanged("SetupTest");
            }
        }
        #endregion

        /// <summary>
        /// The base is called first so these elements follow the base's. Each switch is written
        /// with bool.ToString, giving "True" or "False". Its test is written only when the switch
        /// is true, so a test left unset behind a false switch never reaches ToXml.
        /// </summary>
        protected override void OnGetLegacyClientXml(XmlTextWriter xmlWriter)
        {
            base.OnGetLegacyClientXml(xmlWriter);

            xmlWriter.WriteElementString("isExecutionLevelTest", _bIsExecutionLevelCheck.ToString());
            if (_bIsExecutionLevelCheck)
            {
                _executionLevel.ToXml(xmlWriter, "executionLevelTest");
            }
            xmlWriter.WriteElementString("isSetupTest", _bIsSetupCheck.ToString());
            if (_bIsSetupCheck)
            {
                _setupTest.ToXml(xmlWriter, "setupTest");
            }
        }

    }
}
