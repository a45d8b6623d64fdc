/*
 * Folds each parameter-free sub-expression of a tree into a constant, so values such as captured
 * locals reach the query as plain values. Visitor walks the tree from the top and, at each node,
 * asks ParameterFinder whether the subtree touches any parameter.
 */
using System.Linq.Expressions;
using Rhythm.Linq;

namespace Rhythm.Data.Linq
{
    /// <summary>
    /// Replaces every sub-expression that uses no parameter (such as a captured variable) with
    /// its value, in place of NHibernate's former Evaluator.PartialEval.
    /// </summary>
    internal static class PartialEvaluator
    {
        public static Expression PartialEval(Expression expression)
        {
            return new Visitor().Visit(expression);
        }

        private class Visitor : ExpressionVisitor
        {
            public override Expression Visit(Expression node)
            {
                // Lambdas and quotes are never folded, even without parameters, but their bodies
                // are still visited, so a Queryable argument stays a quoted lambda.
                if (node == null || node is ConstantExpression || node is ParameterExpression
                    || node is LambdaExpression || node.NodeType == ExpressionType.Quote || UsesParameter(node))
                {
                    return base.Visit(node);
                }
                // The constant keeps node.Type so its parent stays well typed. For example, a
                // captured int field holding 5 becomes Constant(5, typeof(int)).
                return Expression.Constant(ExpressionUtility.GetValue(node), node.Type);
            }

            private static bool UsesParameter(Expression node)
            {
                var finder = new ParameterFinder();
                finder.Visit(node);
                return finder.Found;
            }
        }

        private class ParameterFinder : ExpressionVisitor
        {
            public bool Found;

            /// <summary>
            /// Any parameter counts, even an inner lambda's own. In list.Any(i =&gt; i &gt; 0), the
            /// call is kept whole while the captured list is folded.
            /// </summary>
            protected override Expression VisitParameter(ParameterExpression node)
            {
                Found = true;
                return node;
            }
        }
    }
}
