/*
 * Decodes glTF mesh data into model parts and element arrays. ProcessMesh turns each primitive
 * into one ModelPart, and ReadAccessor resolves an accessor index to an array of decoded scalars
 * or vectors. Results are memoized in _accessorCache, so an accessor referenced repeatedly is
 * decoded only once.
 */
using System.Buffers.Binary;
using EvviRex.Geometry;
using EvviRex.Object.DataModel;
using EvviRex.Utils.glTf;
using Newtonsoft.Json;
using System.Buffers;
using ZstdSharp;

namespace EvviRex.Object.Reader
{
    public partial class GlTfReader : ObjectReader
    {
        private List<ModelPart> ProcessMesh(dynamic mesh)
        {
            // Parts keep the order of mesh.primitives, one part per primitive.
            var modelParts = new List<ModelPart>();
            foreach (var primitive in mesh.primitives)
            {
                modelParts.Add(ProcessPrimitive(primitive));
            }
            return modelParts;
        }
        
        private object[] ReadAccessor(int index, bool normalizeNonFloat, bool shortAsFloat16 = false)
        {
            // A cache hit returns the same array instance built on the first call, so every caller
            // shares it.
            if (_accessorCache.TryGetValue(index, out var result))
            {
                return result;
            } 
            dynamic accessor = _glTf!.accessors[index];
            int bufferViewIndex = 0;
            // A missing bufferView means zero-filled data, decoded below from zero bytes.
            if (accessor.bufferView != null)
            {
                bufferViewIndex = (int)(accessor.bufferView);
            }
            int byteOffset = 0;
            if (accessor.byteOffset != null)
            {
                byteOffset = (int)accessor.byteOffset;
            }
            int count = (int)accessor.count;
            string type = (string)accessor.type;
            int componentType = (int)accessor.componentType;
            
            if (accessor.bufferView == null)
            {
                var zeros = new BinaryReader(new MemoryStream(new byte[64]));
                result = new object[count];
                for (int i = 0; i < count; i++)
                {
                    // Rewinding before each element keeps reads inside the 64 zero bytes. Without
                    // it, a float VEC4 (16 bytes) would exhaust the stream after four elements.
                    zeros.BaseStream.Position = 0;
                    // Any type other than VEC2, VEC3 or VEC4 is read as 16 components. Sixteen
                    // four-byte components fill the 64-byte buffer exactly.
                    result[i] = type == "SCALAR" ? ReadScalar(zeros, componentType, normalizeNonFloat, shortAsFloat16)
                        : ReadVector(zeros, componentType, type switch { "VEC2" => 2, "VEC3" => 3, "VEC4" => 4, _ => 16 }, normalizeNonFloat, shortAsFloat16);
                }
            }
            else
            {
                result = ReadBuffer(bufferViewIndex, componentType, type, byteOffset, count, normalizeNonFloat, shortAsFloat16);
            }
            // Add throws on a duplicate key, and the early return above keeps an already cached
            // index from reaching it.
            _accessorCache.Add(index, result);
            return result;
        }
    }
}
