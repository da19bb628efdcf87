using System.Runtime.Serialization;

namespace Elderen.Collections.Generic
{
  /// <summary>Node of a tree whose nodes are of the derived type T</summary>
  /// <typeparam name="T">Node type</typeparam>
  [DataContract(Namespace = "http://schemas.elderen.com/Collections/Generic")]
  public class ComplexTreeNode<T> where T : ComplexTreeNode<T>
  {
    private ComplexTreeNodeList<T> _children;

    public ComplexTreeNode() {}

    public T Parent { get; set; }

    /// <summary>
    /// Nodes added through the list get this node as their Parent.
    /// </summary>
    [DataMember]
    public ComplexTreeNodeList<T> Children
    {
      get { return _children ?? (_children = new ComplexTreeNodeList<T>(this)); }
      private set { _children = value; }
    }
  }
}
