namespace Rhythm.Globalization.Templating
{
    /// <summary>
    /// 模板本地化模型
    /// </summary>
    public class TemplateLocalizationModel
    {
        /// <summary>
        /// 初始化无参数的模型
        /// </summary>
        public TemplateLocalizationModel()
        {

        }
        /// <summary>
        /// 使用参数列表初始化模型
        /// </summary>
        /// <param name="arguments">参数列表</param>
        public TemplateLocalizationModel(object[] arguments)
        {
            this.Arguments = arguments;
        }
        /// <summary>
        /// 参数列表
        /// </summary>
        public object[] Arguments { get; set; }
    }
}
