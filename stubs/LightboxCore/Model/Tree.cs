// Stand-in for the viewer core library: a tree with one root.
namespace LightboxCore.Model
{
    public class Tree<T>
    {
        public Tree(TreeNode<T> root) { Root = root; }

        public TreeNode<T> Root { get; }
    }
}
