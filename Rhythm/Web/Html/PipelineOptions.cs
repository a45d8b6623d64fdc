using System;

namespace Rhythm.Web.Html
{
    /// <summary>
    /// Holds a pipeline instance together with its input and output types and an untyped Handler,
    /// so that pipelines with different generic arguments can be kept and called side by side.
    /// </summary>
    internal class PipelineOptions
    {
        public object Pipeline;

        public Type InType;

        public Type OutType;

        public Func<object, object> Handler;
    }
}
