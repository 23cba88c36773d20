/*
 * Copies a glTF material's rain-options extension onto a data-model Material, turning rain on and
 * taking the drop scale and backface flag when they are given.
 */
using EvviRex.Object.DataModel;
using EvviRex.Utils.glTf;
using EvviRex.Coordinates;
using System;
using System.Dynamic;
using System.Numerics;
using EvviRex.Geometry;
using Material = EvviRex.Object.DataModel.Material;

namespace EvviRex.Object.Reader;

public partial class GlTfReader:ObjectReader
{
    private static void ProcessMaterialRain(dynamic material, Material mat)
    {
        if (material.extensions.ASOBO_material_rain_options != null)
        {
            mat.ReceiveRain = true;
            // Each option is copied only when present, so an absent value leaves mat's existing
            // setting as it was.
            if (material.extensions.ASOBO_material_rain_options.rainDropScale != null)
            {
                // The dynamic value is converted at runtime, so a value that cannot become a
                // double makes this cast fail.
                mat.RainDropScale = (double)material.extensions.ASOBO_material_rain_options.rainDropScale;
            }
            if (material.extensions.ASOBO_material_rain_options.rainDropSide != null)
            {
                mat.RainOnBackface = (bool)material.extensions.ASOBO_material_rain_options.rainDropSide;
            }
        }
    }
}
