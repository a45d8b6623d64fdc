/*
 * Fluent builders for search settings. SearchGroupBuilder grows a tree of SearchGroupOptions
 * nodes: each item is wrapped in its own one-node group that carries the And/Or junction, and
 * nested groups are added through callbacks. SearchSetBuilder fills a DataTableSearchSetOptions:
 * Add appends items to the advanced group, SetAdvanced replaces that group with a built tree, and
 * SetSimple sets the flat list of simple items.
 */
using Rhythm.Collections;
using Rhythm.Data.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq.Expressions;

namespace Rhythm.Web.Html
{
    /// <summary>
    /// 搜索设置组块生成器
    /// </summary>
    [DebuggerDisplay("Options = {Options}")]
    public class SearchGroupBuilder<TModel>
    {
        private SearchGroupOptions<TModel> options = new SearchGroupOptions<TModel>();
        public SearchGroupOptions<TModel> Options { get => options; set => options = value; }

        #region Add...
        public SearchItemBuilder<TModel, TProperty> And<TProperty>(Expression<Func<TModel, TProperty>> expression)
        {
            return Add(expression, JunctionType.And);
        }

        public SearchItemBuilder<TModel, TProperty> Or<TProperty>(Expression<Func<TModel, TProperty>> expression)
        {
            return Add(expression, JunctionType.Or);
        }

        /// <summary>
        /// The junction chosen by And or Or goes on the wrapping group, and the item inside is set
        /// to And. Example: Or(m =&gt; m.Name) adds a group with junction Or holding one item with
        /// junction And.
        /// </summary>
        private SearchItemBuilder<TModel, TProperty> Add<TProperty>(Expression<Func<TModel, TProperty>> expression, JunctionType jt)
        {
            var b = new SearchItemBuilder<TModel, TProperty>(expression, null);
            b.options.JunctionType = JunctionType.And;
            options.Nodes.Add(new SearchGroupOptions<TModel> { JunctionType = jt, Nodes = new List<INode> { b.options.Build() } });
            return b;
        }

        public SearchGroupBuilder<TModel> And(Action<SearchGroupBuilder<TModel>> builderFunc)
        {
            return Add(builderFunc, JunctionType.And);
        }

        public SearchGroupBuilder<TModel> OrGroup(Action<SearchGroupBuilder<TModel>> builderFunc)
        {
            return Add(builderFunc, JunctionType.Or);
        }

        /// <summary>
        /// The child group is built before it is added. The child builder is returned rather than
        /// this one, so further chained calls add to the child group.
        /// </summary>
        private SearchGroupBuilder<TModel> Add(Action<SearchGroupBuilder<TModel>> builderFunc, JunctionType jt)
        {
            var b = new SearchGroupBuilder<TModel>();
            builderFunc(b);
            var o = b.options.Build();
            o.JunctionType = jt;
            options.Nodes.Add(o);
            return b;
        }
        #endregion
    }

    /// <summary>
    /// 搜索设置块生成器
    /// </summary>
    public class SearchSetBuilder<TModel>
    {
        public DataTableSearchSetOptions<TModel> Options { get => options; set => options = value; }

        private DataTableSearchSetOptions<TModel> options = new DataTableSearchSetOptions<TModel>();

        #region Add...
        public SearchItemBuilder<TModel, TProperty> Add<TProperty>(Expression<Func<TModel, TProperty>> expression)
        {
            // Items added here go straight into the advanced group and are not wrapped in a
            // one-node group the way SearchGroupBuilder wraps them.
            var b = new SearchItemBuilder<TModel, TProperty>(new SearchItemOptions<TModel>(expression) { JunctionType = JunctionType.And });
            // The advanced group is created by the first Add.
            if (options.Advanced == null)
            {
                options.Advanced = new SearchGroupOptions<TModel>();
            }
            options.Advanced.Nodes.Add(b.options.Build());
            return b;
        }
        #endregion


        /// <summary>
        /// 设置高级搜索
        /// </summary>
        public void SetAdvanced(Action<SearchGroupBuilder<TModel>> builderFunc)
        {
            var b = new SearchGroupBuilder<TModel>();
            builderFunc(b);
            // Replaces Advanced outright, dropping items added earlier through Add; a later Add
            // appends to the new group.
            var o = options.Advanced = b.Options.Build();
        }

        /// <summary>
        /// 设置简单搜索
        /// </summary>
        public void SetSimple(params Expression<Func<TModel, string>>[] expressions)
        {
            var items = new List<SearchItemOptions<TModel>>(expressions.Length);
            for (int i = 0; i < expressions.Length; i++)
            {
                // The parameterless constructor leaves Id unset, unlike items from Add, which get
                // a GUID Id.
                items.Add(new SearchItemOptions<TModel> { Expression = expressions[i] }.Build());
            }
            // Replaces any earlier simple items.
            options.SimpleItems = items;
        }
    }
}
