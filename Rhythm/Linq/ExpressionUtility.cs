/*
 * Helpers that read values and property paths out of LINQ expression trees and build new trees
 * from existing ones. GetValue evaluates a parameterless expression, reading constants and
 * captured fields directly and compiling only when nothing else applies. The path and property
 * readers first peel off conversions, quotes and lambdas with Strip, then walk the member
 * accesses. Combine merges predicates by rewriting each one's parameter to the first one's through
 * ParameterReplacer. NullSafeEvalWrap rewrites member chains through NullSafeVisitor so that a
 * null link yields a default value instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace Rhythm.Linq
{
    public static class ExpressionUtility
    {
        /// <summary>
        /// Evaluates an expression that needs no parameter, such as a captured variable.
        /// </summary>
        public static object GetValue(Expression expression)
        {
            if (expression == null)
            {
                return null;
            }
            switch (expression)
            {
                case ConstantExpression constant:
                    return constant.Value;
                // A quoted lambda is returned as the lambda expression itself, not evaluated.
                case UnaryExpression unary when unary.NodeType == ExpressionType.Quote:
                    return unary.Operand;
                // A captured variable such as x in m => m.Id == x is a field read on a constant
                // closure object, and a static member has no target, so both are read by
                // reflection without compiling anything.
                case MemberExpression member when member.Expression == null || member.Expression is ConstantExpression:
                    var target = member.Expression == null ? null : ((ConstantExpression)member.Expression).Value;
                    if (member.Member is FieldInfo field)
                    {
                        return field.GetValue(target);
                    }
                    if (member.Member is PropertyInfo property)
                    {
                        return property.GetValue(target);
                    }
                    // A member that is neither a field nor a property falls through to
                    // compilation.
                    break;
            }
            // Anything else is boxed to object and compiled; Compile(true) asks for an interpreted
            // delegate rather than generated code.
            return Expression.Lambda<Func<object>>(Expression.Convert(expression, typeof(object))).Compile(true)();
        }

        /// <summary>
        /// The property path of a member access on the lambda's parameter, e.g. m => m.Parent.Name
        /// gives "Parent.Name".
        /// </summary>
        public static string ContactModelPropertyVistHierarchyExpression(this Expression expression, Type modelType = null)
        {
            var names = new List<string>();
            var e = Strip(expression);
            // Names are met outermost first: for m => m.Parent.Name the loop collects Name, then
            // Parent, and the reverse below yields Parent.Name.
            while (e is MemberExpression member)
            {
                names.Add(member.Member.Name);
                e = Strip(member.Expression);
            }
            // The walk must end at the lambda parameter or at null (a static member); a method
            // call or any other node there is rejected. m => m alone yields the empty string.
            if (e != null && !(e is ParameterExpression))
            {
                throw new NotSupportedException("Not a property path of the model: " + expression);
            }
            names.Reverse();
            return string.Join(".", names);
        }

        public static PropertyInfo PropertyOf(LambdaExpression expression)
        {
            return expression.GetProperty();
        }

        /// <summary>
        /// The property the lambda's body reads, e.g. the Name of m => m.Parent.Name.
        /// </summary>
        public static PropertyInfo GetProperty(this LambdaExpression expression)
        {
            // Strip removes the lambda and any boxing Convert, so m => (object)m.Age still yields
            // Age.
            if (Strip(expression.Body) is MemberExpression member && member.Member is PropertyInfo property)
            {
                return property;
            }
            throw new ArgumentException("The expression does not read a property: " + expression, nameof(expression));
        }

        /// <summary>
        /// Joins the predicates with the operator over one shared parameter; null when there is
        /// none.
        /// </summary>
        public static LambdaExpression Combine(Func<Expression, Expression, BinaryExpression> combineBy, LambdaExpression[] expressions)
        {
            if (expressions == null || expressions.Length == 0)
            {
                return null;
            }
            var first = expressions[0];
            // The first lambda's parameter and delegate type are kept; each later body has its own
            // first parameter swapped for it, so the result takes one parameter.
            var parameter = first.Parameters[0];
            Expression body = first.Body;
            // The fold nests to the left: predicates a, b, c give (a op b) op c.
            for (int i = 1; i < expressions.Length; i++)
            {
                var next = new ParameterReplacer(expressions[i].Parameters[0], parameter).Visit(expressions[i].Body);
                body = combineBy(body, next);
            }
            return Expression.Lambda(first.Type, body, parameter);
        }

        public static Expression<Func<T, bool>> Combine<T>(Func<Expression, Expression, BinaryExpression> combineBy, IEnumerable<Expression<Func<T, bool>>> expressions)
        {
            // A null sequence passes null on and so returns null; the cast holds because the
            // result keeps the first lambda's delegate type.
            return (Expression<Func<T, bool>>)Combine(combineBy, expressions?.Cast<LambdaExpression>().ToArray());
        }

        /// <summary>
        /// Rewrites m => m.A.B so that a null step gives default(TProperty) instead of throwing.
        /// </summary>
        public static Expression<Func<TModel, TProperty>> NullSafeEvalWrap<TModel, TProperty>(Expression<Func<TModel, TProperty>> expression)
        {
            var body = new NullSafeVisitor().Visit(expression.Body);
            // Expression.Lambda<Func<TModel, TProperty>> needs a body that fits TProperty, so a
            // differing type is converted explicitly.
            if (body.Type != typeof(TProperty))
            {
                body = Expression.Convert(body, typeof(TProperty));
            }
            return Expression.Lambda<Func<TModel, TProperty>>(body, expression.Parameters);
        }

        private static Expression Strip(Expression e)
        {
            // Unwraps repeatedly, so a Quote around a lambda whose body is a Convert is peeled in
            // one call.
            while (e != null && (e.NodeType == ExpressionType.Convert || e.NodeType == ExpressionType.ConvertChecked || e.NodeType == ExpressionType.Quote || e is LambdaExpression))
            {
                e = e is LambdaExpression lambda ? lambda.Body : ((UnaryExpression)e).Operand;
            }
            return e;
        }

        private class ParameterReplacer : ExpressionVisitor
        {
            private readonly ParameterExpression from;
            private readonly ParameterExpression to;

            public ParameterReplacer(ParameterExpression from, ParameterExpression to)
            {
                this.from = from;
                this.to = to;
            }

            protected override Expression VisitParameter(ParameterExpression node)
            {
                // Matches by reference, so only that exact parameter object is replaced; any other
                // parameter, such as an inner lambda's, stays.
                return node == from ? to : base.VisitParameter(node);
            }
        }

        private class NullSafeVisitor : ExpressionVisitor
        {
            protected override Expression VisitMember(MemberExpression node)
            {
                // A static member has no receiver that could be null, so it is left as is.
                if (node.Expression == null)
                {
                    return node;
                }
                // The receiver is visited first, so every earlier step of the chain gets its own
                // guard, the parameter included: m => m.Parent.Name yields null when m.Parent is
                // null and also when m is null.
                var inner = Visit(node.Expression);
                var access = node.Update(inner);
                // A non-nullable value type cannot be null, so this access needs no guard.
                if (inner.Type.IsValueType && Nullable.GetUnderlyingType(inner.Type) == null)
                {
                    return access;
                }
                // The receiver goes into a temporary so it is evaluated once; when it is null the
                // block yields the default of the member's type, e.g. 0 for an int member,
                // otherwise the member is read from the temporary.
                var temp = Expression.Variable(inner.Type);
                var resultType = access.Type;
                return Expression.Block(resultType, new[] { temp },
                    Expression.Assign(temp, inner),
                    Expression.Condition(
                        Expression.Equal(temp, Expression.Constant(null, inner.Type)),
                        Expression.Default(resultType),
                        node.Update(temp)));
            }
        }
    }
}
