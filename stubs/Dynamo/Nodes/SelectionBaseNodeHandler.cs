// Stand-in for the visual programming engine's host nodes: picking on a selection node of any element type.
using System.Reflection;
using Dynamo.Graph.Nodes;

namespace Dynamo.Nodes
{
    public class SelectionBaseNodeHandler
    {
        private readonly NodeModel m_node;

        private SelectionBaseNodeHandler(NodeModel node)
        {
            m_node = node;
        }

        /// <summary>A handler of a selection node; null for any other node.</summary>
        public static SelectionBaseNodeHandler Cast(NodeModel node)
        {
            for (var type = node?.GetType(); type != null; type = type.BaseType)
            {
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(ElementSelection<>))
                {
                    return new SelectionBaseNodeHandler(node);
                }
            }
            return null;
        }

        public void Select(object parameter)
        {
            try
            {
                m_node.GetType().GetMethod("Select").Invoke(m_node, new[] { parameter });
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }
    }
}
