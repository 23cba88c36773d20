/*
 * Decodes glTF mesh data: ProcessMesh turns each primitive of a mesh into one ModelPart through
 * ProcessPrimitive, and ReadAccessor turns an accessor into an array of decoded elements. Results
 * are stored in accessorCache by accessor index, so later reads of that index return the stored
 * array.
 */
using EvviRex.EvviRexConstants;
using EvviRex.GeometryMath;
using EvviRex.Interfaces;
using EvviRex.ObjectModel2D;
using EvviRex.ObjectModel3D;
using EvviRex.ObjectModel3D.JPSim;
using EvviRex.ObjectModel3D.OSMObjects;
using EvviRex.ObjectModel3D.Texture;
using EvviRex.Utils;
using EvviRex.XPlane;
using Assimp;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace EvviRex.ObjectReader {
	public partial class glTFReader : ISceneryReader, TransmitEventLogMessage, TransmitProgressMessage {
		private List<ModelPart> ProcessMesh(dynamic mesh) { 
			List<ModelPart> mps = new List<ModelPart>();
			foreach (dynamic primitive in mesh.primitives) {
				 mps.Add(ProcessPrimitive(primitive)); 
			}
			return mps;
		}

		private object[] ReadAccessor(int index, bool normalizeNonFloat, bool flipY = false, bool shortAsFloat16 = false) {
			if (accessorCache.ContainsKey(index)) return accessorCache[index];

			dynamic accessor = glTF.accessors[index];

			int bvIndex = 0;
			// An accessor without bufferView holds zeros, decoded below from zero bytes.
			if (accessor.bufferView != null) bvIndex = (int)accessor.bufferView;
			int offsetInBuffer = 0;
			if (accessor.byteOffset != null) offsetInBuffer = (int)accessor.byteOffset;
			int count = (int)accessor.count;
			string type = (string)accessor.type;
			int componentType = (int)accessor.componentType;

			object[] values;
			if (accessor.bufferView == null) {
				// The zero reader is appended, so ReadScalar and ReadVector can address it by the
				// last index like any loaded buffer.
				buffers.Add(new System.IO.BinaryReader(new System.IO.MemoryStream(new byte[64])));
				values = new object[count];
				for (int i = 0; i < count; i++) {
					// Each read advances the stream, so rewinding makes every element decode from
					// the same leading zeros instead of running past 64 bytes.
					buffers[buffers.Count - 1].BaseStream.Position = 0;
					// Any type other than SCALAR, VEC2 or VEC3 is read with four components.
					values[i] = type == "SCALAR" ? ReadScalar(buffers.Count - 1, componentType, normalizeNonFloat, shortAsFloat16)
						: ReadVector(buffers.Count - 1, componentType, type == "VEC2" ? 2 : type == "VEC3" ? 3 : 4, normalizeNonFloat, flipY, shortAsFloat16);
				}
				// Removing the temporary reader leaves buffers holding only the loaded buffers.
				buffers.RemoveAt(buffers.Count - 1);
			}
			else values = ReadBuffer(bvIndex, componentType, type, offsetInBuffer, count, normalizeNonFloat, flipY, shortAsFloat16);

			accessorCache.Add(index, values);

			return values;
		}
	}
}
