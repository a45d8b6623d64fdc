using Rhythm.Data.Linq;

namespace Rhythm.Web.Html
{
    /// <summary>
    /// 数据源生成器：DataTableBuilder.DataSource(setting) 在 setting 中设置 Options，然后用 Options.Build() 的结果作为数据源。
    /// </summary>
    /// <typeparam name="TModel">模型类型。</typeparam>
    public class DataSourceBuilder<TModel>
        where TModel : class
    {
        private DataSourceOptions<TModel> options = new DataSourceOptions<TModel>();

        public DataSourceOptions<TModel> Options { get => options; set => options = value; }
    }
}
