/*
 * Supplies the shader sources for a bone weight inspection view: the shared standard vertex source
 * paired with its own fragment source, and no geometry source.
 */
using System;

namespace EvviRex.Object.Renderer
{
    public class BoneWeightInspectShaderProgram : ShaderProgram
    {

        public override string GetShaderName()
        {
            return "Bone weight inspect shader";
        }

        #region Shader Code

        protected override string GetVertexShaderCode()
        {
            // This is the same vertex source the normal inspect program uses, so the two programs
            // differ only in their fragment stage.
            return RendererResources.standard_vert;
        }

        protected override string GetFragmentShaderCode()
        {
            return RendererResources.boneWeightInspect_frag;
        }

        protected override string GetGeometryShaderCode()
        {
            // Returns an empty string rather than null as the geometry source.
            return string.Empty;
        }

        #endregion
    }
}
