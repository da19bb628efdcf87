using System.Runtime.Serialization;

namespace Elderen.Collections.Generic
{
  /// <summary>Generic tree implementation supporting multiple child nodes</summary>
  /// <typeparam name="T">Subtree type</typeparam>
  [DataContract(Namespace = "http://schemas.elderen.com/Collections/Generic")]
  public class ComplexTree<T> : ComplexTreeNode<T> where T : ComplexTreeNode<T>
  {
    /// <summary>
    /// Shares ComplexSubtree's self-referencing constraint on T.
    /// </summary>
    public ComplexTree() {}
  }
}
