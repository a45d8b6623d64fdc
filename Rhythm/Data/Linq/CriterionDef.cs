using System;

namespace Rhythm.Data.Linq
{
    /// <summary>
    /// One search condition: an HQL fragment with a single '?' for the value, the value as text
    /// and the type it converts to. UT.Parse drops it when the text is empty or does not convert.
    /// </summary>
    public class CriterionDef
    {
        /// <summary>
        /// hql部分, e.g. "Age &gt;= ?"
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// 值
        /// </summary>
        public string ValueString { get; set; }

        /// <summary>
        /// 值的类型; a string value is matched with like, as "%value%".
        /// </summary>
        public Type ValueType { get; set; }

        /// <summary>
        /// And or Or; the default 0 is neither and is refused when the query is built.
        /// </summary>
        public JunctionType JunctionType { get; set; }
    }
}
