/*
 * Passes the symbols vertex and fragment resources to the base build, and the empty geometry
 * source leaves out the geometry stage.
 */
namespace EvviRex.Object.Renderer;

public class SymbolsShaderProgram : ShaderProgram
{
    public override string GetShaderName()
    {
        return "Symbols shader";
    }

    protected override string GetVertexShaderCode()
    {
        return RendererResources.symbols_vert;
    }

    protected override string GetFragmentShaderCode()
    {
        return RendererResources.symbols_frag;
    }

    protected override string GetGeometryShaderCode()
    {
        return string.Empty;
    }
}
