/*
 * Inserts, after the model_shadow label of the main file, a SHAD section that wraps a BGL section
 * holding only BGL_END and BGL_RETURN.
 */
namespace EvviRex.Object.Writer
{
    public class AsmTweakerNoShadow
    {
        private AsmFile _mainAsm;
        public AsmTweakerNoShadow(AsmFile mainAsm)
        {
            _mainAsm = mainAsm;
        }

        public void Apply()
        {
            int index = _mainAsm.FindFirstLineContaining("model_shadow label");
            _mainAsm.AddLine(index + 1, "shadow_riff_start_0 label BGLCODE");
            _mainAsm.AddLine(index + 2, "db  'S','H','A','D'");
            // Each size field is its end label minus the current location minus 4, so the
            // assembler fills in the byte count that follows the field.
            _mainAsm.AddLine(index + 3, "dd  shadow_riff_end_0 - $ - 4");
            _mainAsm.AddLine(index + 4, "shadow_bgl_riff_start_0 label BGLCODE");
            _mainAsm.AddLine(index + 5, "db  'B','G','L',' '");
            _mainAsm.AddLine(index + 6, "dd  shadow_bgl_riff_end_0 - $ - 4");
            _mainAsm.AddLine(index + 7, "BGL_END");
            _mainAsm.AddLine(index + 8, "BGL_RETURN");
            _mainAsm.AddLine(index + 9, "shadow_bgl_riff_end_0 label BGLCODE");
            _mainAsm.AddLine(index + 10, "shadow_riff_end_0 label BGLCODE");
        }
    }
}
