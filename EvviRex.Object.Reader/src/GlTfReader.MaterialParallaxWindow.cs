/*
 * Copies the optional parallax-window settings from a glTF material's extensions onto a Material,
 * one property at a time. Each value is read through dynamic JSON access and assigned only when
 * present, so any setting absent from the file leaves the Material's existing value untouched. The
 * behind-window texture is resolved from its index through GetTexture.
 */
namespace EvviRex.Object.Reader;

using System;
using System.Diagnostics;
using EvviRex.Geometry;
using EvviRex.Object.DataModel;
using EvviRex.Texture;
using EvviRex.Texture.Object;
using Newtonsoft.Json;

public partial class GlTfReader : ObjectReader
{
    // If material has a ASOBO_material_parallax_window extension, Process it
    void ProcessMaterialParallaxWindow (dynamic material, Material mat) {
        // Get ASOBO_material_parallax_window
        if (material.extensions.ASOBO_material_parallax_window != null) {
            // Get parallax scale
            if (material.extensions.ASOBO_material_parallax_window.parallaxScale != null) {
                // The explicit cast turns the dynamic JSON token into a double, so an integer
                // literal such as 2 becomes 2.0.
                mat.ParallaxScale = (double)material.extensions.ASOBO_material_parallax_window.parallaxScale;
            }

            // Get room size X scale
            if (material.extensions.ASOBO_material_parallax_window.roomSizeXScale != null) {
                mat.RoomSizeXScale = (double)material.extensions.ASOBO_material_parallax_window.roomSizeXScale;
            }

            // Get room size Y scale
            if (material.extensions.ASOBO_material_parallax_window.roomSizeYScale != null) {
                mat.RoomSizeYScale = (double)material.extensions.ASOBO_material_parallax_window.roomSizeYScale;
            }

            // Get room number XY
            if (material.extensions.ASOBO_material_parallax_window.roomNumberXY != null) {
                // The room count is kept as a double, so a value of 3 is stored as 3.0.
                mat.RoomNumberXy = (double)material.extensions.ASOBO_material_parallax_window.roomNumberXY;
            }

            // Get corridor
            if (material.extensions.ASOBO_material_parallax_window.corridor != null) {
                mat.Corridor = (bool)material.extensions.ASOBO_material_parallax_window.corridor;
            }

            // Get behind window texture
            if (material.extensions.ASOBO_material_parallax_window.behindWindowMapTexture?.index != null) {
                // The null-conditional check above skips this when either the texture object or
                // its index is missing.
                mat.BehindWindowTexture = GetTexture((int)material.extensions.ASOBO_material_parallax_window.behindWindowMapTexture.index);
            }
        }
    }

}
