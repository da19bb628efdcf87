/*
 * Passes processor count, machine name and environment-variable expansion straight through to
 * System.Environment, behind the IEnvironmentProvider interface.
 */
using System;

namespace Zendedex.Utils
{
    public class EnvironmentProvider : IEnvironmentProvider
    {
        public int ProcessorCount => Environment.ProcessorCount;

        public string MachineName => Environment.MachineName;

        public string ExpandEnvironmentVariables(string source)
        {
            // Variables that are not set are left in the text as written, and a null source throws
            // ArgumentNullException.
            return Environment.ExpandEnvironmentVariables(source);
        }
    }
}
