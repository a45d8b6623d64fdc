/*
 * Holds a display-name template for a type, in which the placeholders "<`1>", "<`2>", and so on
 * are replaced in order by the display names of the type's generic arguments. An argument with its
 * own TypeDisplayAttribute is formatted recursively; any other argument contributes its Type.Name.
 */
using System;
using Rhythm.Reflection;

namespace Rhythm {
    public class TypeDisplayAttribute : Attribute {

        public string Name {
            get; set;
        }

        public string GetFormatedName(Type type) {
            if (type == null) {
                throw new ArgumentNullException(nameof(type));
            }
            var name = this.Name;
            if (name == null) {
                return null;
            }
            var genericArgumentTypes = type.GetGenericArguments();
            if (genericArgumentTypes != null && genericArgumentTypes.Length != 0) {
                for (int i = 0; i < genericArgumentTypes.Length; ++i) {
                    var gType = genericArgumentTypes[i];
                    var gTypeAttr = gType.GetAttribute<TypeDisplayAttribute>(true);
                    var gTypeName = gTypeAttr == null ? gType.Name : gTypeAttr.GetFormatedName(gType);
                    // For example, Name "Page of <`1>" on Paged<int> becomes "Page of Int32". If a
                    // nested argument's template yields null, Replace removes the placeholder.
                    name = name.Replace("<`" + (i + 1) + ">", gTypeName);
                }
            }
            return name;
        }
    }
}
