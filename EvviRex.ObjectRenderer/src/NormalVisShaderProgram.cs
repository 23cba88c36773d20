/*
 * Supplies vertex, geometry and fragment sources for normal visualization, which the ShaderProgram
 * constructor compiles and links into one program.
 */
namespace EvviRex.ObjectRenderer
{
 internal class NormalVisShaderProgram:ShaderProgram
{
public override string GetShaderName()
{
return "Normal visualization shader";
}

public override string GetVertexShaderCode()
{
return RendererResources.normalVis_vert;
}

public override string GetFragmentShaderCode()
{
return RendererResources.normalVis_frag;
}

public override string GetGeometryShaderCode()
{
// This source is non-empty, so Createprogram attaches the geometry stage between the vertex and
// fragment shaders.
return RendererResources.normalVis_geom;
}


}
}
