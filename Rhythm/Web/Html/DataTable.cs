using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Rhythm.Data.Linq;

namespace Rhythm.Web.Html
{
    /// <summary>
    /// 表示一个 Table 选项。
    /// </summary>
    /// <typeparam name="TModel">关联的模型类型。</typeparam>
    public class DataTableOptions<TModel> : IHtmlBaseOptions where TModel : class
    {
        /// <summary>
        /// Replaces the characters that a generic or nested type name can carry with underscores,
        /// so the result can be used as an HTML id. For example, "List`1" becomes "List_1".
        /// </summary>
        private static string Name(string str)
        {
            return str.Replace('.', '_').Replace('<', '_').Replace('>', '_').Replace('`', '_');
        }

        /// <summary>
        /// 获取该实例的唯一 Id。
        /// </summary>
        public readonly string UniqueId =
            Name(TypeTable<TModel>.Type.Name) + "_" + Guid.NewGuid().ToString("N");

        /// <summary>
        /// 该选项所关联的模型类型，默认为 <see cref="Rhythm.TypeTable{TModel}.Type"/>。
        /// </summary>
        public Type ModelType { get; set; } = TypeTable<TModel>.Type;

        /// <summary>
        /// 获取子元素的 id，包括连字号。如果 Id 为空值，则子元素的 Id 会为空值。
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Table 布局子元素的 Html 标签名，默认为 table。
        /// </summary>
        public string Tag { get; set; }

        /// <summary>
        /// 获取或设置 class 特性，设置为 null 值则忽略。
        /// </summary>
        public string Class { get; set; }

        /// <summary>
        /// 获取或设置异步数据源的 Url，设置为 null 表示内嵌数据方式。
        /// </summary>
        public string AjaxDataSourceUrl { get; set; }

        /// <summary>
        /// 获取一个集合，该集合中保存的是调用 IDataSourceOptions.LoadData()的返回值。
        /// </summary>
        public Dictionary<object, object> Items { get; set; }

        /// <summary>
        /// 要显示的列。
        /// </summary>
        public DataTableColumnSetOptions<TModel> Columns { get; set; }

        /// <summary>
        /// 搜索面板。
        /// </summary>
        public DataTableSearchSetOptions<TModel> Search { get; set; }

        /// <summary>
        /// 当前选项所用的数据源。
        /// </summary>
        public DataSourceOptions<TModel> DataSource { get; internal set; }

        private bool built;

        /// <summary>
        /// 构建成员。
        /// </summary>
        public DataTableOptions<TModel> Build()
        {
            // Build is idempotent: a second call does not overwrite Id, even if Id was set back to
            // null after the first call.
            if (!built)
            {
                if (Id == null)
                {
                    // UniqueId is the type name plus a 32-hex-digit Guid, so every instance gets a
                    // distinct id when none was given. A caller-set Id is kept as it is.
                    Id = UniqueId.ToString();
                }
                built = true;
            }

            return this;
        }
    }

    /// <summary>
    /// 表示一个 Table 模板。
    /// </summary>
    public class DataTableTemplateDef : Rhythm.Text.Templating.TemplateDef
    {
        /// <summary>
        /// 初始化 Table 模板。
        /// </summary>
        public DataTableTemplateDef()
        {

        }
    }

    /// <summary>
    /// 表示一个 Table 模型。
    /// </summary>
    public class DataTableTemplateModel<TModel> where TModel : class
    {
        /// <summary>
        /// 该实例所用的数据源选项。
        /// </summary>
        public DataTableOptions<TModel> Options
        {
            get
            {
                return options;
            }
            set
            {
                options = value;
            }
        }
        private DataTableOptions<TModel> options;

        /// <summary>
        /// 表示当前视图生成的过程中是否启用了异步模式。
        /// </summary>
        public bool IsAsync { get; set; }


        /// <summary>
        /// 获取一个集合，该集合中保存的是调用 IDataSourceOptions.LoadData()的返回值。
        /// </summary>
        public Dictionary<object, object> Items { get; set; }

        /// <summary>
        /// 当前 Table 的数据集。
        /// </summary>
        public IPaginatedResult<TModel> Collection { get; set; }

        /// <summary>
        /// 初始化 Table 框架模型。
        /// </summary>
        public DataTableTemplateModel()
        {

        }

        /// <summary>
        /// 初始化 Table 框架模型。
        /// </summary>
        /// <param name="options">Table 选项。</param>
        /// <param name="isAsync">是否启用异步模式。</param>
        /// <param name="collection">Table 的数据集。</param>
        public DataTableTemplateModel(DataTableOptions<TModel> options, bool isAsync, IPaginatedResult<TModel> collection)
        {
            // Items is not copied from options here, so it stays null until a caller sets it.
            this.options = options;
            this.IsAsync = isAsync;
            this.Collection = collection;
        }
    }
}
