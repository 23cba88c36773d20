/*
 * Copies the settings of a glTF material's windshield_v3 extension onto an already-created
 * Material. Scalar fields such as roughness, opacity, scratches, rain and wiper values are copied
 * directly. Texture slots are resolved from their glTF index through GetTexture.
 */
using System;
using EvviRex.Object.DataModel;
using EvviRex.Texture.Object;
using EvviRex.Utils;
using EvviRex.Utils.glTf;

namespace EvviRex.Object.Reader
{
    public partial class GlTfReader : ObjectReader
    {
        /// <summary>
        /// The material argument is dynamic, so every member access and assignment is bound at run
        /// time. A value whose runtime type cannot convert to the target Material property fails
        /// when this method runs, not at compile time.
        /// </summary>
        private void ProcessMaterialWindshieldV3(dynamic material, Material mat)
        {
            // A material without this extension leaves mat unchanged. The check reads
            // material.extensions first, so that member must be reachable on the dynamic object.
            if (material.extensions.ASOBO_material_windshield_v3 == null) return;

            // Each field is copied only when it is non-null. A value that is absent or null keeps
            // whatever the Material already held, so fields set before this call survive.
            if (material.extensions.ASOBO_material_windshield_v3.detail1Rough != null)
                mat.Detail1Roughness = material.extensions.ASOBO_material_windshield_v3.detail1Rough;
            if (material.extensions.ASOBO_material_windshield_v3.detail2Rough != null)
                mat.Detail2Roughness = material.extensions.ASOBO_material_windshield_v3.detail2Rough;

            if (material.extensions.ASOBO_material_windshield_v3.detail1Opacity != null)
                mat.Detail1Opacity = material.extensions.ASOBO_material_windshield_v3.detail1Opacity;
            if (material.extensions.ASOBO_material_windshield_v3.detail2Opacity != null)
                mat.Detail2Opacity = material.extensions.ASOBO_material_windshield_v3.detail2Opacity;

            if (material.extensions.ASOBO_material_windshield_v3.microScratchesTiling != null)
                mat.MicroScratchesTiling = material.extensions.ASOBO_material_windshield_v3.microScratchesTiling;
            if (material.extensions.ASOBO_material_windshield_v3.microScratchesStrength != null)
                mat.MicroScratchesStrength = material.extensions.ASOBO_material_windshield_v3.microScratchesStrength;

            if (material.extensions.ASOBO_material_windshield_v3.detailNormalRefractScale != null)
                mat.DetailNormalRefractScale = material.extensions.ASOBO_material_windshield_v3.detailNormalRefractScale;

            if (material.extensions.ASOBO_material_windshield_v3.receiveRain != null)
                mat.ReceiveRain = material.extensions.ASOBO_material_windshield_v3.receiveRain;

            if (material.extensions.ASOBO_material_windshield_v3.wiperLines != null)
                mat.WiperLines = material.extensions.ASOBO_material_windshield_v3.wiperLines;
            if (material.extensions.ASOBO_material_windshield_v3.wiperLinesTiling != null)
                mat.WiperLinesTiling = material.extensions.ASOBO_material_windshield_v3.wiperLinesTiling;
            if (material.extensions.ASOBO_material_windshield_v3.wiperLinesStrength != null)
                mat.WiperLinesStrength = material.extensions.ASOBO_material_windshield_v3.wiperLinesStrength;

            if (material.extensions.ASOBO_material_windshield_v3.rainDropScale != null)
                mat.RainDropScale = material.extensions.ASOBO_material_windshield_v3.rainDropScale;

            if (material.extensions.ASOBO_material_windshield_v3.wiper1State != null)
                mat.Wiper1State = material.extensions.ASOBO_material_windshield_v3.wiper1State;

            // The ?. returns null when the texture object itself is missing, so the index is read
            // only when the object exists. The index is cast to int before it is passed to
            // GetTexture. For example, an index of 3 becomes GetTexture(3).
            if (material.extensions.ASOBO_material_windshield_v3.wiperMaskTexture?.index != null)
                mat.WiperMaskTexture = GetTexture((int)material.extensions.ASOBO_material_windshield_v3.wiperMaskTexture.index);

            if (material.extensions.ASOBO_material_windshield_v3.windshieldDetailNormalTexture?.index != null)
                mat.WindshieldDetailNormalTexture = GetTexture((int)material.extensions.ASOBO_material_windshield_v3.windshieldDetailNormalTexture.index);

            if (material.extensions.ASOBO_material_windshield_v3.scratchesNormalTexture?.index != null)
                mat.ScratchesNormalTexture = GetTexture((int)material.extensions.ASOBO_material_windshield_v3.scratchesNormalTexture.index);

            // The windshieldInsectsTexture key is stored on the InsectsAlbedoTexture property, so
            // the JSON key and the Material property name differ here.
            if (material.extensions.ASOBO_material_windshield_v3.windshieldInsectsTexture?.index != null)
                mat.InsectsAlbedoTexture = GetTexture((int)material.extensions.ASOBO_material_windshield_v3.windshieldInsectsTexture.index);

            // This slot follows the same index rule as the other textures and is written to
            // InsectsMaskTexture.
            if (material.extensions.ASOBO_material_windshield_v3.windshieldInsectsMaskTexture?.index != null)
                mat.InsectsMaskTexture = GetTexture((int)material.extensions.ASOBO_material_windshield_v3.windshieldInsectsMaskTexture.index);
        }
    }
}
