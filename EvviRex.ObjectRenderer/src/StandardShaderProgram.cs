namespace EvviRex.ObjectRenderer
{
  /// <summary>
  /// Supplies the standard vertex and fragment sources, which the ShaderProgram constructor
  /// compiles and links into one program.
  /// </summary>
  public class StandardShaderProgram: ShaderProgram
{
public override string GetShaderName()
{
// PrintErrorLog puts this name at the head of every compile or link log.
return "Standard shader";
}

public override string GetVertexShaderCode()
{
return RendererResources.standard_vert;
}

public override string GetFragmentShaderCode()
{
return RendererResources.standard_frag;
}

public override string GetGeometryShaderCode()
{
return string.Empty;
}


}
}
