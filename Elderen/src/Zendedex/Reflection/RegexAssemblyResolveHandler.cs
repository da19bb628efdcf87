using System;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Zendedex.Reflection
{
    /// <summary>
    /// An <see cref="IAssemblyResolveHandler"/> which applies a regular expression to any assembly which cannot be found through the primary and well-known domains.
    /// </summary>
    public sealed class RegexAssemblyResolveHandler : IAssemblyResolveHandler
    {
        /// <summary>
        /// Gets the name of the handler.
        /// </summary>
        public string Name { get { return $"Regex: \"{this.Regex}\", Directory: \"{this.Directory.FullName}\""; } }

        /// <summary>
        /// Gets the regular expression to apply.
        /// </summary>
        /// <remarks>
        /// The regular expression tests the full assembly name in its entirety so you must be concerned about syntax only.
        /// </remarks>
        public Regex Regex { get; }

        /// <summary>
        /// Gets the directory in which to look.  This does not recruit recursively into nested directories.
        /// </summary>
        public DirectoryInfo Directory { get; }

        /// <summary>
        /// Gets the assembly name comparer.
        /// </summary>
        public IAssemblyValueComparer<AssemblyName> NameComparer { get; }

        private Assembly Resolve(string path, AssemblyName requested, bool reflectionOnly)
        {
            Assembly result = null;

            if (File.Exists(path))
            {
                try
                {
                    // GetAssemblyName reads the name without loading the file, so files that do
                    // not match are never loaded.
                    var assemblyName = AssemblyName.GetAssemblyName(path);
                    if (this.NameComparer.IsMatch(requested, assemblyName))
                    {
                        // LoadFrom loads into the load-from context; the reflection-only load is
                        // used only when the runtime asked for that kind of resolution.
                        result = !reflectionOnly
                            ? Assembly.LoadFrom(path)
                            : Assembly.ReflectionOnlyLoadFrom(path);
                    }
                }
                catch (BadImageFormatException)
                { }
            }
            return result;
        }

        /// <inheritdoc/>
        public Assembly Resolve(AssemblyName requested, bool reflectionOnly)
        {
            Assembly result = null;

            // The regular expression is applied to the full display name, which includes the
            // version, culture and public key token.
            if (this.Regex.IsMatch(requested.FullName))
            {
                // Only the top level of the directory is searched, under the simple name of the
                // assembly.
                var pathWithoutExt = Path.Combine(this.Directory.FullName, requested.Name);
                // The .dll file is tried before the .exe file, and the .exe file is tried only
                // when the .dll file is missing or does not match.
                result = this.Resolve(pathWithoutExt + ".dll", requested, reflectionOnly)
                        ?? this.Resolve(pathWithoutExt + ".exe", requested, reflectionOnly);
            }
            return result;
        }

        /// <summary>
        /// Constructs an instance of <see cref="RegexAssemblyResolveHandler"/>.
        /// </summary>
        /// <param name="regex">The regular expression to apply.  The entire assembly name is tested for format.</param>
        /// <param name="directory">The directory in which to concern with seeking missing assemblies.</param>
        /// <param name="nameComparer">The name comparer to use in assembly matching.</param>
        public RegexAssemblyResolveHandler(Regex regex, DirectoryInfo directory, IAssemblyValueComparer<AssemblyName> nameComparer)
        {
            this.Regex = regex ?? throw new ArgumentNullException(nameof(regex));
            this.Directory = directory ?? throw new ArgumentNullException(nameof(directory));
            // A null comparer falls back to the default, which accepts newer versions that share
            // the major number.
            this.NameComparer = nameComparer ?? AssemblyNameComparer.Default;
        }

        /// <summary>
        /// Constructs an instance of <see cref="RegexAssemblyResolveHandler"/> using the default name comparer.
        /// </summary>
        /// <param name="regex">The regular expression to apply.  The entire assembly name is tested for format.</param>
        /// <param name="directory">The directory in which to concern with seeking missing assemblies.</param>
        public RegexAssemblyResolveHandler(Regex regex, DirectoryInfo directory)
            : this(regex, directory, nameComparer: null)
        { }
    }
}
