/*
 * Walks a LINQ expression tree and writes an HQL where-clause. Every value becomes a positional ?
 * placeholder, and the values are collected in the same order into Patameters. Ordering, skip and
 * take found in a Queryable chain are exposed as separate properties rather than written into the
 * clause. A state field tells VisitMember whether a member sits on the left of a comparison, where
 * it becomes a property path, or on the right, where it becomes a value. Call Translate before
 * reading WhereClause or Patameters.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.Linq.Expressions;
using Rhythm.Linq;

namespace Rhythm.Data.Linq
{
    public class ExpressionToHqlTranslator : ExpressionVisitor
    {

        /// <summary>
        /// Position of the node being visited relative to the nearest comparison; VisitMember reads
        /// it to choose between writing a property path and adding a parameter.
        /// </summary>
        enum State
        {
            None,
            Left,
            Right,
            Binary
        }
        /// <summary>
        /// Visit(node, st) sets this around one operand and resets it to None afterwards, so a
        /// member reached outside an operand throws NotSupportedException.
        /// </summary>
        State state = State.None;
        StringBuilder sb;

        /// <summary>
        /// Grows with each OrderBy or ThenBy, for example "Name ASC, Age DESC". Translate does not
        /// reset it, so reusing one instance appends to the earlier ordering.
        /// </summary>
        private string _orderBy = "";
        private int? _skip;
        private int? _take;

        public int? Skip { get { return _skip; } }
        public int? Take { get { return _take; } }
        public string OrderBy { get { return _orderBy; } }
        public string WhereClause { get { return _whereClause; } }

        private string _whereClause = "";
        /// <summary>
        /// Values for the ? placeholders, in the order they appear in the clause; Translate starts
        /// a new list on each call.
        /// </summary>
        private List<object> patameters;
        public List<object> Patameters
        {
            get { return patameters; }
            set { patameters = value; }
        }
        private string prefix;
        public ExpressionToHqlTranslator(string prefix = null)
        {

            // A prefix such as "x" is stored as "x." and written before property paths; null or
            // empty means bare paths.
            this.prefix = string.IsNullOrEmpty(prefix) ? null : prefix + ".";
        }
        /// <summary>
        /// Clears the buffer and parameter list, visits the tree, then keeps the text as
        /// WhereClause. For x =&gt; x.Age &gt; 18 with prefix "x", the clause is "(x." plus the
        /// path ExpressionUtility builds for Age, then " &gt; ?)", and Patameters holds 18.
        /// </summary>
        public string Translate(Expression expression)
        {
            sb = new StringBuilder();
            patameters = new List<object>();
            try
            {
                this.Visit(expression);
            }
            catch (Exception ex)
            {
                // Any failure during the visit is rethrown as ArgumentException that quotes the
                // expression and keeps the original as inner exception.
                throw new ArgumentException(
                    "Faild to translate Linq expression '" + expression.ToString()
                    + "' to HQL, " + ex.Message, "expression", ex);
            }
            _whereClause = sb.ToString();
            return _whereClause;
        }

        /// <summary>
        /// Removes Quote wrappers, which surround lambdas passed to Queryable methods, so the
        /// lambda and its body can be reached.
        /// </summary>
        private static Expression StripQuotes(Expression e)
        {
            while (e.NodeType == ExpressionType.Quote)
            {
                e = ((UnaryExpression)e).Operand;
            }
            return e;
        }

        protected override Expression VisitMethodCall(MethodCallExpression m)
        {
            // A Queryable operator records its part after the operators it is applied to:
            // Where bodies join with AND, and OrderBy, Skip and Take fill their properties.
            if (m.Method.DeclaringType == typeof(Queryable))
            {
                // Only a method-call source is walked; a non-call root such as the queryable
                // itself contributes nothing.
                if (m.Arguments[0] is MethodCallExpression source)
                {
                    Visit(source);
                }
                // An OrderBy key that is not a plain member, or a Skip or Take count that fails to
                // parse, leaves the switch and ends at the NotSupportedException below.
                switch (m.Method.Name)
                {
                    case "Where":
                        if (sb.Length > 0) sb.Append(" AND ");
                        // Only the predicate body is visited and its parameter name is never
                        // written, so paths are qualified solely by prefix.
                        Visit(((LambdaExpression)StripQuotes(m.Arguments[1])).Body);
                        return m;
                    case "OrderBy":
                    case "ThenBy":
                        if (ParseOrderByExpression(m, "ASC")) return m;
                        break;
                    case "OrderByDescending":
                    case "ThenByDescending":
                        if (ParseOrderByExpression(m, "DESC")) return m;
                        break;
                    case "Skip":
                        if (ParseSkipExpression(m)) return m;
                        break;
                    case "Take":
                        if (ParseTakeExpression(m)) return m;
                        break;
                }
            }

            // Handles instance Contains such as x.Name.Contains("ab"). The receiver becomes a
            // property path and "%ab%" is added as the parameter, giving "x.<path> like ? " with
            // prefix "x".
            if (m.Method.Name == "Contains")
            {

                var p =Rhythm.Linq.ExpressionUtility.ContactModelPropertyVistHierarchyExpression(m.Object);

                var a = m.Arguments[0];

                var value = ExpressionUtility.GetValue(a);

                if (value == null)
                    throw new InvalidOperationException("Can not convert expression '" + m.ToString() + "' to hql like queryString, parameter " + a.ToString() + " is null ");

                // The cast needs a string argument; the % on both sides turn it into a substring
                // match.
                patameters.Add("%" + (string)value + "%");

                sb.Append(this.prefix + p + " like ? ");

                return m;
            }
            // Any other method call, wherever it appears, is rejected.
            throw new NotSupportedException(string.Format("The method '{0}' is not supported", m.Method.Name));
        }

        protected override Expression VisitUnary(UnaryExpression u)
        {
            switch (u.NodeType)
            {
                case ExpressionType.Not:
                    // At the top of a predicate, !x.Flag throws because its member is visited with
                    // state None. !(x.A == 1) works because the comparison sets the state itself.
                    sb.Append(" NOT ");
                    Visit(u.Operand);
                    break;

                // Casts are transparent: only the operand is written, so (int?)x.Id is written as
                // x.Id.
                case ExpressionType.Convert:
                    {
                        this.Visit(u.Operand);
                    }
                    break;
                default:
                    throw new NotSupportedException(
                        String.Format("The unary operator '{0}' is not supported",
                        u.NodeType));
            }
            return u;
        }
        protected override Expression VisitBinary(BinaryExpression b)
        {
            // Every binary node is parenthesized, so a && b gives "((A = ?) AND (B = ?))" and
            // nesting keeps precedence.
            sb.Append("(");
            Visit(b.Left, State.Left);

            state = State.Binary;
            switch (b.NodeType)
            {
                case ExpressionType.And:
                    sb.Append(" AND ");
                    break;

                case ExpressionType.AndAlso:
                    sb.Append(" AND ");
                    break;

                case ExpressionType.Or:
                    sb.Append(" OR ");
                    break;

                case ExpressionType.OrElse:
                    sb.Append(" OR ");
                    break;

                case ExpressionType.Equal:
                    // x.P == null becomes "(x.P IS null)", because the null constant on the right
                    // is written literally by VisitConstant.
                    if (IsNullConstant(b.Right))
                    {
                        sb.Append(" IS ");
                    }
                    else
                    {
                        sb.Append(" = ");
                    }
                    break;

                case ExpressionType.NotEqual:
                    if (IsNullConstant(b.Right))
                    {
                        sb.Append(" IS NOT ");
                    }
                    else
                    {
                        sb.Append(" <> ");
                    }
                    break;

                case ExpressionType.LessThan:
                    sb.Append(" < ");
                    break;

                case ExpressionType.LessThanOrEqual:
                    sb.Append(" <= ");
                    break;

                case ExpressionType.GreaterThan:
                    sb.Append(" > ");
                    break;

                case ExpressionType.GreaterThanOrEqual:
                    sb.Append(" >= ");
                    break;

                default:
                    throw new NotSupportedException(
                        String.Format("The binary operator '{0}' is not supported",
                        b.NodeType));

            }
            // The right operand is visited in Right state, so a captured local becomes ? with the
            // value ExpressionUtility.GetValue returns.
            Visit(b.Right, State.Right);
            sb.Append(")");
            return b;
        }
        /// <summary>
        /// Nested binaries set their own states, so after an inner operand returns, the state is
        /// None rather than the outer value.
        /// </summary>
        private Expression Visit(Expression node, State st)
        {
            state = st;
            var res = this.Visit(node);
            state = State.None;
            return res;
        }

        /// <summary>
        /// Null is written as the literal null; every other constant becomes a ? parameter, so no
        /// value text is written into the clause.
        /// </summary>
        protected override Expression VisitConstant(ConstantExpression c)
        {
            if (c.Value == null)
            {
                sb.Append("null");
            }
            else
            {
                AddParameter(c.Value);
            }
            return c;
        }
        /// <summary>
        /// A left-side member is written as a prefixed property path; a right-side member is
        /// evaluated into a parameter.
        /// </summary>
        protected override Expression VisitMember(MemberExpression m)
        {
            switch (state)
            {
                case State.Left:

                    if (this.prefix != null) sb.Append(this.prefix);
                    sb.Append(Rhythm.Linq.ExpressionUtility.ContactModelPropertyVistHierarchyExpression(m, m.Member.DeclaringType));
                    break;
                case State.Right:
                    AddParameter(Rhythm.Linq.ExpressionUtility.GetValue(m));
                    break;
                default:
                    throw new NotSupportedException(
                        String.Format("The expression '{0}' for VisitMember is not supported", m.ToString()));
            }
            return m;
        }

        /// <summary>
        /// Keeps placeholders and values in step: the n-th ? in the clause matches the n-th entry
        /// of Patameters.
        /// </summary>
        private void AddParameter(object value)
        {
            patameters.Add(value);
            sb.Append('?');
        }
        protected bool IsNullConstant(Expression exp)
        {
            return (exp.NodeType == ExpressionType.Constant && ((ConstantExpression)exp).Value == null);
        }

        /// <summary>
        /// Expects the key selector in quoted form, as Queryable passes it. After partial
        /// evaluation only a direct member key is accepted, and only its member name is recorded. x
        /// =&gt; x.Name adds "Name ASC", while x =&gt; x.A.B records just "B".
        /// </summary>
        private bool ParseOrderByExpression(MethodCallExpression expression, string order)
        {
            UnaryExpression exp = (UnaryExpression)expression.Arguments[1];
            LambdaExpression lambdaExpression = (LambdaExpression)PartialEvaluator.PartialEval(exp.Operand);
            if (lambdaExpression.Body is MemberExpression)
            {
                MemberExpression member = lambdaExpression.Body as MemberExpression;
                if (string.IsNullOrEmpty(this._orderBy))
                {
                    this._orderBy = string.Format("{0} {1}", member.Member.Name, order);
                }
                else
                {
                    this._orderBy = string.Format("{0}, {1} {2}", this._orderBy, member.Member.Name, order);
                }
                return true;
            }
            return false;
        }

        private bool ParseTakeExpression(MethodCallExpression expression)
        {
            // The count must be a constant node; a captured variable instead of a literal fails
            // this cast with InvalidCastException.
            ConstantExpression sizeExpression = (ConstantExpression)expression.Arguments[1];

            int size;
            if (int.TryParse(sizeExpression.Value.ToString(), out size))
            {
                this._take = size;
                return true;
            }
            return false;
        }

        private bool ParseSkipExpression(MethodCallExpression expression)
        {
            // Same rules as Take, but the parsed number fills Skip.
            ConstantExpression sizeExpression = (ConstantExpression)expression.Arguments[1];

            int size;
            if (int.TryParse(sizeExpression.Value.ToString(), out size))
            {
                this._skip = size;
                return true;
            }
            return false;
        }
    }
}
