using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Elderen.Parameters{
	/// <summary>
	/// Extensions for Elderen Parameter Models
	/// </summary>
	public static class ParameterExtensions
	{

		#region Aggregation

		/// <summary>
		/// Applies value changes to the destination collection.
		/// </summary>
		/// <param name="applyToParameters">List of parameters to apply changes to</param>
		/// <param name="values">Source collection</param>
		public static void	ApplyParameterValues(this IList<ParameterValue> applyToParameters, IEnumerable<ParameterValue> values)
		{
			// For each destination entry, the first source entry with the same name supplies the
			// value; names are compared case-sensitively and destination entries with no match
			// keep their value.
			foreach(var parameter in applyToParameters)
			{
				// Scans the whole source once per destination entry, so cost grows with the
				// product of both sizes.
				var newValueForParameter = values.FirstOrDefault(p => p.Name.Equals(parameter.Name));
				if(newValueForParameter != null)
				{
					parameter.Value = newValueForParameter.Value;
				}
			}
		}

		/// <summary>
		/// Agregates the additional collection into the destination collection. 
		/// Changed ParameterValues will be overwritten, unchanged values will remain, 
		/// and any value that doesn't exist in the destination will be added.
		/// </summary>
		/// <param name="parameterValues">Destination to aggregate in to</param>
		/// <param name="additionalParameterValues">The additional collection to use to supplement the ParameterValues</param>
		public static void	AggregateParameters(this IList<ParameterValue> parameterValues, IEnumerable<ParameterValue> additionalParameterValues)
		{
			if(parameterValues == null || additionalParameterValues == null)
				return;

			// Source entries not found by name are added as the same instances, so later changes
			// to them show up in both collections.
			foreach(var newParam in additionalParameterValues)
			{
				var existingValueForParameter = parameterValues.FirstOrDefault(p => p.Name.Equals(newParam.Name));
				if(existingValueForParameter != null)
				{
					existingValueForParameter.Value = newParam.Value;
				}
				else
				{
					parameterValues.Add(newParam);
				}
			}
		}


		/// <summary>
		/// Agregates the additional collection into the destination collection. 
		/// Changed ParameterValues will be overwritten, unchanged values will remain, 
		/// and any value that doesn't exist in the destination will be added.
		/// </summary>
		/// <param name="parameterValues">Destination to aggregate in to</param>
		/// <param name="additionalParameters">The additional collection to use to supplement the ParameterValues</param>
		/// <param name="additionalParameterValues">The additional collection to use to supplement the ParameterValues</param>
		public static void	AggregateParameters(this IList<ParameterValue> parameterValues, IEnumerable<Parameter> additionalParameters, IEnumerable<ParameterValue> additionalParameterValues)
		{
			if(parameterValues == null || additionalParameters == null)
				return;

			// Only names listed in additionalParameters are considered; a value with no matching
			// Parameter is ignored, and a name with no value adds nothing.
			foreach(var param in additionalParameters)
			{
				var localParameter = param;
				ParameterValue newParameterVal = null;
				if(additionalParameterValues != null)
				{
					newParameterVal = additionalParameterValues.FirstOrDefault(pv => pv.Name.Equals(localParameter.Name));
				}
				var existingValueForParameter = parameterValues.FirstOrDefault(p => p.Name.Equals(localParameter.Name));
				if(existingValueForParameter != null)
				{
					if(newParameterVal != null)
					{
						existingValueForParameter.Value = newParameterVal.Value;
					}
				}
				else if(newParameterVal != null)
				{
					// A new ParameterValue is built here, so the destination never shares
					// instances with additionalParameterValues.
					parameterValues.Add(new ParameterValue(param.Name, newParameterVal.Value));
				}
			}
		}
		#endregion Aggregation

		#region Visible/Hidden

		/// <summary>
		/// Gets the count of visible (or visible *and* hidden) parameters.
		/// </summary>
		/// <param name="parameters">Source parameter collection</param>
		/// <param name="includeHidden">If true, include hidden parameters in the count.</param>
		/// <returns>Number of visible/hidden parameters found.</returns>
		public static int GetVisibleParameterCount(this IEnumerable<IParameter> parameters, bool includeHidden = false)
		{
			return parameters.GetVisibleParameters(includeHidden).Count;
		}

		/// <summary>
		/// Gets only the visible (or visible *and* hidden) parameters.
		/// </summary>
		/// <param name="parameters">Source parameter collection</param>
		/// <param name="includeHidden">If true, include hidden parameters in the output.</param>
		/// <returns></returns>
		public static IList<IParameter> GetVisibleParameters(this IEnumerable<IParameter> parameters, bool includeHidden = false)
		{
			if(parameters == null)
				return new List<IParameter>(0);
			// Resource id parameters and the auto-refresh parameter are always excluded, even when
			// includeHidden is true.
			return parameters.Where(p => (p.Visible || includeHidden) && !ParameterRenaming.IsResourceId(p.Name) && !p.Name.Equals("_ParameterAutoRefresh")).ToList();
		}
		#endregion Visible/Hidden

		/// <summary>
		/// Sets to null every value that is an empty enumerable; strings are enumerable, so an
		/// empty string also becomes null.
		/// </summary>
		public static void CleanParameterValues(this IList<ParameterValue> parameterValues)
		{
			if(parameterValues == null)
				return;
			foreach(var param in parameterValues)
			{
				if(param.Value == null)
					continue;
				IEnumerable array = param.Value as IEnumerable;
				// Only the first element is asked for, so a one-shot enumerable value loses that
				// element.
				if(array != null && !array.GetEnumerator().MoveNext())
				{
					param.Value = null;
				}
			}
		}

		/// <summary>
		/// Returns false both when the key is missing and when the stored value is not a T; a null
		/// value gives true with default(T) for reference and nullable types.
		/// </summary>
		public static bool TryGetParameterValue<T>(this ParameterValueCollection parameterValues, string key, out T value)
		{
			value = default(T);
			if(parameterValues == null || !parameterValues.Contains(key))
				return false;

			object tempValue = parameterValues[key].Value;

            // Reference comparison against default(T) lets a null value through; for a value type,
            // default(T) is boxed fresh and never equals tempValue, so the type check decides.
            if (tempValue != (object)default(T) && !(tempValue is T))
                return false;
            value = (T)tempValue;
			return true;
		}

		public static void RemoveParameterValue(this ParameterValueCollection collection, string key)
		{
			if(collection == null)
				return;

			if(collection.Contains(key))
				collection.Remove(key);
		}

		public static void SetParameterValue(this ParameterValueCollection collection, string key, object value)
		{
			if(collection == null)
				throw new ArgumentNullException("collection");

			// Replaces any existing entry with a new ParameterValue whose name matches the key.
			collection[key] = new ParameterValue(key, value);
		}
	}
}
