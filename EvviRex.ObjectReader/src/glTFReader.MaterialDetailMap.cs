/*
 * Copies a glTF material's optional ASOBO_material_detail_map extension onto a model material,
 * writing each field that is present to the matching property and resolving texture references by
 * index through GetTexture, so fields that are absent leave their properties unchanged.
 */
using Assimp;
using Newtonsoft.Json.Linq;
using EvviRex.Interfaces;
using EvviRex.Utils;
using System.Dynamic;

namespace EvviRex.ObjectReader
{
	public partial class glTFReader : ISceneryReader, TransmitEventLogMessage, TransmitProgressMessage
	{
        void ProcessMaterialDetailMap(dynamic material, EvviRex.ObjectModel3D.Material mat)
		{
			// material.extensions is read without a check, so callers must pass a material whose
			// extensions object exists.
			if(material.extensions.ASOBO_material_detail_map != null)
			{
				if (material.extensions.ASOBO_material_detail_map.detailColorTexture != null)
					mat.DetailTexture = GetTexture((int)material.extensions.ASOBO_material_detail_map.detailColorTexture.index);
				if (material.extensions.ASOBO_material_detail_map.UVScale != null)
					mat.DetailMapScale = material.extensions.ASOBO_material_detail_map.UVScale;
				if (material.extensions.ASOBO_material_detail_map.UVOffset != null)
                {
					// UVOffset is read as a pair: element 0 sets the U offset and element 1 the V
					// offset.
					mat.DetailOffsetU = material.extensions.ASOBO_material_detail_map.UVOffset[0];
					mat.DetailOffsetV = material.extensions.ASOBO_material_detail_map.UVOffset[1];
                }
				if (material.extensions.ASOBO_material_detail_map.blendThreshold != null)
					mat.DetailBlendThreshold = material.extensions.ASOBO_material_detail_map.blendThreshold;
				if (material.extensions.ASOBO_material_detail_map.detailNormalTexture != null)
				{
					mat.DetailNormalTexture = GetTexture((int)material.extensions.ASOBO_material_detail_map.detailNormalTexture.index);
					// The normal scale is read only inside the normal-texture branch, so a scale
					// given without a texture is ignored.
					if (material.extensions.ASOBO_material_detail_map.detailNormalTexture.scale != null)
						mat.DetailNormalScale = material.extensions.ASOBO_material_detail_map.detailNormalTexture.scale;
				}
				if (material.extensions.ASOBO_material_detail_map.detailMetalRoughAOTexture != null)
					mat.DetailMetalRoughAOTexture = GetTexture((int)material.extensions.ASOBO_material_detail_map.detailMetalRoughAOTexture.index);
				if (material.extensions.ASOBO_material_detail_map.blendMaskTexture != null)
					mat.DetailBlendMaskTexture = GetTexture((int)material.extensions.ASOBO_material_detail_map.blendMaskTexture.index);
			}
		}
	}
}
