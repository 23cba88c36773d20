namespace EvviRex.LicenseHelper
{
    using System.IO;

    /// <summary>
    /// Product features
    /// </summary>
    public enum ProductFeatures
    {
        Free = 0,
        /// <summary>
        /// Each non-Free value needs a name in ProductFeatureNames.GetName, or building the feature
        /// table throws.
        /// </summary>
        ExportAnimations
    }

    public static class ProductFeatureNames
    {
        public static string GetName(ProductFeatures feat)
        {
            switch (feat)
            {
                case ProductFeatures.ExportAnimations: return "Export Animations";
            }
            // Free has no name and reaches here, so callers must skip it.
            throw new InvalidDataException("Unexpected product feature");
        }
    }
}
