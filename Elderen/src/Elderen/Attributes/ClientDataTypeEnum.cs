namespace Elderen.Attributes
{

    /// <summary>
    /// Values are explicit, 0 to 2; keep them fixed if they are stored or sent between processes.
    /// </summary>
    public enum ClientDataTypeEnum
    {
        /// <summary>
        /// Information that is specific to a resource, such as HOW to determine if the resource is compliant or not. eg. OVAL
        /// </summary>
        ResourceSpecific = 0,
        /// <summary>
        /// Information that is specific to the platform, such as DOTNet, <see cref="WindowsExecutableApplicationFilter<,>"/>, <see cref="WindowsExecutableApplicationAction<,>"/> (subtype), <see cref="WindowsExecutableModuleFilter<,>"/> are all DotNet platform specific.
        /// </summary>
        PlatformSpecific = 1,
        /// <summary>
        /// Common or generalized information such as file filter pattern, descriptions, display names, etc
        /// </summary>
        NonSpecific = 2
    }
}
