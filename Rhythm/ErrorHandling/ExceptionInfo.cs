using System.Reflection;
using System.Runtime.Serialization;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using System.Collections.Generic;

namespace Rhythm.ErrorHandling
{
    /// <summary>
    /// 表示异常的信息
    /// </summary>
    [System.Serializable]
    public class ExceptionInfo : ISerializable
    {
        /// <summary>
        /// 初始化 ExceptionInfo 类的新实例
        /// </summary>
        public ExceptionInfo()
        {

        }

        /// <summary>
        /// 用序列化数据初始化 ExceptionInfo 类的新实例。
        /// </summary>
        /// <param name="info">包含要反序列化的对象关的序列化数据 System.Runtime.Serialization.SerializationInfo</param>
        /// <param name="context">此序列化的目标. System.Runtime.Serialization.StreamingContext</param>
        protected ExceptionInfo(SerializationInfo info, StreamingContext context)
        {
            // Only ExceptionId and ModelState survive serialization; every other property comes
            // back at its default after a round trip.
            this.ExceptionId = info.GetString("ExceptionId");
            this.ModelState = (ModelStateDictionary)info.GetValue("ModelState", typeof(ModelStateDictionary));
        }

        /// <summary>
        /// 填充包含实例序列化其所需的数据的指定 System.Runtime.Serialization.SerializationInfo。
        /// </summary>
        /// <param name="info">为此请求填充数据. System.Runtime.Serialization.SerializationInfo。</param>
        /// <param name="context">此序列化的目标. System.Runtime.Serialization.StreamingContext。</param>
        /// <exception cref="System.ArgumentNullException"></exception>

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Guard first so a null info fails with the parameter name rather than inside
            // AddValue.
            if (info == null)
            {
                throw new System.ArgumentNullException("info");
            }
            info.AddValue("ExceptionId", this.ExceptionId);
            info.AddValue("ModelState", this.ModelState, typeof(ModelStateDictionary));
        }

        /// <summary>
        /// 获取异常 Id
        /// </summary>
        public string ExceptionId { get; internal set; }


        /// <summary>
        /// 获取或设置 异常代码
        /// </summary>
        public string ErrorCode { get; set; }

        /// <summary>
        /// 获取或设置 异常 自定义错误消息（用于展示给用户）
        /// </summary>
        public string CustomErrorMessage { get; set; }

        /// <summary>
        /// 获取或设置 异常描述
        /// </summary>
        public string Description { get; set; }


        /// <summary>
        /// 获取或设置 类型
        /// </summary>
        public ExceptionStatus ExceptionStatus { get; set; }


        /// <summary>
        /// Name of whoever already handled this exception; no shown code here sets or reads it.
        /// </summary>
        public string AlreadyHandledBy { get; set; }

        /// <summary>
        /// 获取异常采集时的方法调用链
        /// </summary>
        public string InvocationTrace { get; set; }

        /// <summary>
        /// 异常是否第一次采集到。
        ///  = true 时.  是在第一次采集阶段
        ///  = false 是 第二次或以上 补充细节
        /// </summary>
        public bool IsFirstCatched { get; set; }

        /// <summary>
        /// 获取或设置 异常的严重性
        /// </summary>

        public ExceptionSeverity Severity { get; set; }

        /// <summary>
        /// 获取或设置 模型状态. 
        /// </summary>
        public ModelStateDictionary ModelState { get; set; }

        /// <summary>
        /// 获取或设置 相关背景数据
        /// </summary>
        public Dictionary<string, object> Items { get; set; } = new Dictionary<string, object>();



        /// <summary>
        /// Assembly and Type are not written by GetObjectData, so they are lost when this object is
        /// serialized.
        /// </summary>
        public Assembly Assembly { get; set; }
        public System.Type Type { get; set; }
    }



}
