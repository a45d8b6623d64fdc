/*
 * Integration tests against the SQLite file App_Data/rhythm.db under the injected host's content
 * root. ShopModule is held as C# source; its types are reached by module and type name through
 * AppHost.ModuleType. Each test works inside WorkContext scopes and gives its rows a name prefix
 * of its own, such as "crud-" or "trail-", so the counts and LIKE filters touch only that test's
 * rows in the shared file. CountInFile reads through its own SQLite connection, which checks what
 * reached the file independently of the repository session.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using Rhythm.Data;
using Rhythm.Data.Linq;
using Xunit;

namespace Rhythm.Tests
{
    /// <summary>
    /// A module with an entity of its own (Product), a map and a repository for the test's Person,
    /// a transactional service and the processors that register them.
    /// </summary>
    public static class ShopModuleSource
    {
        /// <summary>
        /// Must match the module name and namespace given to AppHost.ModuleType.
        /// </summary>
        public const string Name = "ShopModule";

        /// <summary>
        /// Product is mapped to shop_product and Person to shop_person. ShopStartupEventProcessor
        /// adds this assembly to the mapping and repository registrations and registers its
        /// services when ServiceManager initialises. AddThenFail flushes before throwing, so its
        /// insert has gone to the database before the throw, and the rollback test expects it gone
        /// anyway.
        /// </summary>
        public const string Source = @"
using System;
using FluentNHibernate.Cfg;
using NHibernate;
using Rhythm;
using Rhythm.Data;
using Rhythm.Startup;
using Rhythm.Tests;
using Rhythm.Transaction;
namespace ShopModule
{
    public class Product
    {
        public virtual int Id { get; set; }
        public virtual string Name { get; set; }
        public virtual int Price { get; set; }
    }

    public class ProductMap : ClassMapBase<Product>
    {
        public ProductMap()
        {
            Table(""shop_product"");
            Id(x => x.Id).GeneratedBy.Native();
            Map(x => x.Name);
            Map(x => x.Price);
        }
    }

    public class PersonMap : ClassMapBase<Person>
    {
        public PersonMap()
        {
            Table(""shop_person"");
            Id(x => x.Id).GeneratedBy.Native();
            Map(x => x.Name);
            Map(x => x.Age);
            Map(x => x.Level);
        }
    }

    public class ProductRepository : NHibernateRepositoryBase<Product, ProductRepository>
    {
        public ProductRepository(ISessionFactory sessionFactory, ISessionAccessor sessionAccessor) : base(sessionFactory, sessionAccessor)
        {
        }
    }

    public class PersonRepository : NHibernateRepositoryBase<Person, PersonRepository>
    {
        public PersonRepository(ISessionFactory sessionFactory, ISessionAccessor sessionAccessor) : base(sessionFactory, sessionAccessor)
        {
        }
    }

    public class ShopService
    {
        [Transactional]
        public virtual object Add(string name, int price)
        {
            return RepositoryManager.Default.Current.For<Product>().Save(new Product { Name = name, Price = price });
        }

        [Transactional]
        public virtual void AddThenFail(string name, int price)
        {
            var repository = RepositoryManager.Default.Current.For<Product>();
            repository.Save(new Product { Name = name, Price = price });
            repository.Flush();
            throw new InvalidOperationException(""fails after the save"");
        }
    }

    public static class ShopStartupEventProcessor
    {
        static readonly System.Reflection.Assembly assembly = typeof(ShopStartupEventProcessor).Assembly;

        public static void On(Begin<ComponentRegistrationEvent<ComponentAggregateRegistration<DatabaseComponent<MappingConfiguration>>>> @event)
        {
            @event.Event.Registration.All().AddAssembly(assembly);
        }

        public static void On(Begin<ComponentRegistrationEvent<ComponentAggregateRegistration<DatabaseComponent<RepositoryManager>>>> @event)
        {
            @event.Event.Registration.All().AddAssembly(assembly);
        }

        public static void On(Begin<InitComponent<ServiceManager>> @event)
        {
            @event.Event.Component.RegisterFromAssembly(assembly);
        }
    }
}";
    }

    [Collection("Global state")]
    public class DataTests
    {
        /// <summary>
        /// Supplies ContentRoot, under which the database file lives.
        /// </summary>
        private readonly AppHost host;

        public DataTests(AppHost host)
        {
            this.host = host;
        }

        /// <summary>
        /// Product is only known at run time, so it is looked up by name each time.
        /// </summary>
        private static Type ProductType => AppHost.ModuleType("ShopModule", "ShopModule.Product");

        /// <summary>
        /// Counts rows whose Name starts with the prefix, e.g. "crud-" matches "crud-1" to
        /// "crud-5".
        /// </summary>
        private long CountInFile(string table, string namePrefix)
        {
            using (var connection = new SQLiteConnection("Data Source=" + Path.Combine(host.ContentRoot, "App_Data", "rhythm.db")))
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "select count(*) from " + table + " where Name like @prefix";
                    command.Parameters.AddWithValue("@prefix", namePrefix + "%");
                    return (long)command.ExecuteScalar();
                }
            }
        }

        /// <summary>
        /// Uses dynamic because Product has no compile-time type here.
        /// </summary>
        private static object NewProduct(string name, int price)
        {
            dynamic product = Activator.CreateInstance(ProductType);
            product.Name = name;
            product.Price = price;
            return product;
        }

        /// <summary>
        /// Saves and flushes inside a context of its own.
        /// </summary>
        private static void SavePersons(string prefix, params (string Name, int Age, int Level)[] persons)
        {
            using (WorkContext.Create())
            {
                var repository = RepositoryManager.Default.Current.For<Person>();
                foreach (var p in persons)
                {
                    repository.Save(new Person { Name = prefix + p.Name, Age = p.Age, Level = p.Level });
                }
                repository.Flush();
            }
        }

        [Fact]
        public void ModuleEntityIsSavedReadUpdatedPagedAndDeletedInTheSQLiteFile()
        {
            var ids = new List<object>();
            using (WorkContext.Create())
            {
                // The non-generic For(Type) is expected to give the module's own
                // ProductRepository.
                var repository = RepositoryManager.Default.Current.For(ProductType);
                Assert.IsAssignableFrom(AppHost.ModuleType("ShopModule", "ShopModule.ProductRepository"), repository);
                for (var i = 1; i <= 5; i++)
                {
                    // Prices run from 10 to 50.
                    ids.Add(repository.Save(NewProduct("crud-" + i, i * 10)));
                }
                repository.Session.Flush();
            }
            Assert.Equal(5, CountInFile("shop_product", "crud-"));

            using (WorkContext.Create())
            {
                var repository = RepositoryManager.Default.Current.For(ProductType);
                dynamic product = repository.Get(ids[0]);
                Assert.Equal("crud-1", (string)product.Name);
                product.Price = 99;
                // Casting to object binds the call statically instead of through dynamic dispatch.
                repository.Update((object)product);
                repository.Session.Flush();
            }

            using (WorkContext.Create())
            {
                var repository = RepositoryManager.Default.Current.For(ProductType);
                // Prices are now 99, 50, 40, 30 and 20; sorted descending and taken as the second
                // page of two, that gives 40 and 30, with a total of 5.
                var page = repository.PageOf(new[] { "Name" }, new[] { RestrictionType.LikeStart }, new[] { "crud-" }, null, new[] { "Price desc" }, 2, 2);
                Assert.Equal(5, page.Pagination.Total);
                Assert.Equal(new[] { 40, 30 }, page.Items.Cast<dynamic>().Select(x => (int)x.Price));
                Assert.Equal(99, (int)((dynamic)repository.Get(ids[0])).Price);

                repository.Delete(repository.Get(ids[0]));
                repository.Session.Flush();
            }
            // One of the five rows is deleted, so four remain.
            Assert.Equal(4, CountInFile("shop_product", "crud-"));
        }

        [Fact]
        public void EmptyRestrictionsAreSkipped()
        {
            // The "untrail-" row does not start with "trail-", so it shows only when the Name
            // filter is gone.
            SavePersons("trail-", ("a", 20, 1), ("b", 30, 1), ("c", 40, 2));
            SavePersons("untrail-", ("d", 50, 2));
            using (WorkContext.Create())
            {
                IXQueryProvider<Person> repository = RepositoryManager.Default.Current.For<Person>();
                // The empty Age value makes that criterion null and it is dropped, leaving only
                // the Name filter: three rows in age order.
                var page = repository.PageOf(new[] { "Name", "Age" }, new[] { RestrictionType.LikeStart, RestrictionType.Ge }, new[] { "trail-", "" }, new[] { "And" }, new[] { "Age asc" }, 1, 10);
                Assert.Equal(new[] { "trail-a", "trail-b", "trail-c" }, page.Items.Select(x => x.Name));
                // The middle one is empty: the first and the last are still joined.
                page = repository.PageOf(new[] { "Name", "Age", "Level" }, new[] { RestrictionType.LikeStart, RestrictionType.Ge, RestrictionType.Eq }, new[] { "trail-", "", "2" }, new[] { "And", "And" }, new[] { "Age asc" }, 1, 10);
                // Of the "trail-" rows only trail-c has Level 2.
                Assert.Equal(new[] { "trail-c" }, page.Items.Select(x => x.Name));
                // The empty property name is skipped, so only the Name filter applies and three
                // rows match.
                page = repository.PageOf(new[] { "", "Name" }, new[] { RestrictionType.Eq, RestrictionType.LikeStart }, new[] { "x", "trail-" }, new[] { "And" }, new[] { "Age asc" }, 1, 10);
                Assert.Equal(3, page.Items.Count());
                // The single criterion has an empty value and is dropped, so no filter applies and
                // rows from other prefixes appear too.
                page = repository.PageOf(new[] { "Age" }, new[] { RestrictionType.Eq }, new[] { "" }, new string[0], new[] { "Age asc" }, 1, 100);
                Assert.Contains(page.Items, x => x.Name == "untrail-d");
            }
        }

        [Fact]
        public void TransactionalServiceMethodCommitsOnReturnAndRollsBackOnAThrow()
        {
            // Resolved from the default ServiceManager, where the module's startup processor
            // registered it.
            dynamic service = ServiceManager.Default.Resolve(AppHost.ModuleType("ShopModule", "ShopModule.ShopService"));
            using (WorkContext.Create())
            {
                // Returns normally, so its row is expected to be kept.
                service.Add("tx-commit", 1);
            }
            using (WorkContext.Create())
            {
                Assert.ThrowsAny<InvalidOperationException>(() => { service.AddThenFail("tx-rollback", 2); });
            }
            Assert.Equal(1, CountInFile("shop_product", "tx-commit"));
            // Threw after flushing, yet no row is expected in the file.
            Assert.Equal(0, CountInFile("shop_product", "tx-rollback"));
        }

        [Fact]
        public void SecondDatabaseFromTheSubConfigHasItsOwnSessionFactory()
        {
            // "reports" is the second database, set up separately from the master.
            var databases = IoC.Default.Resolve<MultiDatabaseManager>().Databases;
            var reports = databases["reports"];
            Assert.NotSame(databases[DatabaseInstance.MasterName].SessionFactory, reports.SessionFactory);
            using (WorkContext.Create())
            {
                // For without a name uses the master database's session factory.
                Assert.Same(databases[DatabaseInstance.MasterName].SessionFactory, RepositoryManager.Default.Current.For<Person>().Session.SessionFactory);
                // OfDbNamed selects the "reports" database.
                var repository = RepositoryManager.Default.Current.OfDbNamed<Person>("reports");
                Assert.Same(reports.SessionFactory, repository.Session.SessionFactory);
                var id = repository.Save(new Person { Name = "reports-1", Age = 1, Level = 1 });
                repository.Flush();
                Assert.Equal("reports-1", repository.Get(id).Name);
            }
        }

        [Fact]
        public void AdvancedCriteriaGiveTheMatchingRowsAndTotal()
        {
            // Under Level 3, Age 25 to 60 and Name like "adv-bob", three rows match: ann fails the
            // name, bob2 the level and bob3 the age.
            SavePersons("adv-", ("ann", 20, 3), ("bob", 30, 3), ("bobby", 40, 3), ("bobo", 50, 3), ("bob2", 30, 2), ("bob3", 70, 3));
            var criteria = new AdvancedCriteriaDef
            {
                Criterions = new List<CriterionDef>
                {
                    new CriterionDef { Text = "Level = ?", ValueString = "3", ValueType = typeof(int), JunctionType = JunctionType.And },
                    new CriterionDef { Text = "Age >= ?", ValueString = "25", ValueType = typeof(int), JunctionType = JunctionType.And },
                    new CriterionDef { Text = "Age <= ?", ValueString = "60", ValueType = typeof(int), JunctionType = JunctionType.And },
                    new CriterionDef { Text = "Name like ?", ValueString = "adv-bob", ValueType = typeof(string), JunctionType = JunctionType.And },
                },
                Pagination = new Pagination(1, 2),
                OrderBys = new List<OrderByDef> { new OrderByDef { Key = "Age", Direction = OrderDirection.Desc } }
            };
            using (WorkContext.Create())
            {
                var provider = XQueryProviderManager.Default.Of<Person>();
                // Attaches the provider to the current context while Query2 runs.
                using (WorkContext.Current.Attach((IRepository)provider))
                {
                    var result = DynamicQueryUtility.Query2(new DataSourceOptions<Person> { QueryProvider = provider }, UT.ParseCriteria(criteria, null));
                    Assert.Equal(3, result.Pagination.Total);
                    Assert.Equal(new[] { "adv-bobby", "adv-bob" }, result.Items.Select(x => x.Name));
                }

                // A criteria query gives every match again on a second call.
                var query = new ExtentedCriteriaQuery<Person>((NHibernateRepository<Person>)RepositoryManager.Default.Current.For<Person>()).And(p => p.Level == 3).OrderBy(p => p.Age);
                // Among the Level 3 rows, ann has the lowest age (20).
                Assert.Equal("adv-ann", query.FirstOrDefault().Name);
                // Five of the six "adv-" rows have Level 3; the earlier FirstOrDefault does not
                // shrink this list.
                Assert.Equal(5, query.List().Count);
            }
        }

        [Fact]
        public void LinqOverTheQueryableGivesTheRowsOfTheRepository()
        {
            // Ages run from 10 (linq-a) to 50 (linq-e).
            SavePersons("linq-", ("d", 40, 1), ("a", 10, 1), ("c", 30, 1), ("b", 20, 1), ("e", 50, 1));
            using (WorkContext.Create())
            {
                var rows = QueryManager.Default.Where<Person>()
                    .Where(p => p.Name.Contains("linq-") && p.Age > 10)
                    .OrderBy(p => p.Name).Skip(1).Take(2).ToList();
                var expected = RepositoryManager.Default.Current.For<Person>().Query()
                    .Where(p => p.Name.Contains("linq-") && p.Age > 10)
                    .OrderBy(p => p.Name).Skip(1).Take(2).ToList();
                // Age > 10 drops linq-a; ordered by name this leaves b, c, d, e, and
                // Skip(1).Take(2) gives c and d.
                Assert.Equal(new[] { "linq-c", "linq-d" }, rows.Select(x => x.Name));
                // Gives the same rows as the repository's own LINQ query.
                Assert.Equal(expected.Select(x => x.Id), rows.Select(x => x.Id));
                // DefaultOrderBy orders by Name, giving all four matching rows.
                Assert.Equal(new[] { "linq-b", "linq-c", "linq-d", "linq-e" }, QueryManager.Default.Where<Person>()
                    .Where(p => p.Name.Contains("linq-") && p.Age > 10).DefaultOrderBy(p => p.Name).ToList().Select(x => x.Name));
                // The database's average is fractional, not a whole number.
                Assert.Equal(35.0, QueryManager.Default.Where<Person>().Where(p => p.Name.Contains("linq-") && p.Age > 10).Average(p => p.Age));
            }
        }

        [Fact]
        public void CriterionWithoutJunctionAndInjectedOrderKeyAreRefused()
        {
            using (WorkContext.Create())
            {
                // A criterion with no JunctionType is refused, and ParamName gives its position.
                var e = Assert.Throws<ArgumentException>(() => QueryManager.Default.Where<Person>(new AdvancedCriteriaDef
                {
                    Criterions = new List<CriterionDef> { new CriterionDef { Text = "Age = ?", ValueString = "1", ValueType = typeof(int) } }
                }));
                Assert.Equal("searches[0].JunctionType", e.ParamName);

                var options = new DataSourceOptions<Person> { QueryProvider = XQueryProviderManager.Default.Of<Person>() };
                var criteria = new AdvancedCriteriaDef
                {
                    OrderBys = new List<OrderByDef> { new OrderByDef { Key = "Name; delete from shop_person", Direction = OrderDirection.Asc } }
                };
                e = Assert.Throws<ArgumentException>(() => DynamicQueryUtility.Query2(options, UT.ParseCriteria(criteria, null)));
                // Refused with ArgumentException, and ParamName gives the offending key's
                // position.
                Assert.Equal("OrderBys[0].Key", e.ParamName);
            }
        }
    }
}
