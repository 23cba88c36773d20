/*
 * Supplies the standard vertex source and the normal-inspect fragment source, which the
 * ShaderProgram constructor compiles and links into one program.
 */
namespace EvviRex.ObjectRenderer
{
 internal class NormalInspectShaderProgram: ShaderProgram
{
public override string GetShaderName()
{
return "Normal inspect shader";
}

public override string GetVertexShaderCode()
{
return RendererResources.standard_vert;
}

public override string GetFragmentShaderCode()
{
return RendererResources.normalInspect_frag;
}

public override string GetGeometryShaderCode()
{
// With an empty source, InitializeShader skips this stage and returns -1.
return string.Empty;
}


}
}
