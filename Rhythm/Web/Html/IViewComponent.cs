using System;

namespace Rhythm.Web.Html
{
    /// <summary>
    /// 表示一个视图组件。
    /// </summary>
    public interface IViewComponent
    {
        /// <summary>
        /// 获取组件所关联的模型类型。
        /// </summary>
        Type ModelType { get; }
    }
}
