/*
 * Converts one glTF primitive, given as dynamic JSON, into a ModelPart. It resolves the material,
 * then reads the optional Asobo extras that give an index range, then reads the index and
 * vertex-attribute accessors. All of these are passed to ConstructPart.
 */
using System;
using EvviRex.FSUtils;
using EvviRex.Geometry;
using EvviRex.ObjectModel3D;
using EvviRex.Utils;
using EvviRex.Interfaces;

namespace EvviRex.ObjectReader
{
	public partial class glTFReader : ISceneryReader, TransmitEventLogMessage, TransmitProgressMessage
	{
		private ModelPart ProcessPrimitive(dynamic primitive)
		{	
			// The default Material stays in use when the primitive has no material index.
			Material material = new Material();

			// Process the material first to be compatible to ASOBO TERRAIN files
			// which have no material property
			if (primitive.material != null)
				material = ProcessMaterial(glTF.materials[(int)primitive.material]);

			int startIndex = 0;
			// These defaults reach ConstructPart unchanged when extras or any of their fields are
			// absent, so a primitiveCount of -1 means no count was given.
			int primitiveCount = -1;
			uint baseVertexIndex = 0;

			if (primitive.extras != null) // this must be Asobo's airplane format
			{
				if (primitive.extras.ASOBO_primitive != null)
				{
					if (primitive.extras.ASOBO_primitive.PrimitiveCount != null)
						primitiveCount = primitive.extras.ASOBO_primitive.PrimitiveCount;
					if (primitive.extras.ASOBO_primitive.StartIndex != null)
						startIndex = primitive.extras.ASOBO_primitive.StartIndex;
					if (primitive.extras.ASOBO_primitive.BaseVertexIndex != null)
						baseVertexIndex = primitive.extras.ASOBO_primitive.BaseVertexIndex;
				}
			}

			ModelPart meshPart = new ModelPart(material, 100);
			meshPart.Name = primitive.name;

			// Each array stays null when its attribute or index accessor is missing, and
			// ConstructPart receives those nulls.
			Object[] indices = null;
			Object[] position = null;
			Object[] normal = null;
			Object[] uv = null;
			Object[] color = null;

			if (primitive.indices != null)
			{
				indices = ReadAccessor((int)primitive.indices, false, false, false);
			}

			if (primitive.attributes.POSITION != null)
			{
				position = ReadAccessor((int)primitive.attributes.POSITION, false, false, false);
			}

			if (primitive.attributes.NORMAL != null)
			{
				normal = ReadAccessor((int)primitive.attributes.NORMAL, true, false, false);
			}

			if (primitive.attributes.TEXCOORD_0 != null)
			{
				// The last two flags are opposites, so exactly one of them is true.
				uv = ReadAccessor((int)primitive.attributes.TEXCOORD_0,
					true,
					!isAsoboOptimized,
					isAsoboOptimized);
			}

			if (primitive.attributes.COLOR_0 != null)
			{
				// Colour shares its last flag with the texture coordinates but never sets the
				// third.
				color = ReadAccessor((int)primitive.attributes.COLOR_0,
					true,
					false,
					isAsoboOptimized);
			}

			ConstructPart(meshPart, indices, position, normal, uv, color, startIndex, primitiveCount, baseVertexIndex);

			return meshPart;
		}
	}
}
