/*
 * Supplies the name and stage sources of the symbols shader by overriding the ShaderProgram
 * getters. The vertex and fragment text comes from RendererResources.
 */
namespace EvviRex.ObjectRenderer
{
    class SymbolsShaderProgram : ShaderProgram
    {
        public override string GetShaderName()
        {
            return "Symbols shader";
        }

        public override string GetVertexShaderCode()
        {
            return RendererResources.symbols_vert;
        }

        public override string GetFragmentShaderCode()
        {
            return RendererResources.symbols_frag;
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
