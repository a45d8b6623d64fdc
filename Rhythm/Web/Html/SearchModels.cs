/*
 * Defines the node types of the search tree. SearchItemOptions is a leaf describing one property
 * access, and SearchGroupOptions is an inner node holding child nodes under one junction. Both
 * implement INode, so a group can hold items and other groups in any mix. Item Build hands the
 * item to CommonBuilder.BuildProperty, and its Title and display attributes are what
 * DataTableSearchSetOptions reads for display names.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Collections.Generic;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using System.Diagnostics;
using Rhythm.Linq;
using System.ComponentModel;
using System.Reflection;
using Rhythm.Data.Linq;
using System.Linq.Expressions;
using Rhythm.Data;
using Newtonsoft.Json;

namespace Rhythm.Web.Html
{
    /// <summary>
    /// 搜索项选项组
    /// </summary>
    [DebuggerDisplay("Junction = {Junction}, FullName = {FullName}, Name = {Name}, PropertyInfo = {PropertyInfo}")]
    public class SearchItemOptions<TModel> : IHasPropertyOptions, INode
    {
        public SearchItemOptions()
        {

        }
        /// <summary>
        /// 搜索项选项
        /// </summary>
        public SearchItemOptions(LambdaExpression expression)
        {
            Expression = expression;
            // Each item gets a fresh GUID written as 32 hexadecimal digits without hyphens (format
            // "N"); the parameterless constructor leaves Id null.
            Id = Guid.NewGuid().ToString("N");
        }

        public string Id { get; set; }

        /// <summary>
        /// 连接符，默认为 AND
        /// </summary>
        public JunctionType JunctionType { get; set; }

        /// <summary>
        /// A leaf has no children: the getter returns null and assignments are discarded, so code
        /// walking Nodes has to stop on null.
        /// </summary>
        public List<INode> Nodes { get => null; set { } }

        /// <summary>
        /// 属性表达式声明的类型，如果表达式为简单的，如 bool 属性，则它的值为 null。
        /// </summary>
        public Type DeclaringType { get; set; }

        /// <summary>
        /// 属性访问表达式
        /// </summary>
        public LambdaExpression Expression { get; set; }

        /// <summary>
        /// 属性名称，从右向左连贯起来，主要用于设置非 Junction.And 的多属性的连接
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 属性全名称
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 标题
        /// </summary>
        public string Title { get; set; }

        public PropertyInfo PropertyInfo { get; set; }

        /// <summary>
        /// 属性类型
        /// </summary>
        public Type PropertyType { get; set; }

        /// <summary>
        /// Display 特性
        /// </summary>
        public DisplayAttribute DisplayAttribute { get; set; }

        /// <summary>
        /// DisplayName 特性
        /// </summary>
        public DisplayNameAttribute DisplayNameAttribute { get; set; }

        /// <summary>
        /// 项值
        /// </summary>
        public Dictionary<string, object> Items { get; set; }

        /// <summary>
        /// Only code in the same assembly can assign this; other code can only read it.
        /// </summary>
        public FormValueProvider FormValueProvider { get; internal set; }

        public SearchItemOptions<TModel> Build()
        {
            CommonBuilder.BuildProperty(this);
            return this;
        }
    }

    /// <summary>
    /// 搜索项组选项
    /// </summary>
    [DebuggerDisplay("Junction = {Junction}, Items = {Items.Count}")]
    public class SearchGroupOptions<TModel> : INode
    {
        public string Id { get; set; }

        /// <summary>
        /// 连接符，默认为 AND
        /// </summary>
        public JunctionType JunctionType { get; set; }

        /// <summary>
        /// Starts as an empty list; the Nodes setter puts the given list itself in its place, and
        /// that list may be null.
        /// </summary>
        private List<INode> items = new List<INode>();
        public List<INode> Nodes { get => items; set => items = value; }

        /// <summary>
        /// Returns the same instance, so callers go on working with the group they built.
        /// </summary>
        public SearchGroupOptions<TModel> Build()
        {
            return this;
        }
    }
}
