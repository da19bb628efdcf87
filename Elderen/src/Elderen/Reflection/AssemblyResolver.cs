/*
 * Hooks the current AppDomain's assembly, reflection-only, type-resolve and load events so that
 * missing assemblies are sought in a list of directories sorted by Priority, each gated by a regex
 * on the requested name. Resolution tries Name.dll and then Name.exe in every matching directory,
 * accepts a file through DoAssemblyNamesMatch, and otherwise falls back to assemblies already
 * loaded. Each time a non-dynamic, non-GAC assembly loads, its references that are not yet present
 * are loaded eagerly from the same directories. Dispose detaches all four handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.IO;
using System.Text.RegularExpressions;

namespace Elderen.Reflection
{
    public class AssemblyResolver : MarshalByRefObject, IDisposable
    {
        /// <summary>
        /// Two null arrays count as identical, a single null as different; otherwise the lengths
        /// and then each element are compared. Example: {1,2} vs {1,2} is true, {1,2} vs {1} is
        /// false, null vs an empty array is false.
        /// </summary>
        private static bool IsIdentical(byte[] array1, byte[] array2)
        {
            if (array1 != null || array2 != null)
            {
                if (array1 == null || array2 == null)
                {
                    return false;
                }

                if (array1.Length != array2.Length)
                {
                    return false;
                }

                for (int i = 0; i < array1.Length; i++)
                {
                    if (!Equals(array1[i], array2[i]))
                        return false;
                }
            }
            return true;
        }

        private bool _allowNewer;
        /// <summary>
        /// Sorted by ascending Priority, so a lower number is searched first by every lookup.
        /// </summary>
        private List<AssemblyResolverPath> _referencePaths;
        protected IList<AssemblyResolverPath> ReferencePaths
        {
            // Derived classes can read the list through this wrapper but cannot change it.
            get { return _referencePaths.AsReadOnly(); }
        }

        /// <summary>
        /// Full names of assemblies whose references have already been walked, compared ignoring
        /// case; guarded by _walkedLock because load events can arrive on several threads.
        /// </summary>
        private readonly HashSet<string> _walkedAssemblies = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private readonly object _walkedLock = new object();

        public AssemblyResolver(IEnumerable<AssemblyResolverPath> pathRegex, bool allowNewer = true, bool shadowCopy = true)
        {
            if (pathRegex == null)
            {
                throw new ArgumentNullException("referencePaths");
            }

            _allowNewer = allowNewer;
            // OrderBy is a stable sort, so paths with equal Priority keep their input order.
            _referencePaths = new List<AssemblyResolverPath>(pathRegex.OrderBy(path => path.Priority));

            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
            AppDomain.CurrentDomain.ReflectionOnlyAssemblyResolve += CurrentDomain_ReflectionOnlyAssemblyResolve;
            AppDomain.CurrentDomain.TypeResolve += CurrentDomain_TypeResolve;
            AppDomain.CurrentDomain.AssemblyLoad += CurrentDomain_AssemblyLoad;

            // Adds every reference directory to the domain's shadow-copy directories. Example:
            // paths A and B produce "A;B;" (with ';' as the separator), appended after the
            // existing directories and one more separator.
            if (shadowCopy)
            {
                String confPath = String.Empty;
                foreach (AssemblyResolverPath path in _referencePaths)
                {
                    confPath += path.Path + System.IO.Path.PathSeparator;
                }

                AppDomain.CurrentDomain.SetShadowCopyFiles();
                AppDomain.CurrentDomain.SetShadowCopyPath(AppDomain.CurrentDomain.SetupInformation.ShadowCopyDirectories + System.IO.Path.PathSeparator + confPath);
            }
        }

        private Assembly CurrentDomain_TypeResolve(object sender, ResolveEventArgs args)
        {
            var parts = args.Name.Split(new char[] {','}, 2);
            if (parts.Length < 2) return null;
            var name = new AssemblyName(parts[1]);
            return ResolveAssembly(name);
        }

        private void CurrentDomain_AssemblyLoad(object sender, System.AssemblyLoadEventArgs args)
        {
            var assembly = args.LoadedAssembly;
            if (assembly.IsDynamic) return;
            if (assembly.GlobalAssemblyCache) return;
            string assemblyFullName = assembly.FullName;
            lock (_walkedLock)
            {
                // Add returns false for a name already walked, so the references of each assembly
                // are processed once.
                if (!_walkedAssemblies.Add(assemblyFullName))
                    return;
            }
            
            var assemblies = AppDomain.CurrentDomain.GetAssemblies();
            // Only references that no loaded assembly satisfies by name, culture, architecture and
            // token are walked; versions are ignored here.
            foreach (var refAssembly in assembly.GetReferencedAssemblies()
                .Where(
                    refAssembly =>
                        assemblies.FirstOrDefault(
                            a =>
                                DoAssemblyNamesMatch(refAssembly, a.GetName(), false)) == null))
            {
                // The first matching path whose file matches wins, and break ends the search for
                // that reference; the Assembly.Load call raises AssemblyLoad again, so the
                // references of the newly loaded assembly are walked in turn.
                foreach (var path in _referencePaths)
                {
                    if (!path.Match.IsMatch(refAssembly.FullName))
                        continue;
                    var testPath = Path.Combine(path.Path, refAssembly.Name + ".dll");
                    if (File.Exists(testPath))
                    {
                        var testAssemblyName = AssemblyName.GetAssemblyName(testPath);
                        if (DoAssemblyNamesMatch(refAssembly, testAssemblyName, false))
                        {
                            Assembly.Load(testAssemblyName);
                            break;
                        }
                    }
                }
            }
        }

        private Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            var name = new AssemblyName(args.Name);
            return ResolveAssembly(name);
        }

        private Assembly ResolveAssembly(AssemblyName requestedName)
        {
            foreach (var path in _referencePaths)
            {
                if (path.Match.IsMatch(requestedName.FullName))
                {
                    string trypath = Path.Combine(path.Path, requestedName.Name + ".dll");
                    try
                    {
                        if (File.Exists(trypath))
                        {
                            AssemblyName foundAssemblyName = AssemblyName.GetAssemblyName(trypath);

                            // For a .dll the version is compared only when the request names one.
                            // An .exe candidate is compared the same way.
                            if (DoAssemblyNamesMatch(requestedName, foundAssemblyName, requestedName.Version != null))
                            {
                                return Assembly.Load(foundAssemblyName);
                            }
                        }
                    }
                    catch (BadImageFormatException)
                    {
                        // ignore
                    }
                    // Reached when the .dll is missing, does not match or is not a valid image;
                    // the same base name is then tried with .exe.
                    trypath = Path.ChangeExtension(trypath, ".exe");
                    try
                    {
                        if (File.Exists(trypath))
                        {
                            AssemblyName foundAssemblyName = AssemblyName.GetAssemblyName(trypath);

                            if (DoAssemblyNamesMatch(requestedName, foundAssemblyName, requestedName.Version != null))
                            {
                                return Assembly.Load(foundAssemblyName);
                            }
                        }
                    }
                    catch (BadImageFormatException)
                    {
                        // ignore
                    }
                }
            }

            // Fallback ignoring version; here the loaded name is passed as the requested one, so
            // its token, culture and architecture drive the checks. Returning null lets the
            // runtime report the failure.
            foreach (var loadedAssembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (DoAssemblyNamesMatch(loadedAssembly.GetName(), requestedName, false))
                {
                    return loadedAssembly;
                }
            }

            return null;
        }

        private Assembly CurrentDomain_ReflectionOnlyAssemblyResolve(object sender, ResolveEventArgs args)
        {
            // The reflection-only path loads by file location and never compares versions.
            AssemblyName requestedName = new AssemblyName(args.Name);

            foreach (var path in _referencePaths)
            {
                // The regex is tested against args.Name exactly as received, not against a parsed
                // full name.
                if (path.Match.IsMatch(args.Name))
                {
                    string trypath = Path.Combine(path.Path, requestedName.Name + ".dll");

                    try
                    {
                        if (File.Exists(trypath) &&
                            DoAssemblyNamesMatch(requestedName, AssemblyName.GetAssemblyName(trypath), false))
                        {
                            return Assembly.ReflectionOnlyLoadFrom(trypath);
                        }
                    }
                    catch (BadImageFormatException)
                    {
                    }
                    trypath = Path.ChangeExtension(trypath, ".exe");
                    try
                    {
                        if (File.Exists(trypath) &&
                            DoAssemblyNamesMatch(requestedName, AssemblyName.GetAssemblyName(trypath), false))
                        {
                            return Assembly.ReflectionOnlyLoadFrom(trypath);
                        }
                    }
                    catch (BadImageFormatException)
                    {
                    }
                }
            }

            foreach (var loadedAssembly in AppDomain.CurrentDomain.ReflectionOnlyGetAssemblies())
            {
                if (DoAssemblyNamesMatch(loadedAssembly.GetName(), requestedName, false))
                {
                    return loadedAssembly;
                }
            }

            // Last resort hands the display name to the runtime's own reflection-only load.
            return Assembly.ReflectionOnlyLoad(args.Name);
        }

        /// <summary>
        /// Only the event handlers are detached; the shadow-copy settings made in the constructor
        /// stay on the domain.
        /// </summary>
        public void Dispose()
        {
            AppDomain.CurrentDomain.AssemblyResolve -= CurrentDomain_AssemblyResolve;
            AppDomain.CurrentDomain.ReflectionOnlyAssemblyResolve -= CurrentDomain_ReflectionOnlyAssemblyResolve;
            AppDomain.CurrentDomain.TypeResolve -= CurrentDomain_TypeResolve;
            AppDomain.CurrentDomain.AssemblyLoad -= CurrentDomain_AssemblyLoad;
        }

        /// <summary>
        /// Checks run in order: name ignoring case, culture when both give one, architecture when
        /// neither is None, public key token when the requested name has one, and finally version
        /// as the flags direct.
        /// </summary>
        public bool DoAssemblyNamesMatch(AssemblyName requestedName, AssemblyName matchName, bool matchVersion, bool matchMajor = true, bool matchMinor = false)
        {
            if (requestedName == null)
            {
                throw new ArgumentNullException(nameof(requestedName));
            }

            if (matchName == null)
            {
                throw new ArgumentNullException(nameof(matchName));
            }

            if (!requestedName.Name.Equals(matchName.Name, StringComparison.InvariantCultureIgnoreCase))
            {
                return false;
            }
            if (requestedName.CultureInfo != null && matchName.CultureInfo != null && requestedName.CultureInfo.Name != matchName.CultureInfo.Name)
            {
                return false;
            }
            if ((requestedName.ProcessorArchitecture != ProcessorArchitecture.None) 
                && (matchName.ProcessorArchitecture != ProcessorArchitecture.None)
                && (requestedName.ProcessorArchitecture != matchName.ProcessorArchitecture))
            {
                return false;
            }
            if (requestedName.GetPublicKeyToken() != null && !IsIdentical(requestedName.GetPublicKeyToken(), matchName.GetPublicKeyToken()))
            {
                return false;
            }
            // With _allowNewer, any found version at or above the requested one passes; otherwise
            // the majors must be equal, and the minors too when matchMinor is set. Example: a
            // request for 1.4 and a found 1.2 fail the newer test but pass on equal majors, so an
            // older build within the major version is accepted.
            if (matchVersion && matchMajor)
            {
                if (_allowNewer && matchName.Version >= requestedName.Version)
                {
                    return true;
                }
                if (requestedName.Version.Major != matchName.Version.Major)
                {
                    return false;
                }
                if (matchMinor)
                {
                    if (requestedName.Version.Minor != matchName.Version.Minor)
                        return false;
                }
            }
            else if (matchVersion)
            {
                // Without the major rule, a version that is not newer must equal the requested one
                // exactly; != compares Version values.
                if (_allowNewer && matchName.Version >= requestedName.Version)
                {
                    return true;
                }

                if (requestedName.Version != matchName.Version)
                    return false;
            }
            
            return true;
        }

        /// <summary>
        /// A null lease keeps a remoting proxy to this object from expiring.
        /// </summary>
        public override Object InitializeLifetimeService()
        {
            return null;
        }
    }
}
