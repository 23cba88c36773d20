/*
 * Enumerates the seven render modes a caller can select between.
 */
namespace EvviRex.ObjectRenderer
{
    public enum RenderMode
    {
        Wireframe,
        Colored,
        Textured,
        Textured_Night,
        Normal_Inspect,
        TexMap_Inspect,
        BoneWeight_Inspect
    }
}
