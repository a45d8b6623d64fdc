/*
 * Renders a localized text from a template definition. The template is compiled on the first
 * Handle call, from TemplateDef or, when that is null, from the plain Template string, and each
 * call renders a TemplateLocalizationModel carrying the arguments. When the definition is static,
 * the first rendered result is cached and returned from then on.
 */
using System;
using Rhythm.Text;
using Rhythm.Text.Templating;

namespace Rhythm.Globalization.Templating
{
    /// <summary>
    /// 支持模板的文本处理器
    /// </summary>
    public class TemplateLocalizationHandler : ILocalizationHandler
    {
        /// <summary>
        /// Cache for static definitions; null until the first render.
        /// </summary>
        string noArgsResult;
        TemplateLocalizationDef rz;
        bool isStatic;
        Type[] argTypes;
        /// <summary>
        /// Compiled once, lazily, by EnsureTemplate.
        /// </summary>
        ITemplateRender<TemplateLocalizationModel> tpl;

        /// <summary>
        /// 初始化 TemplateLocalizationHandler
        /// </summary>
        /// <param name="tpldef"></param>
        public TemplateLocalizationHandler(TemplateLocalizationDef tpldef)
        {
            if (tpldef == null)
            {
                throw new ArgumentNullException(nameof(tpldef));
            }

            this.rz = tpldef;
            isStatic = tpldef.IsStatic;
        }

        ///<summary>
        /// 无参数处理本地化文本
        ///</summary>
        ///<returns>本地化后的文本</returns>
        public string Handle()
        {
            EnsureTemplate();

            Validate();
            if (isStatic)
            {
                if (noArgsResult != null)
                {
                    return noArgsResult;
                }
                else
                {
                    // Caching relies on a non-null render result; a null result is rendered again
                    // on the next call.
                    return noArgsResult = tpl.Render(new TemplateLocalizationModel());
                }
            }
            else
            {
                return tpl.Render(new TemplateLocalizationModel());
            }
        }

        ///<summary>
        /// 有参数处理本地化文本
        ///</summary>
        ///<param name="args">参数列表</param>
        ///<returns>本地化后的文本</returns>
        public string Handle(params object[] args)
        {
            EnsureTemplate();

            Validate();
            // For a static definition the cache is shared with the no-argument overload, so
            // whichever call renders first fixes the text and later args are not used.
            if (isStatic)
            {
                if (noArgsResult != null)
                {
                    return noArgsResult;
                }
                else
                {
                    return noArgsResult = tpl.Render(new TemplateLocalizationModel(args));
                }
            }
            return tpl.Render(new TemplateLocalizationModel(args));

        }

        private void EnsureTemplate()
        {
            if (tpl == null)
            {
                // A TemplateDef, when set, takes precedence over the Template string.
                var templateDef = rz.TemplateDef;
                if (templateDef == null)
                {
                    templateDef = new TemplateDef();
                    templateDef.Code = StringContent.FromString(rz.Template);
                }
                var def = templateDef;
                tpl = TemplateUtility2.Compile<TemplateLocalizationTemplate<TemplateLocalizationModel>, TemplateLocalizationModel>(def);
            }
        }

        private void Validate()
        {
            if (argTypes != null)
            {
                if (argTypes.Length != 0)
                {

                }
            }
        }

        ///<summary>
        /// 初始化处理器
        ///</summary>
        ///<param name="key">文本的 key</param>
        public void Initialize(string key)
        {

        }
    }
}
