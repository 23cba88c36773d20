/*
 * Passes the standard vertex and fragment resources to the base build, and the empty geometry
 * source means only two stages are attached.
 */
namespace EvviRex.Object.Renderer;

/// <summary>
/// Standard shader.
/// </summary>
public class StandardShaderProgram : ShaderProgram
{
    public override string GetShaderName () => "Standard shader";

    protected override string GetVertexShaderCode()
    {
        return RendererResources.standard_vert;
    }

    protected override string GetFragmentShaderCode()
    {
        return RendererResources.standard_frag;
    }

    protected override string GetGeometryShaderCode()
    {
        return string.Empty;
    }
}
