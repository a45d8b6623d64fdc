using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using System.Reflection;

namespace Rhythm.Data.Linq
{
    /// <summary>
    /// 表示一个可获取属性访问器的选项。
    /// </summary>
    public interface IHasPropertyOptions
    {
        /// <summary>
        /// 获取属性访问器所关联的显示特性。
        /// </summary>
        /// <remarks>
        /// 如果属性访问器上没有关联显示特性，则该属性的值为 <c>null</c>。
        /// </remarks>
        DisplayAttribute DisplayAttribute { get; set; }

        /// <summary>
        /// 获取属性访问器所关联的显示名称特性。
        /// </summary>
        /// <remarks>
        /// 如果属性访问器上没有关联显示名称特性，则该属性的值为 <c>null</c>。
        /// </remarks>
        DisplayNameAttribute DisplayNameAttribute { get; set; }

        /// <summary>
        /// 获取当前属性访问器对应的原始 Lambda 表达式。
        /// </summary>
        /// <remarks>
        /// 如果属性访问器是通过 DynamicExpression 模块创建的，则该属性的值为 <c>null</c>。
        /// </remarks>
        LambdaExpression Expression { get; set; }

        /// <summary>
        /// 获取声明当前属性访问器所属属性的类型。若当前属性访问器是复合属性访问器，则声明类型可能是该复合属性的祖先类型。
        /// </summary>
        Type DeclaringType { get; set; }

        /// <summary>
        /// 获取当前属性访问器的简称，不包括其所有父属性访问器的属性名。
        /// </summary>
        /// <example>如果当前属性访问器对应“Parent.Name”属性，则该属性的值为“Name”。</example>
        string Name { get; set; }

        /// <summary>
        /// 获取当前属性访问器的全称，包括其所有父属性访问器的属性名。
        /// </summary>
        /// <example>如果当前属性访问器对应“Parent.Name”属性，则该属性的值为“Parent.Name”。</example>
        string FullName { get; set; }

        /// <summary>
        /// 获取属性访问器的标题。
        /// </summary>
        string Title { get; set; }

        /// <summary>
        /// 获取属性访问器对应的属性信息。
        /// </summary>
        /// <remarks>
        /// <para>该属性值仅表示当前属性访问器所对应的请求属性，而不是表示根据请求属性访问的真实属性。</para>
        /// <para>例如，若 C.Subject 为一导航属性，那么 C.Subject.Name 属性的真实属性信息可能会与该属性的值不同。</para>
        /// </remarks>
        PropertyInfo PropertyInfo { get; set; }

        /// <summary>
        /// 获取属性访问器的输出类型。
        /// </summary>
        Type PropertyType { get; set; }
    }
}
