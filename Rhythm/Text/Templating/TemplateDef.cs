/*
 * Template code with optional extra namespaces and assembly paths for compiling it;
 * TemplateUtility2 treats a null array as empty.
 */
using Rhythm.IO;

namespace Rhythm.Text.Templating
{
    public class TemplateDef
    {
        public IStringContent Code { get; set; }

        public string[] Namespaces { get; set; }

        public string[] Assemblies { get; set; }

    }
}
