using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Permissions;

namespace Elderen.Reflection
{
	/// <summary>
	/// Helper for binding resolution.
	/// </summary>
	public class AssemblyResolver : MarshalByRefObject, IDisposable
	{
		/// <summary>
		/// Whether to allow loading the latest version of a library.
		/// </summary>
		private bool _allowNewer;

		/// <summary>
		/// The list of search paths and regexes.
		/// </summary>
		private List<AssemblyResolverPath> _referencePaths;
		/// <summary>
		/// Get the reference paths.
		/// </summary>
		protected IList<AssemblyResolverPath> ReferencePaths
		{
			get
			{
				return _referencePaths.AsReadOnly();
			}
		}

		/// <summary>
		/// All the assemblies we've walked to find referenced ones. This is so we don't look for references to referenced ones accidentially.
		/// </summary>
		private readonly HashSet<string> _walkedAssemblies = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// Lock for working with <see cref="_walkedAssemblies"/>.
		/// </summary>
		private readonly object _walkedLock = new object();

		/// <summary>
		/// Initializes a new instance of the <see cref="AssemblyResolver"/> class.
		/// </summary>
		/// <param name="pathRegex">The list of <see cref="AssemblyResolverPath"/>s to check if matches.</param>
		/// <param name="allowNewer">whether to load newer version if load fails for exact version.</param>
		/// <param name="shadowCopy">whether to shadow copy assemblies found in <paramref name="pathRegex"/> paths.</param>
		public AssemblyResolver(IEnumerable<AssemblyResolverPath> pathRegex, bool allowNewer = true, bool shadowCopy = true)
		{
			if(pathRegex == null)
				throw new ArgumentNullException("referencePaths");
			_allowNewer = allowNewer;
			// OrderBy is ascending and stable: lower Priority is searched first, and equal
			// priorities keep their given order, e.g. priorities 2,0,1 are searched as 0,1,2.
			_referencePaths = new List<AssemblyResolverPath>(pathRegex.OrderBy((path) => path.Priority));

			// The domain's events hold this instance until Dispose removes the handlers.
			AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
			AppDomain.CurrentDomain.ReflectionOnlyAssemblyResolve += CurrentDomain_ReflectionOnlyAssemblyResolve;
			AppDomain.CurrentDomain.TypeResolve += CurrentDomain_TypeResolve;
			AppDomain.CurrentDomain.AssemblyLoad += CurrentDomain_AssemblyLoad;

			if(shadowCopy)
			{
				string ShadowDirs = string.Empty;
				foreach(AssemblyResolverPath ss in _referencePaths)
				{
					ShadowDirs += ss.Path + Path.PathSeparator;
				}

				AppDomain.CurrentDomain.SetShadowCopyFiles();
				// Each path is followed by a separator, so the result ends with one; only loads
				// made after this call are shadow copied.
				AppDomain.CurrentDomain.SetShadowCopyPath(AppDomain.CurrentDomain.SetupInformation.ShadowCopyDirectories + Path.PathSeparator + ShadowDirs);
			}
		}

		private Assembly CurrentDomain_TypeResolve(object sender, ResolveEventArgs args)
		{
			// A qualified type name is "Type, Assembly, Version=..."; splitting at the first comma
			// leaves the assembly part. A type name with no assembly part returns null.
			string[] parts = args.Name.Split(new char[] { ',' }, 2);
			if(parts.Length < 2)
				return null;
			AssemblyName name = new AssemblyName(parts[1]);

			return ResolveAssembly(name);
		}

		/// <summary>
		/// Loads referenced assemblies for the loaded ones we cover.
		/// </summary>
		/// <param name="sender">sender.</param>
		/// <param name="args">event args.</param>
		private void CurrentDomain_AssemblyLoad(object sender, AssemblyLoadEventArgs args)
		{
			Assembly loadedAssembly = args.LoadedAssembly;

			if(loadedAssembly.IsDynamic) return;
			if(loadedAssembly.GlobalAssemblyCache) return;

			string fullName = loadedAssembly.FullName;
			lock(_walkedLock)
			{
				// AssemblyLoad can fire on several threads, so the set is locked; Add returning
				// false means this full name was already walked.
				if(!_walkedAssemblies.Add(fullName))
					return;
			}

			// This snapshot is taken once, so assemblies loaded during the loop below are not in
			// it.
			Assembly[] loadedAssemblies = AppDomain.CurrentDomain.GetAssemblies();

			AssemblyName[] refAssemblies = loadedAssembly.GetReferencedAssemblies();

			for(int i = 0; i < refAssemblies.Length; i++)
			{
				AssemblyName refAssembly = refAssemblies[i];

				// The version is ignored here, so any loaded assembly with the same name, culture,
				// architecture and token counts as present.
				Assembly foundAssembly = loadedAssemblies.FirstOrDefault(a => DoAssemblyNamesMatch(refAssembly, a.GetName(), false));

				if(foundAssembly != null) continue;

				foreach(AssemblyResolverPath rp in _referencePaths)
				{
					if(!rp.Match.IsMatch(refAssembly.FullName))
						continue;
					// Only .dll is tried here, unlike ResolveAssembly, which also tries .exe.
					string checkName = Path.Combine(rp.Path, refAssembly.Name + ".dll");
					if(!File.Exists(checkName)) continue;
					AssemblyName fileRefName = AssemblyName.GetAssemblyName(checkName);
					if(DoAssemblyNamesMatch(refAssembly, fileRefName, false))
					{
						// Loading by name raises this event again for the new assembly, so
						// references are walked depth first; the first matching path by priority
						// wins.
						Assembly.Load(fileRefName);
						break;
					}
				}
			}
		}

		private Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
		{
			AssemblyName requestedName = new AssemblyName(args.Name);
			return ResolveAssembly(requestedName);
		}

		/// <summary>
		/// Search order: paths by priority, .dll before .exe, then assemblies already loaded,
		/// ignoring version.
		/// </summary>
		private Assembly ResolveAssembly(AssemblyName requestedName)
		{
			foreach(AssemblyResolverPath rps in _referencePaths)
			{
				if(rps.Match.IsMatch(requestedName.FullName))
				{
					string DllPath = Path.Combine(rps.Path, requestedName.Name + ".dll");
					try
					{
						if(File.Exists(DllPath))
						{
							AssemblyName refName = AssemblyName.GetAssemblyName(DllPath);
							if(DoAssemblyNamesMatch(requestedName, refName, requestedName.Version != null))
							{
								Assembly foundAssembly = Assembly.Load(refName);
								return foundAssembly;
							}
						}
					}
					catch(System.BadImageFormatException)
					{
					}
					DllPath = Path.ChangeExtension(DllPath, ".exe");
					try
					{
						if(File.Exists(DllPath))
						{
							AssemblyName refName = AssemblyName.GetAssemblyName(DllPath);
							if(DoAssemblyNamesMatch(requestedName, refName, requestedName.Version != null))
							{
								Assembly foundAssembly = Assembly.Load(refName);
								return foundAssembly;
							}
						}
					}
					catch(System.BadImageFormatException)
					{ }
				}
			}

			foreach(var asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				AssemblyName asmName = asm.GetName();
				if(DoAssemblyNamesMatch(asmName, requestedName, false))
					return asm;
			}

			// Null lets the runtime report the load failure.
			return null;
		}

		private Assembly CurrentDomain_ReflectionOnlyAssemblyResolve(object sender, ResolveEventArgs args)
		{
			AssemblyName requestedName = new AssemblyName(args.Name);
			foreach(AssemblyResolverPath rp in _referencePaths)
			{
				if(rp.Match.IsMatch(args.Name))
				{
					string DllPath = Path.Combine(rp.Path, requestedName.Name + ".dll");
					try
					{
						if(File.Exists(DllPath))
						{
							if(DoAssemblyNamesMatch(requestedName, AssemblyName.GetAssemblyName(DllPath), false))
							{
								// Reflection-only loads go by path and never check the version.
								return Assembly.ReflectionOnlyLoadFrom(DllPath);
							}
						}
					}
					catch(System.BadImageFormatException)
					{
					}
					DllPath = Path.ChangeExtension(DllPath, ".exe");
					try
					{
						if(File.Exists(DllPath))
						{
							if(DoAssemblyNamesMatch(requestedName, AssemblyName.GetAssemblyName(DllPath), false))
							{
								return Assembly.ReflectionOnlyLoadFrom(DllPath);
							}
						}
					}
					catch(System.BadImageFormatException)
					{ }
				}
			}

			foreach(Assembly asm in AppDomain.CurrentDomain.ReflectionOnlyGetAssemblies())
			{
				AssemblyName asmName = asm.GetName();
				if(DoAssemblyNamesMatch(asmName, requestedName, false))
					return asm;
			}

			// Last resort; this throws if the runtime cannot find the name.
			return Assembly.ReflectionOnlyLoad(args.Name);
		}

		/// <summary>
		/// Unregisters the event handlers.
		/// </summary>
		public void Dispose()
		{
			// Shadow copy settings made in the constructor are left in place.
			AppDomain.CurrentDomain.AssemblyResolve -= CurrentDomain_AssemblyResolve;
			AppDomain.CurrentDomain.ReflectionOnlyAssemblyResolve -= CurrentDomain_ReflectionOnlyAssemblyResolve;
			AppDomain.CurrentDomain.TypeResolve -= CurrentDomain_TypeResolve;
			AppDomain.CurrentDomain.AssemblyLoad -= CurrentDomain_AssemblyLoad;
		}

		/// <summary>
		/// Checks if the <paramref name="matchName"/> <see cref="AssemblyName"/> matches the <paramref name="requestedName"/>.
		/// </summary>
		/// <param name="requestedName">The requested name.</param>
		/// <param name="matchName">The name to check if matches.</param>
		/// <param name="matchVersion">Whether version check should be performed just as an exact match.</param>
		/// <param name="matchMajor"><see cref="Version"/> must match <paramref name="requestedName"/>, retaining the Major version.</param>
		/// <param name="matchMinor">If <paramref name="matchVersion"/> false, then <c>true</c> for checking match Minor <see cref="Version"/> too.</param>
		/// <returns><c>true</c> if match, <c>false</c> otherwise.</returns>
		public bool DoAssemblyNamesMatch(AssemblyName requestedName, AssemblyName matchName, bool matchVersion, bool matchMajor = true, bool matchMinor = false)
		{
			// A null culture on either side, ProcessorArchitecture.None on either side, or a null
			// requested token each act as a wildcard.
			if(requestedName == null)
				throw new ArgumentNullException(nameof(requestedName));
			if(matchName == null)
				throw new ArgumentNullException(nameof(matchName));

			//if not match on name, return false
			if(!requestedName.Name.Equals(matchName.Name, StringComparison.InvariantCultureIgnoreCase))
				return false;

			//if culture and not match, return false
			if(requestedName.CultureInfo != null && matchName.CultureInfo != null && requestedName.CultureInfo.Name != matchName.CultureInfo.Name)
				return false;

			//if processor architecture specified and not match, return false
			if(requestedName.ProcessorArchitecture != ProcessorArchitecture.None && matchName.ProcessorArchitecture != ProcessorArchitecture.None && requestedName.ProcessorArchitecture != matchName.ProcessorArchitecture)
				return false;

			//if public key tokens, and not match, return false
			if(requestedName.GetPublicKeyToken() != null && !IsIdentical(requestedName.GetPublicKeyToken(), matchName.GetPublicKeyToken()))
				return false;

			// if the requested version is specified and does not match,
			// check the matchVersion flag to see if an inexact match
			// is acceptable
			if(matchVersion && matchMajor)
			{
				if(_allowNewer && matchName.Version >= requestedName.Version)
					return true;
				if(requestedName.Version.Major != matchName.Version.Major) return false;
				if(matchMinor && requestedName.Version.Minor != matchName.Version.Minor) return false;
			}
			else if(matchVersion)
			{
				if(_allowNewer && matchName.Version >= requestedName.Version)
					return true;
				if(requestedName.Version != matchName.Version)
					return false;
			}

			return true;
		}

		/// <summary>
		/// Null gives an unlimited remoting lease, so proxies from other AppDomains are not
		/// disconnected when the default lease ends.
		/// </summary>
		public override object InitializeLifetimeService()
		{
			return null;
		}

		private static bool IsIdentical(byte[] array1, byte[] array2)
		{
			// Two null arrays count as identical; exactly one null does not.
			if(array1 != null || array2 != null)
			{
				if(array1 == null || array2 == null)
				{
					return false;
				}

				if(array1.Length != array2.Length)
				{
					return false;
				}

				for(int i = 0; i < array1.Length; i++)
				{
					if(!object.Equals(array1[i], array2[i]))
					{
						return false;
					}
				}
			}

			return true;
		}
	}
}
