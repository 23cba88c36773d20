/*
 * Reuses the standard vertex source and pairs it with the texture mapping inspect fragment source,
 * so only the fragment stage differs from the standard shader.
 */
namespace EvviRex.Object.Renderer;

/// <summary>
/// Shader for displaying one texture mapping at a time.
/// </summary>
public class TexMapInspectShaderProgram : ShaderProgram
{
    public override string GetShaderName()
    {
        return "Texture mapping inspect shader";
    }

    protected override string GetVertexShaderCode()
    {
        return RendererResources.standard_vert;
    }

    protected override string GetFragmentShaderCode()
    {
        return RendererResources.texMapInspect_frag;
    }

    protected override string GetGeometryShaderCode()
    {
        return string.Empty;
    }
}
