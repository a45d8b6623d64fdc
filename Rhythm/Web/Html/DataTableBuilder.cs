/*
 * Provides a fluent builder for a data table view component: each setter writes into one shared
 * DataTableOptions instance and returns the builder, so calls can be chained. Columns, Search and
 * DataSource each create a fresh sub-builder, pass it to the caller's callback and then store the
 * sub-builder's built result. Calling any of them again replaces what the earlier call stored.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using System;
using System.Linq.Expressions;
using Rhythm;
using Rhythm.Linq;
using Rhythm.Data;

namespace Rhythm.Web.Html
{
    public class DataTableBuilder<TModel> : IViewComponent
        where TModel : class
    {
        /// <summary>
        /// 选项
        /// </summary>
        public readonly DataTableOptions<TModel> Options = new DataTableOptions<TModel>();

        /// <summary>
        /// 设置 DataTable Id
        /// </summary>
        public DataTableBuilder<TModel> Id(string id)
        {
            Options.Id = id;
            return this;
        }

        /// <summary>
        /// 设置
        /// </summary>
        public DataTableBuilder<TModel> Class(string id)
        {
            Options.Class = id;
            return this;
        }

        /// <summary>
        /// 设置列
        /// </summary>
        public DataTableBuilder<TModel> Columns(Action<DataTableColumnSetBuilder<TModel>> setting)
        {
            // A null callback throws ArgumentNullException before anything in Options changes.
            if (setting == null)
            {
                throw new ArgumentNullException(nameof(setting));
            }
            var b = new DataTableColumnSetBuilder<TModel>();
            // The callback must add every column before Build runs on the next line, because the
            // set is built at that point. Columns added later through a captured builder reference
            // land in DataColumns but are not copied into the stored Columns list.
            setting(b);
            Options.Columns = b.options.Build();

            return this;
        }

        /// <summary>
        /// 设置搜索栏
        /// </summary>
        public DataTableBuilder<TModel> Search(Action<SearchSetBuilder<TModel>> setting)
        {
            if (setting == null)
            {
                throw new ArgumentNullException(nameof(setting));
            }
            var b = new SearchSetBuilder<TModel>();
            setting(b);
            Options.Search = b.Options.Build();

            return this;
        }

        /// <summary>
        /// 设置数据源
        /// </summary>
        public DataTableBuilder<TModel> DataSource(Action<DataSourceBuilder<TModel>> setting)
        {
            if (setting == null)
            {
                throw new ArgumentNullException(nameof(setting));
            }
            var b = new DataSourceBuilder<TModel>();
            setting(b);
            Options.DataSource = b.Options.Build();

            return this;
        }
        /// <summary>
        /// Holds typeof(TModel) once, so ModelType returns the same Type object on every call.
        /// </summary>
        private Type mt = typeof(TModel);
        public Type ModelType { get { return mt; } }
    }
}
