/*
 * On the line after the NonAlpha label, changes BGL_CALL_32 to SPRITE_VICALL and appends a fixed
 * argument list, cutting any trailing comment first.
 */
namespace EvviRex.Object.Writer
{
    public class AsmTweakerRotateToUser
    {
        private AsmFile _subAsm;

        public AsmTweakerRotateToUser(AsmFile subAsm)
        {
            _subAsm = subAsm;
        }

        public void Apply()
        {
            int index = _subAsm.FindFirstLineContaining("NonAlpha label BGLCODE") + 1;
            _subAsm.ReplaceInLine(index, "BGL_CALL_32", "SPRITE_VICALL");
            _subAsm.AppendLine(index, ", 0, 0, 0, 0, 0, 0, 0, 1, 0");
        }
    }
}
