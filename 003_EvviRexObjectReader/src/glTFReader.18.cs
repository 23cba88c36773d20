using EvviRex.FSUtils;
using EvviRex.Geometry;
using EvviRex.Interfaces;
using EvviRex.ObjectModel3D;
using EvviRex.Utils;
using EvviRex.XPUtils;

using Newtonsoft.Json;

namespace EvviRex.ObjectReader
{
  public partial class glTFReader : ISceneryReader, TransmitEventLogMessage, TransmitProgressMessage
  {

    #region PrivateMethods

    private void ProcessMaterialDayNightSwitch(dynamic material, Material mat)
    {
      // Each level is null-checked before reading deeper, so materials without this extension or
      // its enabled flag leave DayNightSwitch unchanged.
      if (material.extensions.ASOBO_material_day_night_switch != null)
      {
        if (material.extensions.ASOBO_material_day_night_switch.enabled != null)
        {
          mat.DayNightSwitch = material.extensions.ASOBO_material_day_night_switch.enabled;
        }
      }
    }

    private void ProcessMaterialClearCoat(dynamic material, Material mat)
    {
      if (material.extensions.ASOBO_material_clear_coat != null)
      {
        if (material.extensions.ASOBO_material_clear_coat.dirtTexture != null )
        {
          // The dirt texture's index is cast to int and passed to GetTexture; a missing index
          // member fails that cast at runtime.
          mat.ClearCoatTexture = GetTexture((int)material.extensions.ASOBO_material_clear_coat.dirtTexture.index);
        }
      }
    }

    #endregion
  }
}
