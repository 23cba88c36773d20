/*
 * Builds the selection shader from RendererResources.standard_vert and select_frag, returning an
 * empty string for the geometry shader source.
 */
namespace EvviRex.Object.Renderer
{
    public class SelectShaderProgram : ShaderProgram
    {
        public override string GetShaderName()
        {
            return "Select shader";
        }

        protected override string GetVertexShaderCode()
        {
            return RendererResources.standard_vert;
        }

        protected override string GetFragmentShaderCode()
        {
            return RendererResources.select_frag;
        }

        protected override string GetGeometryShaderCode()
        {
            return string.Empty;
        }
    }
}
