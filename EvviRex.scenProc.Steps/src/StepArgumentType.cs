/*
 * Defines two enums: ContextMenuType, with four choices, and StepArgumentType, the tag that each
 * step argument carries. StepArgumentType is used in AddArgumentDefinition calls and in the
 * FSVersion argument constructor.
 */
using System;

namespace EvviRex.scenProc.Steps
{
    public enum ContextMenuType
    {
        None,
        SelectFile,
        SelectFolder,
        SelectGUID,
    }

    /// <summary>
    /// Members take implicit values by position, so inserting one in the middle renumbers every
    /// later member, while adding at the end keeps existing values.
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
        /// <summary>
        /// CombineBands holds the semicolon-separated list of A#, B# or -1 entries read by
        /// ExportGDALCombined.
        /// </summary>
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
        /// <summary>
        /// FilterOrNone also accepts the literal NONE, which ExportGDALCombined reads as no filter.
        /// </summary>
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
        None,
        Number,
        Number1Or2,
        /// <summary>
        /// Number2 holds two numbers joined by a semicolon, such as "lon;lat", which the steps that
        /// use it split on ';'.
        /// </summary>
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
        XMLObjectOptions,
    }
}
