using Microsoft.AspNetCore.Mvc.ModelBinding;
using System;

namespace Rhythm.Web
{
    #region IApiActionResultData
    /// <summary>
    /// <para>表示一个接口FORM形式Action的返回值。</para>
    /// </summary>
    public interface IApiActionResultData
    {
        /// <summary>
        /// 状态标记。在HTML5上下文中，该值将被写入Response.Status
        /// </summary>
        Int32 StatusCode { get; set; }

        /// <summary>
        /// 获取或设置附加数据中的跳转的Url地址
        /// </summary>
        String Redirect { get; set; }
        /// <summary>
        /// 获取附加数据信息
        /// </summary>
        String Message { get; set; }
        /// <summary>
        /// 获取附加数据信息
        /// </summary>
        String OperationStatus { get; set; }
        /// <summary>
        /// 获取ASP.NET MVC强类型验证错误信息
        /// </summary>
        ModelStateDictionary ModelState { get; set; }

        /// <summary>
        /// 获取设置附加数据中返回的数据集
        /// </summary>
        Object Data { get; set; }
    }
    #endregion

    #region IApiActionResultData<T>
    /// <summary>
    /// <para>表示一个接口FORM形式Action的返回值。</para>
    /// </summary>
    /// <typeparam name="T">附加数据Data的类型</typeparam>
    public interface IApiActionResultData<T> : IApiActionResultData
    {
        /// <summary>
        /// 获取设置附加数据中返回的数据集
        /// </summary>
        new T Data { get; set; }
    }
    #endregion

}
