/*
 * Describes one search directory for AssemblyResolver: Path is probed, Match filters requested
 * assembly names, and a lower Priority is tried earlier.
 */
using System.IO;
using System.Text.RegularExpressions;

namespace Elderen.Reflection
{
    public class AssemblyResolverPath
    {
        public AssemblyResolverPath()
        {
        }

        public string Name { get; set; }

        public string Path { get; set; }

        public int Priority { get; set; }

        public Regex Match { get; set; }
    }
}
