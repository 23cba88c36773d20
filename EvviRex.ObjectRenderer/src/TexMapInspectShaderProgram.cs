/*
 * Supplies the texture mapping inspect shader by overriding the ShaderProgram getters. It pairs
 * the shared standard vertex source with its own fragment source, both taken from
 * RendererResources.
 */
namespace EvviRex.ObjectRenderer
{
    class TexMapInspectShaderProgram : ShaderProgram
    {
        public override string GetShaderName()
        {
            return "Texture mapping inspect shader";
        }

        public override string GetVertexShaderCode()
        {
            //use the standard vertex shader
            return RendererResources.standard_vert;
        }

        public override string GetFragmentShaderCode()
        {
            return RendererResources.texMapInspect_frag;
        }

        /// <summary>
        /// Returns an empty string rather than any geometry source.
        /// </summary>
        public override string GetGeometryShaderCode()
        {
            return string.Empty;
        }
    }
}
