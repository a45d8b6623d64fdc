/*
 * Base for handlers that turn rights into an expression filter over a resource type. Parse calls
 * the subclass's ParseExpression and wraps a non-null result in an ExprDataAuthorization. A null
 * expression yields null rather than an authorization with an empty expression. Subclasses can
 * merge several filters with Combine, which joins them with the factory chosen at construction:
 * Expression.OrElse by default, or when null is passed.
 */
namespace Rhythm.Security.AccessControl
{
    using System;
    using System.Collections.Generic;
    using System.Linq.Expressions;
    using Rhythm.Linq;
    using Rhythm.ExceptionHandling;

    public abstract class ExprDataAuthorizationHandler<TResourceConstraint, TRights>
        : AuthorizationHandlerBase<TResourceConstraint, ExprDataAuthorization, TRights>
    {
        Func<Expression, Expression, BinaryExpression> combineBy;
        protected abstract Expression<Func<TResource, bool>> ParseExpression<TResource>(
            AuthorizationContext<ExprDataAuthorization> context, TRights rights)
            where TResource : TResourceConstraint;

        public ExprDataAuthorizationHandler(){
            this.combineBy = Expression.OrElse;
        }

        public ExprDataAuthorizationHandler(Func<Expression, Expression, BinaryExpression> combineBy){
            this.combineBy = combineBy ?? Expression.OrElse;
        }
        protected override ExprDataAuthorization Parse<TResource>(AuthorizationContext<ExprDataAuthorization> context, TRights rights)
        {
            var expr = ParseExpression<TResource>(context, rights);
            if(expr != null)
            {
                return new ExprDataAuthorization{
                    Expression = expr
                };
            }
            return null;
        }
        protected Expression<Func<TResource, bool>> Combine<TResource>(IEnumerable<Expression<Func<TResource, bool>>> exprs){
            return ExpressionUtility.Combine(combineBy, exprs);
        }
    }
}
