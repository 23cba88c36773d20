/*
 * Lists 41 package order hint names alphabetically, numbered 0 to 40 by position. Enum text
 * conversion uses the member names exactly, so renaming one changes its string form.
 */
namespace EvviRex.Object.Writer
{
    public enum PackageOrderHint
    {
        /// <summary>
        /// Values come from position, so inserting a member anywhere above the end renumbers every
        /// later one and changes stored integers.
        /// </summary>
        BESPOKE_AIRPORT_PATCH,
        CUSTOM_AIRPORT,
        CUSTOM_AIRPORT_LIFE,
        CUSTOM_AIRPORT_PATCH,
        CUSTOM_INSTRUMENT,
        CUSTOM_INSTRUMENT_PATCH,
        CUSTOM_LOCAL_SCENERY,
        CUSTOM_MATERIAL_LIB,
        CUSTOM_MATERIAL_LIB_PATCH,
        CUSTOM_MODELLIB,
        CUSTOM_MODELLIB_PATCH,
        CUSTOM_NAVDATA,
        CUSTOM_NAVDATA_PATCH,
        CUSTOM_POI,
        CUSTOM_POI_PATCH,
        CUSTOM_SCENERY_PATCH,
        CUSTOM_SIMATTACHMENT_LIB,
        CUSTOM_SIMATTACHMENT_LIB_PATCH,
        CUSTOM_SIMOBJECTS,
        CUSTOM_SIMOBJECTS_PATCH,
        CUSTOM_SIMPROPCONTAINER_LIB,
        CUSTOM_SIMPROPCONTAINER_LIB_PATCH,
        CUSTOM_TEXTURELIB,
        CUSTOM_TEXTURELIB_PATCH,
        CUSTOM_VFX,
        CUSTOM_WORLD_SCENERY,
        DEVICE,
        GENERIC_AIRPORT_PATCH,
        GENERIC_MODELLIB_PATCH,
        GENERIC_NAVDATA_PATCH,
        GENERIC_SCENERY_PATCH,
        GENERIC_TEXTURELIB_PATCH,
        INPUT,
        INSTRUMENT_PATCH,
        MATERIAL_LIB_PATCH,
        PANEL_PATCH,
        POI_PATCH,
        SIMATTACHMENT_LIB_PATCH,
        SIMOBJECTS_PATCH,
        SIMPROPCONTAINER_LIB_PATCH,
        /// <summary>
        /// As the last member, UI_PATCH holds value 40.
        /// </summary>
        UI_PATCH
    }
}
