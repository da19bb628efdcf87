namespace Zendedex.Utils
{
    /// <summary>
    /// Provides information about the environment of this server
    /// </summary>
    public interface IEnvironmentProvider
    {
        /// <summary>
        /// The number of processors on this machine
        /// </summary>
        int ProcessorCount { get; }

        /// <summary>
        /// The machine name of the server the process is running on
        /// </summary>
        string MachineName { get; }

        /// <summary>
        /// Resolves an environment variable
        /// </summary>
        /// <param name="source">The variable to resolve</param>
        string ExpandEnvironmentVariables(string source);
    }
}
