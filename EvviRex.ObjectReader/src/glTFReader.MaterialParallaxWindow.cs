/*
 * Copies the optional settings of a glTF material's ASOBO_material_parallax_window extension onto
 * a Material, one field at a time.
 */
using Newtonsoft.Json.Linq;
using EvviRex.ObjectModel3D;
using EvviRex.Geometry;
using EvviRex.Utils;
using EvviRex.FSUtils;
using EvviRex.XPUtils;
using EvviRex.Interfaces;

namespace EvviRex.ObjectReader
{
    public partial class glTFReader : ISceneryReader, 
        TransmitEventLogMessage, TransmitProgressMessage
    {
        /// <summary>
        /// Reads the material JSON as dynamic, so fields are looked up by name, and updates mat in
        /// place.
        /// </summary>
        private void ProcessMaterialParallaxWindow(dynamic material, Material mat)
        {
            // Without the extension nothing happens, and mat keeps its earlier values.
            if(material.extensions.ASOBO_material_parallax_window != null)
            {
                // Each field is checked on its own, so a missing one leaves its property untouched
                // while the rest are still set.
                if(material.extensions.ASOBO_material_parallax_window.parallaxScale != null)
                {
                    mat.ParallaxScale = (double)material.extensions.ASOBO_material_parallax_window.parallaxScale;
                }
                if (material.extensions.ASOBO_material_parallax_window.roomSizeXScale != null)
                {
                    mat.RoomSizeXScale = (double)material.extensions.ASOBO_material_parallax_window.roomSizeXScale;
                }
                if (material.extensions.ASOBO_material_parallax_window.roomSizeYScale != null)
                {
                    mat.RoomSizeYScale = (double)material.extensions.ASOBO_material_parallax_window.roomSizeYScale;
                }
                if (material.extensions.ASOBO_material_parallax_window.roomNumberXY != null)
                {
                    mat.RoomNumberXY = (double)material.extensions.ASOBO_material_parallax_window.roomNumberXY;
                }
                if (material.extensions.ASOBO_material_parallax_window.corridor != null)
                {
                    // corridor alone is converted to bool rather than double.
                    mat.Corridor = (bool)material.extensions.ASOBO_material_parallax_window.corridor;
                }
                if (material.extensions.ASOBO_material_parallax_window.behindWindowMapTexture != null)
                {
                    // Only the texture reference's index is read and passed to GetTexture, and its
                    // result becomes the behind-window texture.
                    mat.BehindWindowTexture = GetTexture((int)material.extensions.ASOBO_material_parallax_window.behindWindowMapTexture.index);
                }
            }
        }
    }
}
