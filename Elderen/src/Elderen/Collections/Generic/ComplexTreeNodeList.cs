/*
 * Holds a tree node's children as an observable collection; adding a child through Add(T) sets
 * that child's Parent to the list's Parent.
 */
using System;

namespace Elderen.Collections.Generic
{
    [Serializable]
    public class ComplexTreeNodeList<T>: System.Collections.ObjectModel.ObservableCollection<ComplexTreeNode<T>> 
            where T: ComplexTreeNode<T>
    {
        public T Parent;

        public ComplexTreeNodeList() { }
        /// <summary>
        /// The cast throws if the given node is not a T.
        /// </summary>
        public ComplexTreeNodeList(ComplexTreeNode<T> Parent) { this.Parent = (T)Parent; }


        public T Add(T Node)
        {
            // Only this overload sets Parent; the inherited insertion methods leave it unchanged.
            base.Add(Node); Node.Parent = Parent; return Node;
        }
        public override String ToString()
        {
            return "Count=" + Count.ToString();
        }
    }
}
