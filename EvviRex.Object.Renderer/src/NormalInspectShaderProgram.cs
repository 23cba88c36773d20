/*
 * Supplies shader sources for a normal inspection view: the shared standard vertex source with its
 * own fragment source, and no geometry source.
 */
using System;

namespace EvviRex.Object.Renderer
{
    public class NormalInspectShaderProgram : ShaderProgram
    {

        public override string GetShaderName()
        {
            return "Normal inspect shader";
        }

        #region Shader Code

        protected override string GetVertexShaderCode()
        {
            return RendererResources.standard_vert;
        }

        protected override string GetFragmentShaderCode()
        {
            return RendererResources.normalInspect_frag;
        }

        protected override string GetGeometryShaderCode()
        {
            // Returns an empty string rather than null as the geometry source, the same as the
            // bone weight program.
            return string.Empty;
        }

        #endregion
    }
}
