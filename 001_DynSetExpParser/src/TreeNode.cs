//define the struct of variable for binary tree
namespace DynSetExpParser
{
    /// <summary>
    /// 二叉树结构
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class TreeNode<T>
    {
        public T Data;
        public TreeNode<T> LChild;
        public TreeNode<T> RChild;
        public TreeNode<T> uParent;
    }
}
