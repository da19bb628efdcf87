using System;

namespace Elderen.TaskScheduler
{
    /// <summary>
    /// The lowest Task Scheduler API version (1.2 is Task Scheduler 2.0) that has a setting.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class TaskCompatibilityAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        public TaskCompatibilityAttribute(int major, int minor)
        {
            Version = new Version(major, minor);
        }

        /// <summary>
        /// The lowest API version that has the setting.
        /// </summary>
        public Version Version { get; }

        /// <summary>
        /// Whether a scheduler of the given API version has the setting.
        /// </summary>
        public bool IsApplicable(Version version)
        {
            return version >= Version;
        }
    }
}
