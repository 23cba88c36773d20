/*
 * Builds a named ModelPart from one glTF mesh primitive and fills it through the Draco decoder
 * when KHR_draco_mesh_compression is present, or the plain overload otherwise.
 */
using EvviRex.Object.DataModel;

namespace EvviRex.Object.Reader;

public partial class GlTfReader : ObjectReader
{
    private ModelPart ProcessPrimitive(dynamic primitive)
    {
        // The cast is needed because a call with a dynamic argument yields a dynamic result.
        ModelPart mpart = new((Material)GetPrimitiveMaterial(primitive), 100)
        {
            Name = primitive.name
        };

        if (primitive.extensions != null && primitive.extensions.KHR_draco_mesh_compression != null)
            ProcessPrimitiveDraco(primitive.extensions.KHR_draco_mesh_compression, mpart);
        else ProcessPrimitive(primitive, mpart);

        return mpart;
    }
}
