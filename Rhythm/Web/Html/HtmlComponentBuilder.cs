using System.Linq.Expressions;

namespace Rhythm.Web.Html
{
	/// <summary>
	/// 表示一个 Html 组件生成器。
	/// </summary>
	public static class HtmlComponentBuilder
	{
        /// <summary>
        /// 根据指定的泛型参数创建一个表格布局生成器。
        /// </summary>
        /// <typeparam name="TModel">DataTable 所关联的模型类型。</typeparam>
        public static DataTableBuilder<TModel> DataTable<TModel>() where TModel : class
        {
            // A new builder is created on every call, so no state is shared between tables.
            return new DataTableBuilder<TModel>();
        }
	}
}
