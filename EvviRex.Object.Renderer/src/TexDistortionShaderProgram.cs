/*
 * Reuses the standard vertex source, so vertex processing matches StandardShaderProgram, and pairs
 * it with the texture distortion fragment source, with no geometry stage.
 */
namespace EvviRex.Object.Renderer;

/// <summary>
/// Shader for displaying texture coordinate distortion.
/// </summary>
public class TexDistortionShaderProgram : ShaderProgram
{
    public override string GetShaderName()
    {
        return "Texture distortion shader";
    }

    protected override string GetVertexShaderCode()
    {
        return RendererResources.standard_vert;
    }

    protected override string GetFragmentShaderCode()
    {
        return RendererResources.texDistortion_frag;
    }

    protected override string GetGeometryShaderCode()
    {
        return string.Empty;
    }
}
