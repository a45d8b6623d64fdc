/*
 * Builds a key such as "A.B.Foo#main#" from a type's full name and a name.
 */
using System;

namespace Rhythm
{
    public class DependencyUtility
    {
        public static string Named(Type type, string name)
        {
            return type.FullName + "#" + name + "#";
        }
    }
}
