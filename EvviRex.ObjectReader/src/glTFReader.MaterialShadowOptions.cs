/*
 * Copies the noCastShadow flag from a glTF material's ASOBO_material_shadow_options extension into
 * the Material's NoShadow setting.
 */
using static EvviRex.ObjectReader.LogWriter;
using EvviRex.Interfaces;
using EvviRex.ObjectModel3D;
using Newtonsoft.Json.Linq;
using EvviRex.Utils;
using EvviRex.ObjectReader.HelpClasses;

#nullable disable 
namespace EvviRex.ObjectReader;

public partial class glTFReader : ISceneryReader, TransmitEventLogMessage, TransmitProgressMessage
{
    private void ProcessMaterialShadowOptions(dynamic material, Material mat)
    {
        // If the extension or its flag is absent, NoShadow keeps its existing value.
        if (material.extensions.ASOBO_material_shadow_options != null)
        {
            if (material.extensions.ASOBO_material_shadow_options.noCastShadow != null)
            {
                // The explicit bool cast converts the JSON value.
                mat.NoShadow = (bool) material.extensions.ASOBO_material_shadow_options.noCastShadow;
            }
        }
    }
}
