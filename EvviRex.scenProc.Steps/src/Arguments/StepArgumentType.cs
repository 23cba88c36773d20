/*
 * Declares the enums that name step argument kinds, plus the fixed keyword sets that enumerated
 * arguments accept. Each argument class passes one StepArgumentType member to the StepArgument
 * base constructor to identify its kind. Option classes such as XmlBridgeOptions pass a *Values
 * enum as the type parameter to both ValidateAllowedEnumValues and GetCompletionFromEnum, so one
 * enum drives both the check and the completion list for that argument. ContextMenuType is what a
 * GetContextMenuType override returns; the material and vector placement arguments return
 * SelectGUID alongside their GetGuidDictionary lists.
 */
using DigitalRune.Windows.TextEditor.GUI.Completion;
using DigitalRune.Windows.TextEditor.GUI;
using DigitalRune.Windows.TextEditor.Snippets;
using System;

namespace EvviRex.scenProc.Steps.Arguments
{
    /// <summary>
    /// Returned by GetContextMenuType overrides. SelectGUID is the choice of the arguments that
    /// also expose a GUID dictionary, such as XmlBridgeMaterial and XmlBridgeVectorPlacement.
    /// </summary>
    public enum ContextMenuType
    {
        None,
        SelectFile,
        SelectFolder,
        SelectGUID
    }

    public enum AddAttributeOptionValues
    {
        APPENDVALUE
    }

    public enum AgnOptionsValues
    {
        CREATEFEATURES,
        ONLYCREATEFEATURES,
        EXISTINGCELLSONLY,
        IMPORTGENBUILDS,
        IMPORTLIBOBJS,
        IMPORTRECTVEGS,
        IMPORTPOLYVEGS,
        IMPORTPOLYBUILDS,
        IMPORTROWHOUSES
    }

    public enum BooleanFeatureOptionsValues
    {
        MINAREAPOLY
    }

    public enum BooleanOperationValues
    {
        DIFFERENCE,
        INTERSECTION
    }

    /// <summary>
    /// The first fifteen members match XmlObjectOptionsValues name for name and in the same order,
    /// so shared names also share integer values; for example, COMPLEXITY_NORMAL is 11 in both
    /// enums. The four WRITEDEBUGOUTPUT members exist only here, so they take the values 15 to 18.
    /// </summary>
    public enum Building3DOptionsValues
    {
        NONE,
        NOAUTOGENSUPPRESSION,
        NOCRASH,
        NOSHADOW,
        NOFOG,
        NOZTEST,
        NOZWRITE,
        ALTISMSL,
        SNAPTOGROUND,
        SNAPTONORMAL,
        COMPLEXITY_SPARSE,
        COMPLEXITY_NORMAL,
        COMPLEXITY_DENSE,
        COMPLEXITY_VERY_DENSE,
        COMPLEXITY_EXTREMELY_DENSE,
        WRITEDEBUGOUTPUT_BBOX_ERROR,
        WRITEDEBUGOUTPUT_MOD_ERROR,
        WRITEDEBUGOUTPUT_ERROR,
        WRITEDEBUGOUTPUT_LAST
    }

    public enum BuildingModificationsValues
    {
        NONE,
        EXTRA_GABLE_RECTANGLE,
        EXTRA_GABLE_LSHAPE,
        ADD_CHIMNEY,
        ADD_DORMER_FLAT,
        ADD_DORMER_SLOPED,
        ADD_DORMER_HIPPED,
        ADD_DORMER_GABLED
    }

    public enum DayNightValues
    {
        DAY,
        NIGHT
    }

    public enum DetectFeaturesOptionsValues
    {
        DONTPROCESSHOLES
    }

    public enum ElevationModeValues
    {
        ATTR_VALUE,
        RASTER_AVERAGE,
        RASTER_VERTEX,
        RASTER_LINE
    }

    public enum ExportMsfsOptionsValues
    {
        COMPILE_PACKAGE
    }

    public enum ExportOgrOptionsValues
    {
        APPENDFILES,
        ADDSPECIALATTR,
        EXPORTCELLS,
        OVERWRITE
    }

    public enum FilterModeValues
    {
        OVERLAP_BBOX,
        NOT_OVERLAP_BBOX,
        DISTANCE_CENTER_SMALLER,
        DISTANCE_CENTER_GREATER,
        DISTANCE_FEATURE_SMALLER,
        DISTANCE_FEATURE_GREATER,
        CENTER_INSIDE,
        CENTER_NOT_INSIDE
    }

    public enum ImportBglOptionsValues
    {
        RECURSIVE,
        GENERATE_FOOTPRINT
    }

    public enum InsideOptionValues
    {
        COPY_ATTR,
        NOT_INSIDE,
        ADD_POLYGON
    }

    public enum LineToPointModeValues
    {
        SINGLE,
        CONTINUOUS,
        VERTEX,
        INTERSECTION
    }

    public enum LineToPointOptionsValues
    {
        INHERITPARENTATTR,
        ADDMODULUS2ATTR,
        ADDMODULUS4ATTR
    }

    public enum MsfsExcludeOptionsValues
    {
        EXCLUDE_ROAD,
        EXCLUDE_STREET_LIGHT,
        EXCLUDE_POWER_LINE,
        EXCLUDE_FEATURE_POINT,
        EXCLUDE_DETECTED_BUILDING,
        EXCLUDE_MS_BUILDING,
        EXCLUDE_OSM_BUILDING,
        EXCLUDE_TIN
    }

    public enum MsfsVersionValues
    {
        MSFS2020,
        MSFS2024
    }

    public enum OffsetLineOptionsValues
    {
        PARALLELREVERSE
    }

    public enum PolygonToPointModeValues
    {
        VERTEX,
        CENTER,
        INSIDE
    }

    public enum PolygonToPointOptionsValues
    {
        INHERITPARENTATTR
    }

    public enum PrintAttributeOptionsValues
    {
        ADDSPECIALATTR
    }

    public enum ProcessElevationOptionsValues
    {
        ASPECT,
        SLOPE,
        ROUGHNESS,
        HILLSHADE,
        TRI,
        TPI
    }

    public enum RoofTypeValues
    {
        FLAT,
        HIPPED,
        GABLED,
        MANSARD,
        MANSARD_GABLED,
        MANSARD_HALFGABLED,
        PARAPETS
    }

    /// <summary>
    /// This enum has the same names in the same order as RasterSampleMode, so CENTER, AVERAGE and
    /// RADIUS are 0, 1 and 2 in both enums.
    /// </summary>
    public enum SampleModeValues
    {
        CENTER,
        AVERAGE,
        RADIUS
    }

    /// <summary>
    /// Each argument class hands one member to the StepArgument base constructor; for example,
    /// XmlExcludeType passes XMLExcludeType. Members take implicit values in declaration order, so
    /// inserting one shifts the integer value of every later member. The list is not strictly
    /// alphabetical: LineToPointOptions follows PolygonToPointOptions, and None sits among the N
    /// entries.
    /// </summary>
    public enum StepArgumentType
    {
        AF2BuildingRoof,
        AF2BuildingUsage,
        AF2PlantGroup,
        AF2PlantSpecies,
        AF2XRefName,
        AddAttributeOptions,
        AgnOptions,
        AttributeCategory,
        BaseFilename,
        BooleanFeaturesOptions,
        BooleanOperation,
        BoundingBox,
        BuildingModifications,
        BuildingOptions,
        Building3DOptions,
        CombineBands,
        DayNight,
        DetectFeaturesOptions,
        EffectName,
        EffectParam,
        ElevationMode,
        ExportBglOptions,
        ExportMsfsOptions,
        ExportOgrOptions,
        ExportTerrainVectorOptions,
        FSVersion,
        Filename,
        FilenameWildcard,
        FilenameWildcardMayNotExist,
        Filter,
        FilterMode,
        FilterOrEmptyRaster,
        FilterOrNone,
        Folder,
        GdalFormat,
        GridSize,
        ImportBglOptions,
        InsideOption,
        LibraryClassGUID,
        LibraryObjectGUID,
        LineToPointMode,
        MsfsExcludeOptions,
        MsfsVersion,
        None,
        Number,
        Number1Or2,
        Number2,
        Number2NoZero,
        Number3,
        Number4,
        OffsetLineOptions,
        OgrFormat,
        PolygonToPointOptions,
        LineToPointOptions,
        PolyBuildingGUID,
        PolygonToPointMode,
        PrintAttributeOptions,
        ProcessElevationOptions,
        Projection,
        RoofGUID,
        RoofType,
        SampleMode,
        SeasonDefinition,
        SeasonDefinitionList,
        SeasonDefinitionOrNone,
        String,
        String2,
        TerrainTextureGUID,
        TrafficDirection,
        VegetationClass,
        VegetationGUID,
        XMLBridgeExtrusion,
        XMLBridgeMaterial,
        XMLBridgeOptions,
        XMLBridgeVectorPlacement,
        XMLExcludeType,
        XMLObjectOptions
    }

    /// <summary>
    /// XmlBridgeOptions passes this enum to both its validation helper and its completion helper,
    /// so a member added here reaches both at once.
    /// </summary>
    public enum XmlBridgeOptionsValues
    {
        NOPLATFORM
    }

    /// <summary>
    /// This is the keyword set for XmlExcludeType, which hands it to both ValidateAllowedEnumValues
    /// and GetCompletionFromEnum.
    /// </summary>
    public enum XmlExcludeTypeValues
    {
        EXCLUDE_ALL,
        EXCLUDE_BEACON,
        EXCLUDE_CAR_PARKING,
        EXCLUDE_EFFECTS,
        EXCLUDE_EXTRUSION_BRIDGES,
        EXCLUDE_GENERIC_BUILDINGS,
        EXCLUDE_LIBRARY_OBJECTS,
        EXCLUDE_SIM_OBJECTS,
        EXCLUDE_TAXIWAY_SIGNS,
        EXCLUDE_TRIGGER_OBJECTS,
        EXCLUDE_WINDSOCK_OBJECTS
    }

    /// <summary>
    /// This is the keyword set for XmlObjectOptions. It is Building3DOptionsValues without the four
    /// WRITEDEBUGOUTPUT members, so the two enums must be edited together to stay aligned.
    /// </summary>
    public enum XmlObjectOptionsValues
    {
        NONE,
        NOAUTOGENSUPPRESSION,
        NOCRASH,
        NOSHADOW,
        NOFOG,
        NOZTEST,
        NOZWRITE,
        ALTISMSL,
        SNAPTOGROUND,
        SNAPTONORMAL,
        COMPLEXITY_SPARSE,
        COMPLEXITY_NORMAL,
        COMPLEXITY_DENSE,
        COMPLEXITY_VERY_DENSE,
        COMPLEXITY_EXTREMELY_DENSE
    }
}
