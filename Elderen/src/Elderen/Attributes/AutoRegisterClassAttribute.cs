using System;

namespace Elderen.Attributes
{
    /// <summary>
    /// Marks a data contract class to be registered automatically, with how it is shown.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class AutoRegisterClassAttribute : Attribute
    {
        public string DisplayName { get; set; }

        public string DefaultVisualStateIcon { get; set; }
    }
}
