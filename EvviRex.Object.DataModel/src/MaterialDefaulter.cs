/*
 * Resets to default values each public property of a material that neither the property nor its
 * synonym supports in the given view mode. Defaults come from a freshly constructed instance of
 * the material's runtime type. AttributeSupportsVersion decides support for each property.
 */
using EvviRex.Utils;
using System;
using System.Reflection;

namespace EvviRex.Object.DataModel
{
    public static class MaterialDefaulter
    {
        public static void SetDefaultNotSupportedAttributes(Material material,MaterialViewMode viewMode)
        {
            Type materialType = material.GetType();
            // The runtime type needs a public parameterless constructor, and the property values
            // it sets are the defaults copied below.
            object defaultInstance = Activator.CreateInstance(materialType);

            foreach (PropertyInfo propInfo in materialType.GetProperties())
            {
                bool hasVersionAttribute = AttributeSupportsVersion(propInfo, viewMode);

                var synonymAttributes = propInfo.GetCustomAttributes(typeof(MaterialSynonym), true);
                bool hasSynonym = synonymAttributes.Length > 0;
                bool synonymHasVersionAttribute = false;

                if (hasSynonym)
                {
                    // Only the first synonym attribute is read, and the property it names must
                    // exist on the material type.
                    string synonymProperyName = (synonymAttributes[0] as MaterialSynonym).GetSynonym();
                    synonymHasVersionAttribute = AttributeSupportsVersion(materialType.GetProperty(synonymProperyName), viewMode);
                }
                // Example: if the property is unsupported but its synonym is supported, the value
                // is kept; if both are unsupported, it is overwritten.
                if (!(hasVersionAttribute || synonymHasVersionAttribute))
                {
                    object defaultValue = propInfo.GetValue(defaultInstance);
                    propInfo.SetValue(material, defaultValue);
                }
            }
        }
        private static bool AttributeSupportsVersion(PropertyInfo propertyInfo, MaterialViewMode viewMode)
        {
            var attributes = propertyInfo.GetCustomAttributes(typeof(SupportedAttribute<MaterialViewMode>), true);
            bool hasSupportedAttribute = attributes.Length > 0;
            // A property without the attribute counts as supported and is never reset; only the
            // first attribute found is asked.
            bool supportsVersion = true;
            if (hasSupportedAttribute)
            {
                supportsVersion = (attributes[0] as SupportedAttribute<MaterialViewMode>).Supports(viewMode);
            }
            return supportsVersion;
        }
    }
}
