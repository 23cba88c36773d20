using System;
using System.Windows.Forms;

namespace EvviRex.scenProc
{
    /// <summary>
    /// Specify the type of the parameter.
    /// </summary>
    public enum AttributeType
    {
        /// <summary>
        /// This parameter has no type.
        /// </summary>
        None = 0,

        /// <summary>
        /// This parameter is some other type not covered by any of the types below.
        /// </summary>
        Other = 1,

        /// <summary>
        /// The parameter for this step is a filename
        /// </summary>
        Filename = 2,

        /// <summary>
        /// The parameter is a file pattern, but the found filenames may still not exist
        /// </summary>
        FilenameWildcardMayNotExist = 3,

        /// <summary>
        /// The parameter is a file pattern
        /// </summary>
        FilenameWildcard = 4,

        /// <summary>
        /// The parameter is a folder.
        /// </summary>
        Folder = 5,

        /// <summary>
        /// The parameter is a filter for an image.
        /// </summary>
        Filter = 6,

        /// <summary>
        /// The parameter refers to a GUID in EvviRex.
        /// </summary>
        VegetationGUID = 7,

        /// <summary>
        /// The parameter refers to a GUID in EvviRex.
        /// </summary>
        LibraryObjectGUID = 8,

        /// <summary>
        /// The parameter refers to a GUID in EvviRex.
        /// </summary>
        RoofGUID = 9,

        /// <summary>
        /// The parameter refers to a GUID in EvviRex.
        /// </summary>
        PolyBuildingGUID = 10,

        /// <summary>
        /// The parameter contains projection data.
        /// </summary>
        Projection = 11,

        /// <summary>
        /// The parameter is a single number.
        /// </summary>
        Number = 12,

        /// <summary>
        /// The parameter is a single number, no zero allowed.
        /// </summary>
        Number2NoZero = 13,

        /// <summary>
        /// The parameter is a string.
        /// </summary>
        String = 14,

        /// <summary>
        /// The parameter is a pair of numbers.
        /// </summary>
        Number2 = 15,

        /// <summary>
        /// The parameter is a triplet of numbers.
        /// </summary>
        Number3 = 16,

        /// <summary>
        /// The parameter is a quad of numbers.
        /// </summary>
        Number4 = 17,

        /// <summary>
        /// The parameter can be anything, this changes the type to something else automatically during the proc.
        /// </summary>
        Any = 18,

        /// <summary>
        /// The parameter contains building options.
        /// </summary>
        BuildingOptions = 19,

        /// <summary>
        /// The parameter contain options that have to do with scenery modeller. Basically, filenames, vegetation model, ect.
        /// </summary>
        BaseFilename = 20,

        /// <summary>
        /// The parameter for the grid size.
        /// </summary>
        GridSize = 21,

        /// <summary>
        /// The parameter for the bounding box of the current AGN.
        /// </summary>
        BoundingBox = 22,

        /// <summary>
        /// The parameter for the current FSVersion
        /// </summary>
        FSVersion = 23,

        /// <summary>
        /// The parameters for which class in the list of vegetation models to use.
        /// </summary>
        VegetationClass = 24,

        /// <summary>
        /// The parameter for importing the AGN.
        /// </summary>
        AgnOptions = 25,

        /// <summary>
        /// The parameter for the effect name.
        /// </summary>
        EffectName = 26,

        /// <summary>
        /// The parameter for the effect parameter.
        /// </summary>
        EffectParam = 27,

        /// <summary>
        /// The parameter for the add attribute options.
        /// </summary>
        AddAttributeOptions = 28,

        /// <summary>
        /// The parameter for the subtract features options.
        /// </summary>
        SubtractFeaturesOptions = 29,

        /// <summary>
        /// The parameter for the xml object options.
        /// </summary>
        XMLObjectOptions = 30,

        /// <summary>
        /// The parameter for the import ogr shapefile options.
        /// </summary>
        ImportOgrOptions = 31,

        /// <summary>
        /// The parameter for the export BGL options.
        /// </summary>
        ExportBglOptions = 32,

        /// <summary>
        /// The parameter for the export shapefile options.
        /// </summary>
        ExportShpOptions = 33,

        /// <summary>
        /// Each member has an explicit number, so inserting a member never shifts the values of the
        /// others.
        /// </summary>
        AlongLineMode = 34,
    }

    /// <summary>
    /// Status of each ProcStep, showing how ready they are
    /// </summary>
    public enum ProcStepStatus
    {
        /// <summary>
        /// Members carry no explicit numbers, so their values follow declaration order, and
        /// reordering them changes those values.
        /// </summary>
        Experimental,
        Normal,
        ToBeDeprecated,
        Deprecated
    }

    /// <summary>
    /// The mode to use for detection.
    /// </summary>
    public enum DetectionMode
    {
        /// <summary>
        /// Polygon is the first member, so it is the default value of the enum and the mode set in
        /// the TextureFilter constructor.
        /// </summary>
        Polygon,
        Point
    }
}
