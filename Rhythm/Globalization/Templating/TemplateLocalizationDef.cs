using Rhythm.Text.Templating;

namespace Rhythm.Globalization.Templating
{
    /// <summary>
    /// 支持模板的文本定义
    /// </summary>
    public class TemplateLocalizationDef : LocalizationDef
    {
        /// <summary>
        /// 扩展定义
        /// </summary>
        public TemplateDef TemplateDef { get; set; }

        /// <summary>
        /// 模板字符串
        /// </summary>
        public string Template { get; set; }
    }
}
