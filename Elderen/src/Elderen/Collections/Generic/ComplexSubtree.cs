/*
 * Declares a data-contract generic subtree node that adds only a parameterless constructor to
 * ComplexTreeNode<T>.
 */
using System.Runtime.Serialization;

namespace Elderen.Collections.Generic
{
  [DataContract(Namespace = "http://schemas.elderen.com/Collections/Generic")]
  public class ComplexSubtree<T> : ComplexTreeNode<T> where T : ComplexTreeNode<T>
  {
    public ComplexSubtree() {}
  }
}
