// Stand-in for Windows PowerShell's System.Management.Automation (not the real thing): the wrapper
// PowerShell.Invoke returns its output in. Its properties are the base object's public instance
// properties; there are no adapted or extended members.

using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace System.Management.Automation
{
	public class PSObject
	{
		private PSMemberInfoCollection<PSPropertyInfo> _properties;

		internal PSObject(object obj)
		{
			BaseObject = obj ?? throw new ArgumentNullException(nameof(obj));
		}

		public object BaseObject { get; }

		public PSMemberInfoCollection<PSPropertyInfo> Properties
		{
			get
			{
				return _properties ?? (_properties = new PSMemberInfoCollection<PSPropertyInfo>(BaseObject.GetType()
					.GetProperties(BindingFlags.Public | BindingFlags.Instance)
					.Where(p => p.CanRead && p.GetIndexParameters().Length == 0)
					.Select(p => new PSPropertyInfo(p, BaseObject))));
			}
		}

		public override string ToString() => BaseObject.ToString();

		internal static PSObject AsPSObject(object obj) => obj == null ? null : obj as PSObject ?? new PSObject(obj);
	}

	public abstract class PSMemberInfo
	{
		internal PSMemberInfo(string name)
		{
			Name = name;
		}

		public string Name { get; }
	}

	public class PSPropertyInfo : PSMemberInfo
	{
		private readonly PropertyInfo _property;
		private readonly object _target;

		internal PSPropertyInfo(PropertyInfo property, object target)
			: base(property.Name)
		{
			_property = property;
			_target = target;
		}

		/// <summary>Read from the base object each time.</summary>
		public object Value
		{
			get
			{
				try
				{
					return _property.GetValue(_target, null);
				}
				catch (TargetInvocationException ex) when (ex.InnerException != null)
				{
					ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
					throw;
				}
			}
		}
	}

	public class PSMemberInfoCollection<T> : IEnumerable<T>
		where T : PSMemberInfo
	{
		private readonly List<T> _members;

		internal PSMemberInfoCollection(IEnumerable<T> members)
		{
			_members = members.ToList();
		}

		/// <summary>The member with this name (case-insensitive), or null when there is none.</summary>
		public T this[string name]
		{
			get { return _members.FirstOrDefault(m => string.Equals(m.Name, name, StringComparison.OrdinalIgnoreCase)); }
		}

		public IEnumerator<T> GetEnumerator() => _members.GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}
}
