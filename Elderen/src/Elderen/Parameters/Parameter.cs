/*
 * Describes a parameter as a set of settable properties keyed by Name. Clone starts a new
 * VisitedGraph, and DeepClone copies this instance into a fresh Parameter through the DeepClone
 * extension, passing that graph along.
 */
using System;
using Elderen.Extensions;

namespace Elderen.Parameters
{
	/// <summary>A parameter definition: the variable, its prompt and how it is shown</summary>
	[Serializable]
	public class Parameter : IParameter
	{
		public string Name { get; set; }
		public string Prompt { get; set; }
		public Type DataType { get; set; }
		public bool Nullable { get; set; }
		public bool Visible { get; set; }
		public int DisplayOrder { get; set; }
		public string DisplayGroup { get; set; }
		public object DefaultValue { get; set; }
		public object TestValue { get; set; }
		public MetadataValueCollection Metadata { get; set; }

		public string Key { get { return Name; } }

		public object Clone()
		{
			// Each top-level clone gets its own graph; nested clones should call
			// DeepClone(VisitedGraph) to share the caller's graph instead.
			return DeepClone(new VisitedGraph());
		}

		public object DeepClone(VisitedGraph objectGraph)
		{
			return this.DeepClone(new Parameter(), objectGraph);
		}
	}
}
