/*
 * Holds a search area's options, and in Build flattens the simple search items into three parallel
 * arrays, property info, property name and display name, with one entry per item in list order.
 * The advanced part stays a tree in Advanced, and Build does not touch it.
 */
using Rhythm.Data.Linq;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;

namespace Rhythm.Web.Html
{
    public class DataTableSearchSetOptions<TModel>
    {
        public SearchGroupOptions<TModel> Advanced { get; set; }

        /// <summary>
        /// 简单搜索项的 PE
        /// </summary>
        public PropertyInfo[] SimpleItemsProperties { get; set; }

        /// <summary>
        /// 简单搜索项的属性名
        /// </summary>
        public string[] SimpleItemsPropertiesNames { get; set; }

        /// <summary>
        /// 简单搜索项的属性显示名
        /// </summary>
        public string[] SimpleItemsPropertiesDisplayNames { get; set; }

        public List<SearchItemOptions<TModel>> SimpleItems = new List<SearchItemOptions<TModel>>();

        public Dictionary<string, IHasPropertyOptions> AdvancedMap { get; internal set; }

        public DataTableSearchSetOptions<TModel> Build()
        {
            List<SearchItemOptions<TModel>> simpleItems = SimpleItems;
            // If SimpleItems is null, the three arrays keep their earlier values.
            if (simpleItems != null)
            {
                int len = simpleItems.Count;
                var pis = new PropertyInfo[len];
                var names = new string[len];
                var disnames = new string[len];
                for (int i = 0; i < len; i++)
                {
                    var item = simpleItems[i];
                    var pi = item.PropertyInfo;
                    pis[i] = pi;
                    names[i] = pi.Name;
                    var dis = item.DisplayAttribute;
                    var disname = item.DisplayNameAttribute;
                    var disname1 = item.Title;
                    // Display name precedence is Title, then DisplayNameAttribute.DisplayName,
                    // then DisplayAttribute.Name, then the item's Name. Example: with no Title and
                    // a DisplayName attribute of "Customer", the entry is "Customer" even when a
                    // Display attribute is also present.
                    disnames[i] = disname1 ?? (disname != null ? disname.DisplayName : (dis != null ? dis.Name : item.Name));
                }
                SimpleItemsProperties = pis;
                SimpleItemsPropertiesNames = names;
                SimpleItemsPropertiesDisplayNames = disnames;
            }
            return this;
        }
    }
}
