/*
 * Copies the day/night switch flag from a glTF material's ASOBO_material_day_night_switch
 * extension onto the model Material, leaving the existing value unchanged when the extension or
 * its enabled field is absent.
 */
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
      // The material's extensions object must already be present, since dynamic member access on a
      // null value throws at runtime.
      if (material.extensions.ASOBO_material_day_night_switch != null)
      {
        if (material.extensions.ASOBO_material_day_night_switch.enabled != null)
        {
          mat.DayNightSwitch = material.extensions.ASOBO_material_day_night_switch.enabled;
        }
      }
    }

    #endregion
  }
}
