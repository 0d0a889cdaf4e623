// Stand-in for the viewer core library: a node of a tree, with its data and its children in order.
using System.Collections.Generic;

namespace LightboxCore.Model
{
    public class TreeNode<T>
    {
        public TreeNode(T data) { Data = data; }

        public T Data { get; }
        public List<TreeNode<T>> Children { get; } = new List<TreeNode<T>>();
    }
}
