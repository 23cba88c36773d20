/*
 * Supplies the simple vertex and fragment sources, which the ShaderProgram constructor compiles
 * and links into one program.
 */
namespace EvviRex.ObjectRenderer
{
 internal class SimpleShaderProgram: ShaderProgram
{
public override string GetShaderName()
{
return "Simple shader";
}

public override string GetVertexShaderCode()
{
return RendererResources.simple_vert;
}

public override string GetFragmentShaderCode()
{
return RendererResources.simple_frag;
}

public override string GetGeometryShaderCode()
{
// An empty source means no geometry shader is compiled or attached.
return string.Empty;
}


}
}
