/*
 * Merges data-authorization filters into one ExprDataAuthorization. Each filter wraps a lambda
 * expression, and the lambdas are joined with a binary-expression factory through
 * ExpressionUtility.Combine. The factory is fixed at construction, is Expression.OrElse when none
 * or null is given, and is used by both Combine overloads.
 */
namespace Rhythm.Security.AccessControl{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using Rhythm.Linq;
    using Rhythm.Security.AccessControl;
    using Rhythm.ExceptionHandling;

    public class ExprDataAuthorizationCombiner : CombinerBase<ExprDataAuthorization>
    {
        Func<Expression, Expression, BinaryExpression> combineBy;
        public ExprDataAuthorizationCombiner(){
            this.combineBy = Expression.OrElse;
        }

        public ExprDataAuthorizationCombiner(Func<Expression, Expression, BinaryExpression> combineBy){
            this.combineBy = combineBy ?? Expression.OrElse;
        }

        public override ExprDataAuthorization Combine(IEnumerable<ExprDataAuthorization> collection)
        {
            if(collection == null){
                throw new ArgumentNullException(nameof(collection));
            }
            // Null items and items without an expression are dropped first. Each remaining
            // Expression must be a LambdaExpression, or the cast throws InvalidCastException.
            var expr = ExpressionUtility.Combine( combineBy,
                collection.Where(i => i != null && i.Expression != null)
                    .Select(i => (LambdaExpression)i.Expression)
                    .ToArray());

            return new ExprDataAuthorization(){
                Expression = expr
            };
        }

        public override ExprDataAuthorization Combine(ExprDataAuthorization obj1, ExprDataAuthorization obj2){
            if(obj1 == null) {
                throw new ArgumentNullException(nameof(obj1));
            }
            if(obj2 == null) {
                throw new ArgumentNullException(nameof(obj2));
            }

            // The casts come before the null checks, and a null casts to null. So when one side
            // has no expression, the other side comes back wrapped in a new object. If both sides
            // are missing, the result has a null Expression.
            var expr1 = (LambdaExpression)obj1.Expression;
            var expr2 = (LambdaExpression)obj2.Expression;
            if(expr1 == null){
                return new ExprDataAuthorization{
                    Expression = expr2
                };
            }
            if(expr2 == null){
                return new ExprDataAuthorization{
                    Expression = expr1
                };
            }
            var exprRes = new ExprDataAuthorization();

            // Only reached when both sides have an expression, so the two lambdas are joined with
            // the same factory the collection overload uses.
            exprRes.Expression = ExpressionUtility.Combine( 
                combineBy, new[]{ expr1, expr2 });

            return exprRes;
        }
    }
}
