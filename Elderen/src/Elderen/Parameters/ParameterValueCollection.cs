/*
 * Keeps parameter values keyed by name and builds them from sequences, arrays or name/value
 * dictionaries. Unlike the base indexer, reading a missing key adds an entry with a null value, so
 * TryGetValue checks Contains first to avoid growing the collection on lookup.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Elderen.Collections.ObjectModel;

namespace Elderen.Parameters{
	[Serializable]
	public class ParameterValueCollection : ObservableStringKeyedCollection<ParameterValue>
	{
		public ParameterValueCollection() : base() { }

		public ParameterValueCollection(IEnumerable<ParameterValue> valueCollection) : base()
		{
			if(valueCollection != null)
			{
				base.AddRange(valueCollection);
			}
		}

		public ParameterValueCollection(IDictionary<string, object> values) : base()
		{
			if(values != null)
			{
				AddRange(values);
			}
		}

		[SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
		new public ParameterValue this[string key]
		{
			get
			{
				// A read of an absent key, such as this["Region"], adds ParameterValue("Region",
				// null) and returns it, so later Contains("Region") is true.
				if(base.Contains(key))
				{
					return base[key];
				}
				else
				{
					var newVal = new ParameterValue(key, null);
					base.Add(newVal);
					return newVal;
				}
			}
			set
			{
				// Removing first lets assignment replace an entry, and assigning null leaves the
				// key removed with nothing added.
				base.Remove(key);
				if(value != null)
				{
					base.Add(value);
				}
			}
		}

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
		public void AddRange(ParameterValue[] values)
		{
			foreach(ParameterValue pv in values)
			{
				base.Add(pv);
			}
		}

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
		public void AddRange(IDictionary<string, object> values)
		{
			foreach(var v in values)
			{
				base.Add(new ParameterValue(v.Key, v.Value));
			}
		}

		public void Add(string parameterName, object value)
		{
			base.Add(new ParameterValue(parameterName, value));
		}

		public void Add(KeyValuePair<string, object> keyValuePair)
		{
			base.Add(new ParameterValue(keyValuePair.Key, keyValuePair.Value)); 
		}

		public bool TryGetValue(string name, out ParameterValue value)
		{
			// Testing Contains before the indexer keeps a failed lookup from adding an empty
			// entry.
			if(!base.Contains(name))
			{
				value = null;
				return false;
			}
			else
			{
				value = this[name];
				return true;
			}
		}
	}
}
