using System.ComponentModel;

namespace EvviRex.Utils
{
    /// <summary>
    /// Shows an object in a PropertyGrid with some of its type's properties removed. Build one for
    /// the type, remove properties, then wrap each object with FromComponent.
    /// </summary>
    public class DynamicTypeDescriptor : CustomTypeDescriptor
    {
        readonly Type type;
        readonly List<PropertyDescriptor> properties;
        readonly object component;

        public DynamicTypeDescriptor(Type type) : this(type, TypeDescriptor.GetProperties(type).Cast<PropertyDescriptor>().ToList(), null)
        {
        }

        DynamicTypeDescriptor(Type type, List<PropertyDescriptor> properties, object component)
            : base(TypeDescriptor.GetProvider(type).GetTypeDescriptor(type, component))
        {
            this.type = type;
            this.properties = properties;
            this.component = component;
        }

        public void RemoveProperty(string name) => properties.RemoveAll(p => p.Name == name);

        /// <summary>
        /// A descriptor with the remaining properties of this one, showing the given object.
        /// </summary>
        public DynamicTypeDescriptor FromComponent(object component) => new DynamicTypeDescriptor(type, properties, component);

        public override PropertyDescriptorCollection GetProperties() => new PropertyDescriptorCollection(properties.ToArray());

        public override PropertyDescriptorCollection GetProperties(Attribute[] attributes) =>
            new PropertyDescriptorCollection(properties.Where(p => attributes == null || p.Attributes.Contains(attributes)).ToArray());

        public override object GetPropertyOwner(PropertyDescriptor pd) => component;
    }
}
