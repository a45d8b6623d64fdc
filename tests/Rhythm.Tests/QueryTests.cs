/*
 * Tests how criteria, ordering, pagination and LINQ expressions become HQL for the Person entity.
 * Criterion definitions pass through UT.Parse or UT.ParseCriteria into a QueryBuilder. Its Build
 * result holds the from, where and order-by text, the positional parameters in placeholder order,
 * and the skip and take counts. Separate tests check HqlWhereCollection grouping,
 * ExpressionToHqlTranslator on a LINQ query, and the ArgumentException with a ParamName raised for
 * a bad junction or order key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Rhythm.Data;
using Rhythm.Data.Linq;
using Xunit;

namespace Rhythm.Tests
{
    /// <summary>
    /// Person only supplies the type and property names the queries refer to; no instance is ever
    /// created.
    /// </summary>
    public class Person
    {
        public virtual int Id { get; set; }
        public virtual string Name { get; set; }
        public virtual int Age { get; set; }
        public virtual int Level { get; set; }
    }

    public class QueryTests
    {
        /// <summary>
        /// Collapses each run of whitespace to one space so the assertions do not depend on how
        /// Build spaces or breaks the text; "where\n  Age" becomes "where Age".
        /// </summary>
        private static string Squeeze(string hql)
        {
            return Regex.Replace(hql, @"\s+", " ");
        }

        /// <summary>
        /// The junction defaults to And, and ValueString is text that the assertions expect to be
        /// converted to ValueType.
        /// </summary>
        private static CriterionDef Criterion(string text, string value, Type type, JunctionType junction = JunctionType.And)
        {
            return new CriterionDef { Text = text, ValueString = value, ValueType = type, JunctionType = junction };
        }

        [Fact]
        public void AdvancedCriteriaBuildTheWhereClauseWithParametersAndTheOrder()
        {
            // There are five criteria, the last with a value that is not an int, and two order
            // keys, the second with no direction set.
            var def = new AdvancedCriteriaDef
            {
                Criterions = new List<CriterionDef>
                {
                    Criterion("Level = ?", "3", typeof(int)),
                    Criterion("Age >= ?", "18", typeof(int)),
                    Criterion("Age <= ?", "65", typeof(int)),
                    Criterion("Name like ?", "bob", typeof(string)),
                    Criterion("Age = ?", "not a number", typeof(int)),
                },
                Pagination = new Pagination(20, 10),
                OrderBys = new List<OrderByDef> { new OrderByDef { Key = "Name", Direction = OrderDirection.Desc }, new OrderByDef { Key = "Age" } }
            };

            var parsed = UT.ParseCriteria(def, null);
            var info = new QueryBuilder(typeof(Person))
            {
                Criterions = parsed.Criterions,
                Pagination = parsed.Pagination,
                OrderBys = parsed.OrderBys
            }.Build();

            Assert.Equal("from Rhythm.Tests.Person _this", info.QueryString.From);
            // Only four terms appear, because the criterion whose value "not a number" cannot
            // become an int is dropped along with its parameter. The first term stands bare and
            // each later And term is parenthesised.
            Assert.Equal(" where Level = ? And (Age >= ?) And (Age <= ?) And (Name like ?)", Squeeze(info.QueryString.Where));
            // Parameters follow placeholder order; ints are converted from their strings and the
            // like value bob becomes %bob%.
            Assert.Equal(new object[] { 3, 18, 65, "%bob%" }, info.Parameters);
            // Age has no Direction and comes out asc, and keys are joined by a comma without a
            // space.
            Assert.Equal("order by Name desc,Age asc", info.QueryString.OrderBy);
            // Pagination(20, 10) is read as skip 20, take 10.
            Assert.Equal(20, info.Pagination.SkipCount);
            Assert.Equal(10, info.Pagination.TakeCount);
        }

        [Fact]
        public void AnOrInTheCriteriaDoesNotLoosenAFilter()
        {
            var criteria = UT.Parse(new List<CriterionDef>
            {
                Criterion("Name like ?", "bob", typeof(string)),
                Criterion("Level = ?", "1", typeof(int), JunctionType.Or),
            });
            var builder = new QueryBuilder(typeof(Person)) { Criterions = criteria };
            // The cast gives the lambda an expression-tree type so it is added as a filter on top
            // of the criteria.
            builder.And((System.Linq.Expressions.Expression<Func<Person, bool>>)(p => p.Age >= 18));

            var info = builder.Build();

            // The criteria are wrapped in one pair of parentheses before the lambda filter is
            // joined with and, so the Or cannot widen the Age filter. Parameters keep the criteria
            // values first and the lambda's 18 last.
            Assert.Equal(" where (Name like ? Or (Level = ?)) and ((_this.Age >= ?))", Squeeze(info.QueryString.Where));
            Assert.Equal(new object[] { "%bob%", 1, 18 }, info.Parameters);
        }

        [Fact]
        public void WhereItemsAddedOneByOneOrAsAGroupKeepTheirParameters()
        {
            var criteria = UT.Parse(new List<CriterionDef>
            {
                Criterion("Name like ?", "bob", typeof(string)),
                Criterion("Level = ?", "1", typeof(int), JunctionType.Or),
            });
            // The assertion expects both criteria back as two separate items, the Or one included.
            Assert.Equal(2, UT.AddCriterionsNoGoup(new HqlWhereCollection(), criteria).Count);

            // This is a group HqlWhere with a null junction holding two children.
            var where = new HqlWhereCollection().And(new HqlWhere("group", (JunctionType?)null,
                new List<HqlWhere> { new HqlWhere("Age = ?", (object)3), new HqlWhere("Level = ?", (object)4, JunctionType.Or) }));
            // The group's own text does not appear. Children are joined by the later child's
            // junction, and the result is parenthesised with surrounding spaces.
            Assert.Equal(" (Age = ? Or Level = ?) ", where.WhereClause);
            Assert.Equal(new object[] { 3, 4 }, where.Parameters);
        }

        [Fact]
        public void LinqWhereOrderBySkipTakeTranslateToHql()
        {
            // Because minimum is a captured local, the tree holds a closure field rather than a
            // constant, and the translator must evaluate it to 18.
            var minimum = 18;
            // The array is empty because only the query's Expression is read; the query never
            // runs.
            var query = new Person[0].AsQueryable()
                .Where(p => p.Age >= minimum && p.Name.Contains("b"))
                .OrderBy(p => p.Name)
                .Skip(10)
                .Take(5);

            var translator = new ExpressionToHqlTranslator("_this");
            translator.Translate(query.Expression);

            // Contains("b") becomes like with the parameter %b%, and properties carry the _this
            // alias given to the constructor.
            Assert.Equal("((_this.Age >= ?) AND _this.Name like ? )", translator.WhereClause);
            Assert.Equal(new object[] { 18, "%b%" }, translator.Patameters);
            // The order text has no alias and an upper-case ASC, unlike QueryBuilder's lower-case
            // asc.
            Assert.Equal("Name ASC", translator.OrderBy);
            Assert.Equal(10, translator.Skip);
            Assert.Equal(5, translator.Take);
        }

        [Fact]
        public void MalformedCriteriaAreRefused()
        {
            // The literal 0 converts to JunctionType, giving a criterion that is neither And nor
            // Or, and Build refuses it.
            var noJunction = new QueryBuilder(typeof(Person))
            {
                Criterions = UT.Parse(new List<CriterionDef> { Criterion("Age = ?", "1", typeof(int), 0) })
            };
            var e = Assert.Throws<ArgumentException>(() => noJunction.Build());
            // ParamName gives the criterion's position as searches[0].
            Assert.Equal("searches[0].JunctionType", e.ParamName);

            // The key holds more than a property name, so Build refuses it.
            var injectedOrder = new QueryBuilder(typeof(Person))
            {
                OrderBys = new List<OrderByDef> { new OrderByDef { Key = "Name; delete from Person", Direction = OrderDirection.Asc } }
            };
            e = Assert.Throws<ArgumentException>(() => injectedOrder.Build());
            // ParamName names the list and the index of the refused key.
            Assert.Equal("OrderBys[0].Key", e.ParamName);
        }
    }
}
