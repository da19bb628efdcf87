using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using CommonServiceLocator;

using Elderen.Collections.ObjectModel;

namespace Elderen.Parameters{
	/// <summary>Collection of parameters</summary>
	[Serializable]
	public class ParameterCollection : ObservableStringKeyedCollection<Parameter>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ParameterCollection"/> class.
		/// </summary>
		public ParameterCollection() { }

		/// <summary>
		/// Initializes a new instance of the <see cref="ParameterCollection"/> class.
		/// </summary>
		/// <param name="parameters">Starting set of parameters</param>
		public ParameterCollection(IEnumerable<Parameter> parameters)
		{
			// An empty starting set adds nothing and leaves an empty collection.
			base.AddRange(parameters);
		}
	}
}
