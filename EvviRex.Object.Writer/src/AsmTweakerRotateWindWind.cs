/*
 * On the line after the NonAlpha label, changes BGL_CALL_32 to POINT_VICALL and appends arguments
 * ending in global_winds_surface_direction, cutting any trailing comment first.
 */
namespace EvviRex.Object.Writer
{
    public class AsmTweakerRotateWindWind
    {
        private AsmFile _subAsm;

        public AsmTweakerRotateWindWind(AsmFile subAsm)
        {
            _subAsm = subAsm;
        }

        public void Apply()
        {
            int index = _subAsm.FindFirstLineContaining("NonAlpha label BGLCODE") + 1;
            _subAsm.ReplaceInLine(index, "BGL_CALL_32", "POINT_VICALL");
            _subAsm.AppendLine(index, ", 0, 0, 0, 0, 0, 0, 0, 0, global_winds_surface_direction");
        }
    }
}
