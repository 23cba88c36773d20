/*
 * Reads the optional start index, primitive count and base vertex offset from a glTF primitive's
 * extras.ASOBO_primitive object, and uses defaults for any that are missing.
 */
using EvviRex.Coordinates;
using EvviRex.Geometry;
using EvviRex.Interfaces;
using EvviRex.Utils.FS;
using EvviRex.Utils.glTf;
using System.Numerics;

namespace EvviRex.Object.Reader
{
    public partial class GlTfReader : ObjectReader
    {

        private static void GetAsoboOptimizationParameters(dynamic primitive, out int start, out int count, out uint offset)
        {
            start = 0;
            // These defaults stay when ASOBO_primitive or one of its fields is absent, so count is
            // -1 unless PrimitiveCount is present.
            count = -1;
            offset = 0;

            // The null-conditional operator handles primitives that have no extras; each field is
            // then checked on its own.
            if (primitive.extras?.ASOBO_primitive != null)
            {
                if (primitive.extras.ASOBO_primitive.PrimitiveCount != null)
                    count = (int)primitive.extras.ASOBO_primitive.PrimitiveCount;

                if (primitive.extras.ASOBO_primitive.StartIndex != null)
                    start = (int)primitive.extras.ASOBO_primitive.StartIndex;

                if (primitive.extras.ASOBO_primitive.BaseVertexIndex != null)
                    offset = (uint)primitive.extras.ASOBO_primitive.BaseVertexIndex;
            }
        }

    }
}
