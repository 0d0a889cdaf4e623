// Stand-in for the OData client library: writes a query's lambda as an OData expression, e.g.
// p => p.Type.StartsWith(t) && p.Name == n                 startswith(Type,'t') and Name eq 'n'
// p => p.Drawings.Any(y => y.Id == id)                      Drawings/any(y:y/Id eq 'id')
// p => p.Properties["PnPType"].ToString() == "DWG"          PnPType eq 'DWG'   (a dynamic property of the entry)
// Parts that don't depend on the lambda's parameters (captured values) are evaluated and written as literals.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;

namespace Simple.OData.Client
{
    internal class ODataExpression
    {
        private static readonly Dictionary<ExpressionType, string> s_operators = new Dictionary<ExpressionType, string>
        {
            { ExpressionType.AndAlso, "and" },
            { ExpressionType.Equal, "eq" }, { ExpressionType.NotEqual, "ne" },
        };

        private readonly ParameterExpression m_root;

        private ODataExpression(ParameterExpression root)
        {
            m_root = root;
        }

        public static string Write(LambdaExpression lambda)
        {
            return new ODataExpression(lambda.Parameters[0]).WriteNode(lambda.Body);
        }

        /// <summary>The name of the member that a lambda's body reads, e.g. p => p.Drawings gives "Drawings".</summary>
        public static string MemberName(Expression body)
        {
            while (body is UnaryExpression unary)
            {
                body = unary.Operand;
            }
            if (body is MemberExpression member)
            {
                return member.Member.Name;
            }
            throw new NotSupportedException("Not a member: " + body);
        }

        public static string Literal(object value)
        {
            switch (value)
            {
                case null:
                    return "null";
                case string text:
                    return "'" + text.Replace("'", "''") + "'";
                default:
                    return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }

        private string WriteNode(Expression node)
        {
            if (!UsesParameter(node))
            {
                return Literal(Expression.Lambda(node).Compile().DynamicInvoke());
            }
            switch (node)
            {
                case UnaryExpression unary:
                    return WriteNode(unary.Operand);
                case BinaryExpression binary when s_operators.ContainsKey(binary.NodeType):
                    return WriteNode(binary.Left) + " " + s_operators[binary.NodeType] + " " + WriteNode(binary.Right);
                case MemberExpression member:
                    return Path(member.Expression, member.Member.Name);
                case ParameterExpression parameter:
                    return parameter.Name;
                case MethodCallExpression call:
                    return WriteCall(call);
            }
            throw new NotSupportedException("Not an OData expression: " + node);
        }

        private string WriteCall(MethodCallExpression call)
        {
            switch (call.Method.Name)
            {
                case "ToString" when call.Object != null:
                    return WriteNode(call.Object);
                case "get_Item" when call.Object != null:
                    // A dynamic property of the entry: the dictionary that holds it stands for the entry itself.
                    var owner = call.Object is MemberExpression bag ? bag.Expression : call.Object;
                    return Path(owner, (string)Expression.Lambda(call.Arguments[0]).Compile().DynamicInvoke());
                case "StartsWith" when call.Object != null:
                    return "startswith(" + WriteNode(call.Object) + "," + WriteNode(call.Arguments[0]) + ")";
                case "Any" when call.Arguments.Count == 2:
                    var lambda = (LambdaExpression)call.Arguments[1];
                    return WriteNode(call.Arguments[0]) + "/any(" + lambda.Parameters[0].Name + ":" + WriteNode(lambda.Body) + ")";
            }
            throw new NotSupportedException("Not an OData function: " + call.Method);
        }

        /// <summary>A member path: the root parameter's members are written bare, a lambda variable's after its name.</summary>
        private string Path(Expression owner, string name)
        {
            while (owner is UnaryExpression unary)
            {
                owner = unary.Operand;
            }
            if (owner == m_root)
            {
                return name;
            }
            return WriteNode(owner) + "/" + name;
        }

        private static bool UsesParameter(Expression node)
        {
            var finder = new ParameterFinder();
            finder.Visit(node);
            return finder.Found;
        }

        private class ParameterFinder : ExpressionVisitor
        {
            public bool Found { get; private set; }

            protected override Expression VisitParameter(ParameterExpression node)
            {
                Found = true;
                return node;
            }
        }
    }
}
