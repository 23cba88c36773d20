/*
 * Passes the simple vertex and fragment sources from the renderer resources to the base build, and
 * its empty geometry source keeps that stage out.
 */
namespace EvviRex.Object.Renderer;

/// <summary>
/// Simple vertex and colour shader.
/// </summary>
public class SimpleShaderProgram : ShaderProgram
{
    public override string GetShaderName()
    {
        return "Simple shader";
    }

    protected override string GetVertexShaderCode()
    {
        return RendererResources.simple_vert;
    }

    protected override string GetFragmentShaderCode()
    {
        return RendererResources.simple_frag;
    }

    protected override string GetGeometryShaderCode()
    {
        return string.Empty;
    }
}
