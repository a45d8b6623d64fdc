/*
 * Supplies option lists for select inputs in two forms: Items holds a ready list, while ItemsFunc
 * builds the list on demand, so the data is read when it is called rather than when the provider
 * is made. The factory methods pick one form: collection overloads convert at once, factory and
 * repository overloads wrap the conversion in a delegate, and the enum overload lists enum
 * members. Collections are converted by CreateItems and enums by GetEnumSelectListItems, each
 * giving one SelectListItem with text and value per entry.
 */
using Rhythm.Data;
using Rhythm.Data.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Rhythm.Web.Html
{
    /// <summary>
    /// 选择框表单值 Provider。
    /// </summary>
    public class SelectFormValueProvider : FormValueProvider
    {
        public override string Type => "select";

        private System.Func<IEnumerable<Microsoft.AspNetCore.Mvc.Rendering.SelectListItem>> itemsFunc;
        private IEnumerable<Microsoft.AspNetCore.Mvc.Rendering.SelectListItem> items;

        /// <summary>
        /// 是否空值
        /// </summary>
        public bool IsEmpty { get; set; }

        /// <summary>
        /// 项生成函数
        /// </summary>
        public System.Func<IEnumerable<Microsoft.AspNetCore.Mvc.Rendering.SelectListItem>> ItemsFunc
        {
            get => itemsFunc;
            set => itemsFunc = value;
        }

        /// <summary>
        /// 项
        /// </summary>
        public IEnumerable<Microsoft.AspNetCore.Mvc.Rendering.SelectListItem> Items
        {
            get => items;
            set => items = value;
        }

        public static SelectFormValueProvider Create(Func<IEnumerable<Microsoft.AspNetCore.Mvc.Rendering.SelectListItem>> itemsFunc)
        {
            return new SelectFormValueProvider { ItemsFunc = itemsFunc };
        }

        public static SelectFormValueProvider Create(IEnumerable<Microsoft.AspNetCore.Mvc.Rendering.SelectListItem> items)
        {
            return new SelectFormValueProvider { Items = items };
        }

        /// <summary>
        /// 根据集合延迟创建 Select 表单视图。
        /// </summary>
        public static SelectFormValueProvider CreateFromCollection<T>(Func<IEnumerable<T>> collectionFactory, Func<T, string> nameSelecter, Func<T, string> valueSelecter)
        {
            if (nameSelecter == null)
                throw new ArgumentNullException(nameof(nameSelecter));
            if (valueSelecter == null)
                throw new ArgumentNullException(nameof(valueSelecter));

            // Every call of itemsFunc calls collectionFactory again and rebuilds the array, since
            // nothing here caches the result. collectionFactory itself is not checked, so a null
            // factory only fails when itemsFunc runs.
            return new SelectFormValueProvider { itemsFunc = () => CreateItems(collectionFactory(), nameSelecter, valueSelecter) };
        }


        /// <summary>
        /// 根据集合创建 Select 表单视图。
        /// </summary>
        public static SelectFormValueProvider CreateFromCollection<T>(IEnumerable<T> collection, Func<T, string> nameSelecter, Func<T, string> valueSelecter)
        {
            if (nameSelecter == null)
                throw new ArgumentNullException(nameof(nameSelecter));
            if (valueSelecter == null)
                throw new ArgumentNullException(nameof(valueSelecter));

            // A null collection yields a provider whose Items is null rather than an empty list.
            if (collection == null)
            {
                return new SelectFormValueProvider { Items = null };
            }
            else
            {
                var items = CreateItems(collection, nameSelecter, valueSelecter);

                return new SelectFormValueProvider { Items = items };
            }
        }

        public static SelectFormValueProvider CreateFromEntity<TEntiy>()
            where TEntiy : class, IEntity, IFormattable
        {
            // The repository query sits inside the delegate, so it runs each time ItemsFunc is
            // called and not when this method runs.
            return CreateFromEntity<TEntiy>(() => RepositoryManager.Default.Current.For<TEntiy>().List());
        }

        /// <summary>
        /// 生成带空值的下拉框。
        /// </summary>
        public static SelectFormValueProvider CreateFromEntity<TEntiy>(IEnumerable<TEntiy> collection)
            where TEntiy : IEntity, IFormattable
        {
            // Text comes from the entity's IFormattable.ToString with format "DisplayName" and a
            // null provider; the value is the Id's string form.
            return CreateFromCollection(collection, x => x.ToString("DisplayName", null), x => x.Id.ToString());
        }

        public static SelectFormValueProvider CreateFromEntity<TEntiy>(Func<IEnumerable<TEntiy>> collectionFactory)
            where TEntiy : IEntity, IFormattable
        {
            return new SelectFormValueProvider { itemsFunc = () => CreateItems(collectionFactory(), x => x.ToString("DisplayName", null), x => x.Id.ToString()) };


        }

        public static SelectFormValueProvider CreateFromEntity<TEntiy>(IEnumerable<TEntiy> collection, Func<TEntiy, string> nameSelecter)
            where TEntiy : IEntity
        {
            return CreateFromCollection(collection, nameSelecter, x => x.Id.ToString());

        }

        public static SelectFormValueProvider CreateFromEntity<TEntiy>(Func<IEnumerable<TEntiy>> collectionFactory, Func<TEntiy, string> nameSelecter)
            where TEntiy : IEntity
        {
            // nameSelecter is checked now, because inside the delegate a null one would only fail
            // when the list is built.
            if (nameSelecter == null)
                throw new ArgumentNullException(nameof(nameSelecter));

            return new SelectFormValueProvider { itemsFunc = () => CreateItems(collectionFactory(), nameSelecter, x => x.Id.ToString()) };
        }



        private static Microsoft.AspNetCore.Mvc.Rendering.SelectListItem[] CreateItems<TEntiy>(IEnumerable<TEntiy> collection, Func<TEntiy, string> nameSelecter, Func<TEntiy, string> valueSelecter)
        {
            int index = 0;
            // The array is sized by Count() and filled in enumeration order, so entry i holds the
            // i-th element. Example: entities with Ids 5 and 7 give the values "5" and "7" in that
            // order.
            var items = new Microsoft.AspNetCore.Mvc.Rendering.SelectListItem[collection.Count()];
            foreach (var item in collection)
            {
                items[index] = new Microsoft.AspNetCore.Mvc.Rendering.SelectListItem { Text = nameSelecter(item), Value = valueSelecter(item) };
                index++;
            }
            return items;
        }

        /// <summary>
        /// 根据枚举创建 Select 表单视图。
        /// </summary>
        public static SelectFormValueProvider CreateFromEnum<TEnum>()
            where TEnum : struct
        {
            // The list is computed once, when the provider is created.
            var items = GetEnumSelectListItems<TEnum>();
            return new SelectFormValueProvider { Items = items };
        }

        public static Microsoft.AspNetCore.Mvc.Rendering.SelectListItem[] GetEnumSelectListItems<TEnum>()
            where TEnum : struct
        {
            // Enum.GetValues throws ArgumentException when TEnum is a struct that is not an enum,
            // and returns the members ordered by their underlying values.
            var items = Enum.GetValues(typeof(TEnum));
            var result = new Microsoft.AspNetCore.Mvc.Rendering.SelectListItem[items.Length];

            for (int i = 0; i < result.Length; i++)
            {
                var item = items.GetValue(i);
                // The value is the member name, not its number, and the text falls back to that
                // name when GetDisplayName returns null. Example: a member Red = 1 with no display
                // name gives Text "Red" and Value "Red".
                result[i] = new Microsoft.AspNetCore.Mvc.Rendering.SelectListItem { Text = ((TEnum)item).GetDisplayName() ?? item.ToString(), Value = item.ToString() };
            }

            return result;
        }
    }
}
