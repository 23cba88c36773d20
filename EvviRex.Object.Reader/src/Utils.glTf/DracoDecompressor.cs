using EvviRex.Object.DataModel;

namespace EvviRex.Utils.glTf
{
    /// <summary>
    /// Plain stand-in for the Draco mesh decoder: no Draco decoder with a C API is at hand, so
    /// KHR_draco_mesh_compression meshes can't be decoded here.
    /// </summary>
    public class DracoDecompressor
    {
        public void DecompressMesh(byte[] data, ModelPart part)
        {
            throw new NotSupportedException("Draco compressed meshes (KHR_draco_mesh_compression) can't be decoded here");
        }
    }
}
