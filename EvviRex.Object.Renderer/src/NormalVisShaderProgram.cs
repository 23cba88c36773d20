/*
 * Supplies shader sources for normal visualization; unlike the two inspect programs, it has its
 * own vertex source and also provides a geometry source.
 */
using System;

namespace EvviRex.Object.Renderer
{
    public class NormalVisShaderProgram : ShaderProgram
    {
        public override string GetShaderName()
        {
            return "Normal visualization shader";
        }

        #region Shader Code

        protected override string GetVertexShaderCode()
        {
            return RendererResources.normalVis_vert;
        }

        protected override string GetFragmentShaderCode()
        {
            return RendererResources.normalVis_frag;
        }

        protected override string GetGeometryShaderCode()
        {
            // This is a non-empty geometry source, whereas both inspect programs return an empty
            // string.
            return RendererResources.normalVis_geom;
        }

        #endregion
    }
}
