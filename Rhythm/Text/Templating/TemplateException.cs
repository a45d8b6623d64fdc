/*
 * Template failure exception that can carry the TemplateDef involved. When serialized, the
 * definition's runtime type is stored under "_TemplateType" and the definition under "Template" as
 * that type. The deserializing constructor reads the type first and restores the definition only
 * when a type was stored.
 */
using System;
using System.Runtime.Serialization;

namespace Rhythm.Text.Templating
{
    [Serializable]
    public class TemplateException : Exception
    {
        public TemplateException()
        {
        }

        public TemplateException(string message)
            : base(message)
        {
        }

        public TemplateException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        public TemplateException(string message, Exception innerException, TemplateDef def)
            : base(message, innerException)
        {
            Template = def;
        }

        protected TemplateException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            Type templateType = (Type)info.GetValue("_TemplateType", typeof(Type));

            if (templateType != null)
            {

                Template = (TemplateDef)info.GetValue("Template", templateType);
            }

        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            base.GetObjectData(info, context);
            if (Template != null)
            {

                // The runtime type is stored so a TemplateDef subclass is read back as that
                // subclass.
                info.AddValue("_TemplateType", Template.GetType(), typeof(Type));
                info.AddValue("Template", Template, Template.GetType());
            }
        }

        public TemplateDef Template { get; set; }
    }
}
