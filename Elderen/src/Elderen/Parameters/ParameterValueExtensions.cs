/*
 * Flattens parameter values into string-keyed dictionaries or a Hashtable, copying name and value
 * pairs in enumeration order. A null source gives an empty result.
 */
using System.Collections;
using System.Collections.Generic;

namespace Elderen.Parameters{
	public static class ParameterValueExtensions
	{
		public static Dictionary<string, string> ToStringDictionary(this IEnumerable<ParameterValue> _this)
		{
			var returnDict = new Dictionary<string, string>();
			if(_this != null)
			{
				foreach(ParameterValue p in _this)
				{
					// A null Value is stored as a null string rather than "null", and a repeated
					// name makes Dictionary.Add throw.
					returnDict.Add(p.Name, p.Value == null ? null : p.Value.ToString());
				}
			}
			return returnDict;
		}

		public static Hashtable ToHashtable(this IEnumerable<ParameterValue> _this)
		{
			var returnTable = new Hashtable();
			if(_this != null)
			{
				foreach(ParameterValue p in _this)
				{
					// Hashtable.Add also throws on a repeated name, so names must be distinct.
					returnTable.Add(p.Name, p.Value);
				}
			}
			return returnTable;
		}


		public static Dictionary<string, object> ToValueDictionary(this ParameterValueCollection _this)
		{
			var returnDict = new Dictionary<string, object>();
			if(_this != null)
			{
				foreach(ParameterValue p in _this)
				{
					returnDict.Add(p.Name, p.Value);
				}
			}
			return returnDict;
		}
	}
}
