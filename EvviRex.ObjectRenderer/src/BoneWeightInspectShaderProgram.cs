/*
 * Supplies the standard vertex source and the bone-weight-inspect fragment source, which the
 * ShaderProgram constructor compiles and links into one program.
 */
namespace EvviRex.ObjectRenderer
{
 internal class BoneWeightInspectShaderProgram: ShaderProgram
{
public override string GetShaderName()
{
return "Bone weight inspect shader";
}

public override string GetVertexShaderCode()
{
return RendererResources.standard_vert;
}

public override string GetFragmentShaderCode()
{
return RendererResources.boneWeightInspect_frag;
}

public override string GetGeometryShaderCode()
{
// With an empty source, InitializeShader returns -1, so no geometry stage is attached.
return string.Empty;
}


}
}
