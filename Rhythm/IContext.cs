using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Rhythm.Context;
using Rhythm.Diagnostics.Trace;
using Rhythm.Globalization;
using System;
using System.Collections.Generic;

namespace Rhythm
{
    /// <summary>
    /// 表示一个上下文的接口
    /// </summary>
    public interface IContext : IDisposable, ITraceFactory
    {
        /// <summary>
        /// Http上下文
        /// </summary>
        [JsonIgnore]
		HttpContext HttpContext { get; set; }

	    /// <summary>
	    /// 当前区域
	    /// </summary>
	    Culture Culture { get; set; }

        /// <summary>
        /// 额外的数据
        /// </summary>
        IDictionary<object, object> Items { get; set; }

        /// <summary>
        /// 曾经请求中发生过错误时此属性为真
        /// </summary>
        bool HasError { get; }

		/// <summary>
		/// 此属性为强类型的组件对象提供必要的支持[服务]
		/// </summary>
		[JsonIgnore]
		ContextServiceProvider ServiceProvider { get; }

		/// <summary>
		/// 创建一个子上下文
		/// </summary>
		/// <returns></returns>
		IContext CreateChildContext();

		/// <summary>
		/// 此属性返回此上下文生成的全部用于日志功能的Trace列表
		/// </summary>
		IReadOnlyList<ITrace> Traces { get; }

		/// <summary>
		/// 此属性返回此上下文包含的全部子上下文
		/// </summary>
		IReadOnlyList<IContext> Childs { get; }

    }

}
