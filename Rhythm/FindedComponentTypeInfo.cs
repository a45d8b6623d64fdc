/*
 * Pairs a component type with its implementation type; hashing uses the implementation type, falls
 * back to the component type, and gives 0 when both are null.
 */
namespace Rhythm
{
    using System.Diagnostics;

    [DebuggerDisplay("ComponentType = {ComponentType}, ImpType = {ImpType}")]
    public struct FindedComponentTypeInfo
    {
        public System.Type ComponentType { get; set; }

        public System.Type ImpType { get; set; }

        public override int GetHashCode() => (this.ImpType ?? this.ComponentType)?.GetHashCode() ?? 0;

#pragma warning disable 824
        public override bool Equals(object obj) => base.Equals(obj);
#pragma warning restore 824
    }
}
