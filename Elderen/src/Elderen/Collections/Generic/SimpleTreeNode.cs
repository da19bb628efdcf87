namespace Elderen.Collections.Generic
{
    /// <summary>Generic subtree implementation supporting multiple child nodes</summary>
    /// <typeparam name="T">Subtree type</typeparam>
    public class SimpleSubtree<T>: SimpleTreeNode<T>
    {
        /// <summary>
        /// Adds no members to SimpleTreeNode&lt;T&gt;; only the type differs.
        /// </summary>
        public SimpleSubtree() { }
    }

    /// <summary>Generic tree implementation supporting multiple child nodes</summary>
    /// <typeparam name="T">Subtree type</typeparam>
    public class SimpleTree<T>: SimpleTreeNode<T>
    {
        /// <summary>
        /// Likewise adds nothing to SimpleTreeNode&lt;T&gt;.
        /// </summary>
        public SimpleTree() { }
    }
}
