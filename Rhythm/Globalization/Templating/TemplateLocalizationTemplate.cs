using Rhythm.Text.Templating;

namespace Rhythm.Globalization.Templating
{
    /// <summary>
    /// TemplateLocalizationTemplate
    /// </summary>
    /// <typeparam name="TModel"></typeparam>
    public class TemplateLocalizationTemplate<TModel> : TemplateBase<TModel>
    {

    }
}
