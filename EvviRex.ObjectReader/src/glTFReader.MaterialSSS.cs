/*
 * Copies the SSSColor value from a glTF material's ASOBO_material_SSS extension onto the model
 * Material, leaving mat unchanged when the extension or that value is absent.
 */
using EvviRex.Interfaces;
using EvviRex.ObjectModel3D;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Schema;

namespace EvviRex.ObjectReader
{
    public partial class glTFReader : ISceneryReader, TransmitEventLogMessage, TransmitProgressMessage
    {
        private void ProcessMaterialSSS(dynamic material, Material mat)
        {
            // The extension and its SSSColor are checked in turn, so GetColor is only called with
            // a value that is present.
            if (material.extensions.ASOBO_material_SSS != null)
            {
                if (material.extensions.ASOBO_material_SSS.SSSColor != null)
                {
                    mat.SSSColor = JsonHelper.GetColor(material.extensions.ASOBO_material_SSS.SSSColor);
                }
            }
        }
    }
}
