/*
 * Copies the optional windshield extension of one glTF material onto a Material: rain drop scale,
 * four wiper states and a wiper mask texture. Each value is assigned only when the dynamic lookup
 * gives a non-null result, so keys missing from the JSON leave the Material's current values
 * unchanged. The mask's texture index is cast to int and resolved through GetTexture.
 */
using EvviRex.Object.DataModel;

namespace EvviRex.Object.Reader;

public partial class GlTfReader : ObjectReader
{
    /// <summary>
    /// The dynamic material object supplies the values, and mat is updated in place. Nothing is
    /// returned. The null-conditional on wiperMaskTexture means a mask object with no index is
    /// skipped, as is a missing one.
    /// </summary>
    private void ProcessMaterialWindshield(dynamic material, Material mat)
    {
        //glTF Windshield
        if (material.extensions.ASOBO_material_windshield != null)
        {
            //rainDropScale               
            if (material.extensions.ASOBO_material_windshield.rainDropScale != null)
                mat.RainDropScale = material.extensions.ASOBO_material_windshield.rainDropScale;

            //Wiper1State
            if (material.extensions.ASOBO_material_windshield.wiper1State != null)
                mat.Wiper1State = material.extensions.ASOBO_material_windshield.wiper1State;

            //Wiper2State
            if (material.extensions.ASOBO_material_windshield.wiper2State != null)
                mat.Wiper2State = material.extensions.ASOBO_material_windshield.wiper2State;

            //Wiper3State
            if (material.extensions.ASOBO_material_windshield.wiper3State != null)
                mat.Wiper3State = material.extensions.ASOBO_material_windshield.wiper3State;

            //Wiper4State
            if (material.extensions.ASOBO_material_windshield.wiper4State != null)
                mat.Wiper4State = material.extensions.ASOBO_material_windshield.wiper4State;

            //The wiper mask texture is stored like any other texture in 'textures' and 'images'.
            if (material.extensions.ASOBO_material_windshield.wiperMaskTexture?.index != null)
                mat.WiperMaskTexture = GetTexture((int)material.extensions.ASOBO_material_windshield.wiperMaskTexture.index);
        }
    }
}
