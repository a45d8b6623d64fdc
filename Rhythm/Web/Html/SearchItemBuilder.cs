/*
 * Configures one search field for a table through a fluent builder. Each method writes into the
 * builder's SearchItemOptions and returns the same builder, so calls can be chained. Custom
 * settings go into the options' Items dictionary. The DateTimeRange extension uses that dictionary
 * to mark the field as a date range and to store its display format.
 */
using Rhythm.Data.Linq;
using Rhythm.UI;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq.Expressions;

namespace Rhythm.Web.Html
{
    [DebuggerDisplay("options = {options}")]
    public class SearchItemBuilder<TModel, TProperty>
    {
        internal SearchItemOptions<TModel> options = new SearchItemOptions<TModel>();

        public SearchItemBuilder()
        {
        }
        public SearchItemBuilder(SearchItemOptions<TModel> opt)
        {
            this.options = opt;
        }

        public SearchItemBuilder(Expression<Func<TModel, TProperty>> expression, Func<TModel, string> output = null)
        {
            this.options.Expression = expression;

        }



        public SearchItemBuilder<TModel, TProperty> ValueProvider(FormValueProvider formValueProvider)
        {
            this.options.FormValueProvider = formValueProvider;
            return this;
        }

        public SearchItemBuilder<TModel, TProperty> SetCustom(string key, object value)
        {
            // Items is created on first use, and writing a key that already exists overwrites the
            // earlier value.
            if (this.options.Items == null)
            {
                this.options.Items = new Dictionary<string, object>();
            }
            this.options.Items[key] = value;
            return this;
        }

        public SearchItemBuilder<TModel, TProperty> Title(string title)
        {
            this.options.Title = title;
            return this;
        }

        public SearchItemBuilder<TModel, TProperty> Name(string name)
        {
            this.options.Name = name;
            return this;
        }
    }

    public static class DataTableSearchItemBuilderExtensions
    {
        public static SearchItemBuilder<TModel, TProperty> DateTimeRange<TModel, TProperty>(this SearchItemBuilder<TModel, TProperty> builder, string format = "yyyy-MM-dd")
        {
            // Both values are stored as strings: "1" marks the flag, and the format defaults to
            // yyyy-MM-dd.
            builder.SetCustom("DateTimeRange", "1");
            builder.SetCustom("DateTimeRange.format", format);
            return builder;
        }
    }
}
