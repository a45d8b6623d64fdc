/*
 * Describes a tree node with child nodes, a Data.Linq junction type and an Id.
 */
using System.Collections.Generic;
using Rhythm.Web.Html;

namespace Rhythm.Web.Html
{
    /// <summary>
    /// 表示一个节点。
    /// </summary>
    public interface INode
    {
         List<INode> Nodes { get; set; }

        Data.Linq.JunctionType JunctionType { get; set; }

        string Id { get; set; }
    }
}
