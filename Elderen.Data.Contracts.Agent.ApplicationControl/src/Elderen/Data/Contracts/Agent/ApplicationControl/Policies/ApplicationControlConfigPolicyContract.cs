/*
 * Carries the application-control configuration that the server sends as a client item, serialized
 * with DataContractSerializer under ApplicationControlPoliciesNamespace.Namespace. Each setting is
 * a private field behind a data-member property, and each setter stores the value and then calls
 * the base class's NotifyPropertyChanged.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml;
using Elderen.Data.Contracts.Agent.ClientItems;

namespace Elderen.Data.Contracts.Agent.ApplicationControl.Policies
{
    /// <summary>
    /// The settings of the application-control service and agent (timeouts, elevation, tray
    /// icon). The agent uses a new, empty contract when no config policy applies.
    /// </summary>
    [DataContract(Namespace = ApplicationControlPoliciesNamespace.Namespace)]
    public class ApplicationControlConfigPolicyContract : BaseClientItemContract
    {
        /// <summary>
        /// NotifyPropertyChanged runs on every assignment, even when the value is unchanged, and
        /// takes a string literal that must be edited along with any rename of its property.
        /// </summary>
        private int _priority;
        /// <summary>
        /// The lowest Priority wins when several config policies apply.
        /// </summary>
        [DataMember]
        public int Priority { get { return _priority; } set { _priority = value; NotifyPropertyChanged("Priority"); } }

        /// <summary>
        /// A received policy that omits this member deserializes to 0, so leaving it out also turns
        /// the timer off.
        /// </summary>
        private int _intervalEvents;
        /// <summary>
        /// Minutes between uploads of the pending events; 0 turns the timer off.
        /// </summary>
        [DataMember]
        public int IntervalEvents { get { return _intervalEvents; } set { _intervalEvents = value; NotifyPropertyChanged("IntervalEvents"); } }

        private bool _allowUserRequestedElevation;
        /// <summary>
        /// DataMember takes the element name from the property name, so renaming any property here
        /// changes the wire contract and stops it from matching the server's.
        /// </summary>
        [DataMember]
        public bool AllowUserRequestedElevation { get { return _allowUserRequestedElevation; } set { _allowUserRequestedElevation = value; NotifyPropertyChanged("AllowUserRequestedElevation"); } }

        /// <summary>
        /// A bool that is absent from the received XML reads as false, so elevation stays off
        /// unless the server sends true.
        /// </summary>
        private bool _allowJITElevation;
        [DataMember]
        public bool AllowJITElevation { get { return _allowJITElevation; } set { _allowJITElevation = value; NotifyPropertyChanged("AllowJITElevation"); } }

        private int _jITOneTimeDurationInMinutes;
        [DataMember]
        public int JITOneTimeDurationInMinutes { get { return _jITOneTimeDurationInMinutes; } set { _jITOneTimeDurationInMinutes = value; NotifyPropertyChanged("JITOneTimeDurationInMinutes"); } }

        /// <summary>
        /// Kept as a raw XML element that the serializer does not interpret further; it is null
        /// when the server omits it, so readers must check before walking its children.
        /// </summary>
        private XmlElement _userElevationStrings;
        /// <summary>
        /// One child element per language, its lcid attribute naming it.
        /// </summary>
        [DataMember]
        public XmlElement UserElevationStrings { get { return _userElevationStrings; } set { _userElevationStrings = value; NotifyPropertyChanged("UserElevationStrings"); } }

        /// <summary>
        /// An absent member leaves the list null rather than empty; the setter only replaces the
        /// list reference, so adding to or removing from the list raises no notification.
        /// </summary>
        private List<UserElevationSupportedExtension> _userElevationSupportedExtensions;
        /// <summary>
        /// Replaces the built-in list of extensions offered for elevation when not empty.
        /// </summary>
        [DataMember]
        public List<UserElevationSupportedExtension> UserElevationSupportedExtensions { get { return _userElevationSupportedExtensions; } set { _userElevationSupportedExtensions = value; NotifyPropertyChanged("UserElevationSupportedExtensions"); } }

        private int _maxWaitForQueueTime;
        /// <summary>
        /// These timing and sizing values carry no unit or range in the contract itself; they are
        /// copied as sent, and a missing one reads as 0.
        /// </summary>
        [DataMember]
        public int MaxWaitForQueueTime { get { return _maxWaitForQueueTime; } set { _maxWaitForQueueTime = value; NotifyPropertyChanged("MaxWaitForQueueTime"); } }

        private int _maxWaitInQueueTime;
        [DataMember]
        public int MaxWaitInQueueTime { get { return _maxWaitInQueueTime; } set { _maxWaitInQueueTime = value; NotifyPropertyChanged("MaxWaitInQueueTime"); } }

        private int _maxPreprocessingTime;
        [DataMember]
        public int MaxPreprocessingTime { get { return _maxPreprocessingTime; } set { _maxPreprocessingTime = value; NotifyPropertyChanged("MaxPreprocessingTime"); } }

        private int _maxProcessingTime;
        [DataMember]
        public int MaxProcessingTime { get { return _maxProcessingTime; } set { _maxProcessingTime = value; NotifyPropertyChanged("MaxProcessingTime"); } }

        private int _cleanupThreadInterval;
        [DataMember]
        public int CleanupThreadInterval { get { return _cleanupThreadInterval; } set { _cleanupThreadInterval = value; NotifyPropertyChanged("CleanupThreadInterval"); } }

        private int _expireHashInterval;
        [DataMember]
        public int ExpireHashInterval { get { return _expireHashInterval; } set { _expireHashInterval = value; NotifyPropertyChanged("ExpireHashInterval"); } }

        private int _pauseProcessMillseconds;
        [DataMember]
        public int PauseProcessMillseconds { get { return _pauseProcessMillseconds; } set { _pauseProcessMillseconds = value; NotifyPropertyChanged("PauseProcessMillseconds"); } }

        private int _threadsPerProcessor;
        [DataMember]
        public int ThreadsPerProcessor { get { return _threadsPerProcessor; } set { _threadsPerProcessor = value; NotifyPropertyChanged("ThreadsPerProcessor"); } }

        private int _minClientItemRefresh;
        [DataMember]
        public int MinClientItemRefresh { get { return _minClientItemRefresh; } set { _minClientItemRefresh = value; NotifyPropertyChanged("MinClientItemRefresh"); } }

        /// <summary>
        /// A string member absent from the XML deserializes to null, not to an empty string.
        /// </summary>
        private string _quarantinePath;
        [DataMember]
        public string QuarantinePath { get { return _quarantinePath; } set { _quarantinePath = value; NotifyPropertyChanged("QuarantinePath"); } }

        /// <summary>
        /// Null when omitted, as with the other list member.
        /// </summary>
        private List<string> _pathExclusions;
        [DataMember]
        public List<string> PathExclusions { get { return _pathExclusions; } set { _pathExclusions = value; NotifyPropertyChanged("PathExclusions"); } }

        private bool _memoryProtectionsEnabled;
        [DataMember]
        public bool MemoryProtectionsEnabled { get { return _memoryProtectionsEnabled; } set { _memoryProtectionsEnabled = value; NotifyPropertyChanged("MemoryProtectionsEnabled"); } }

        /// <summary>
        /// With no explicit Order, DataContractSerializer writes the base class members first and
        /// then these in alphabetical order, not declaration order, so reordering the properties
        /// here changes nothing on the wire.
        /// </summary>
        private bool _loadSystemTrayIcon;
        [DataMember]
        public bool LoadSystemTrayIcon { get { return _loadSystemTrayIcon; } set { _loadSystemTrayIcon = value; NotifyPropertyChanged("LoadSystemTrayIcon"); } }
    }
}
