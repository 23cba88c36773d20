namespace EvviRex.Utils
{
    /// <summary>
    /// Marks a setting or property with the values (file formats, view modes, light types) it
    /// applies to. Listing none means it applies to all.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class SupportedAttribute<T> : Attribute
    {
        readonly T[] supported;

        public SupportedAttribute(params T[] supported) => this.supported = supported;

        public bool Supports(T value) => supported.Length == 0 || supported.Contains(value);

        public bool IntersectsWith(IEnumerable<T> values) => values.Any(Supports);
    }
}
