using System.Collections.Generic;

namespace Elderen.Collections.Generic
{
    /// <summary>Node of a tree supporting multiple child nodes</summary>
    /// <typeparam name="T">Subtree type</typeparam>
    public class SimpleTreeNode<T>
    {
        private readonly List<T> _children = new List<T>();

        public T Parent { get; set; }

        public List<T> Children { get { return _children; } }
    }
}
