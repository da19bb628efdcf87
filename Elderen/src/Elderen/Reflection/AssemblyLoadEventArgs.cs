/*
 * Event data that carries the assembly that was loaded, as a read-only property.
 */
using System;
using System.Reflection;

namespace Elderen.Reflection
{
    public class AssemblyLoadEventArgs : EventArgs
    {
        private Assembly _assembly;
        public Assembly LoadedAssembly
        {
            get { return _assembly; }
        }

        public AssemblyLoadEventArgs(Assembly loadedAssembly)
        {
            _assembly = loadedAssembly;
        }
    }
}
