namespace Zendedex.Attributes
{
    /// <summary>
    /// The lifetime of an exported class.
    /// </summary>
    public enum ExportClassFactoryType
    {
        /// <summary>A new instance for every resolution.</summary>
        Transient,
        /// <summary>One instance for the process.</summary>
        Singleton,
        /// <summary>One instance for each container (scope).</summary>
        PerContainer,
        /// <summary>One instance for each user: the COM class factory of a per-user COM server.</summary>
        PerUser,
        /// <summary>One instance for the process, read and written by all its callers.</summary>
        ProcessReadWrite,
    }
}
