/*
 * Lists the licensable features as bit-valued enum members and maps each paid one to the text used
 * as its key in a license's feature list; LicenseValidator walks every enum value and looks each
 * name up.
 */
namespace EvviRex.LicenseHelper
{
    using System.IO;

    /// <summary>
    /// Product features
    /// </summary>
    [System.Flags]
    public enum ProductFeatures
    {
        Free = 0,
        /// <summary>
        /// Takes the implicit value 1, following Free = 0.
        /// </summary>
        ExportAnimations,
        Pro = 2,
        BGL = 4,
        AGN = 8,
        OBJXYZ = 16,
        QMIDOptions = 32,
        Obj2AGNImporter = 64,
        TerrainOps = 128,
        XSCENERY_EDITOR = 256
    }

    public static class ProductFeatureNames
    {
        public static string GetName(ProductFeatures feat)
        {
            switch (feat)
            {
                case ProductFeatures.ExportAnimations: return "Export Animations";
                case ProductFeatures.Pro: return "Pro";
                case ProductFeatures.BGL: return "BGL";
                case ProductFeatures.AGN: return "AGN";
                case ProductFeatures.OBJXYZ: return "OBJ XYZ";
                case ProductFeatures.QMIDOptions: return "QMID Options";
                case ProductFeatures.Obj2AGNImporter: return "Obj2AGN Importer";
                case ProductFeatures.TerrainOps: return "Terrain Operations";
                case ProductFeatures.XSCENERY_EDITOR: return "XScenery Editor";
            }
            // Reached for Free and for combined flag values, which have no license name.
            throw new InvalidDataException("Unexpected product feature");
        }
    }
}
