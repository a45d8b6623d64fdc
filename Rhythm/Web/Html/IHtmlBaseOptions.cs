/*
 * Internal contract giving HTML option types Class, Id and Tag.
 */
namespace Rhythm.Web.Html
{
    /// <summary>
    /// 表示一个标记接口。
    /// </summary>
    internal interface IHtmlBaseOptions
    {
        string Class { get; set; }

        string Id { get; set; }
        string Tag { get; set; }
    }
}
