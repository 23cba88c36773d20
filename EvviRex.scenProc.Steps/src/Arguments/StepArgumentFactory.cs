/*
 * Maps each StepArgumentType value to a new instance of the matching StepArgument subclass bound
 * to the calling ProcStep, then copies the sample name and description onto it. Every case passes
 * only the step to the subclass constructor. The subclass supplies its own argument type and code
 * completion flag to the StepArgument base, whose constructor creates the image list and registers
 * the new object with the EventDistributor. Some constructors do more at this point, such as
 * TerrainTextureGuid and VegetationGuid reading simulator configuration into a lookup dictionary.
 * A type without a case raises InvalidDataException, so a caller gets either a new argument or an
 * exception.
 */
using System.IO;

namespace EvviRex.scenProc.Steps.Arguments;

/// <summary>
/// Factory for the creation of step arguments.
/// </summary>
public static class StepArgumentFactory
{
    /// <summary>
    /// Instantiates a new instance of a step argument.
    /// </summary>
    /// <param name="step">The <see cref="ProcStep"/> from which this object was called.</param>
    /// <param name="argumentType">The type of the object that is to be created.</param>
    /// <param name="sample">Description of a sample (if <paramref name="argumentType" />
    /// <c> == StepArgumentType.Sample</c>).</param>
    /// <param name="description">Description of the argument.</param>
    /// <returns>An argument object of this type.</returns>
    public static StepArgument CreateStepArgument(ProcStep step,
                                                  StepArgumentType argumentType,
                                                  string sample,
                                                  string description)
    {
        // Left unassigned here; the compiler accepts its use after the switch only because every
        // case assigns it and the default throws.
        StepArgument argument;

        // Match on the case label, not the class name, when adding a type: several classes are
        // spelled differently from their enum member, for example String maps to StringArgument,
        // FSVersion to FsVersion and the XML members to Xml classes.
        switch (argumentType)
        {
            case StepArgumentType.AF2BuildingRoof:
            {
                // The argument type is not forwarded to any constructor, because each subclass
                // hands its own StepArgumentType to the base constructor itself.
                argument = new AF2BuildingRoof(step);
                break;
            }

            case StepArgumentType.AF2BuildingUsage:
            {
                argument = new AF2BuildingUsage(step);
                break;
            }

            case StepArgumentType.AF2PlantGroup:
            {
                argument = new AF2PlantGroup(step);
                break;
            }

            case StepArgumentType.AF2PlantSpecies:
            {
                argument = new AF2PlantSpecies(step);
                break;
            }

            case StepArgumentType.AF2XRefName:
            {
                argument = new AF2XRefName(step);
                break;
            }

            case StepArgumentType.AddAttributeOptions:
            {
                argument = new AddAttributeOptions(step);
                break;
            }

            case StepArgumentType.AgnOptions:
            {
                argument = new AgnOptions(step);
                break;
            }

            case StepArgumentType.AttributeCategory:
            {
                // For this type StepArgument.GetTypeDescription adds a tooltip hint that the value
                // is an attribute type and a name separated by a semicolon.
                argument = new AttributeCategory(step);
                break;
            }

            case StepArgumentType.BaseFilename:
            {
                argument = new BaseFilename(step);
                break;
            }

            case StepArgumentType.BooleanFeaturesOptions:
            {
                // The enum member is spelled BooleanFeaturesOptions, while the class it maps to is
                // BooleanFeatureOptions.
                argument = new BooleanFeatureOptions(step);
                break;
            }

            case StepArgumentType.BooleanOperation:
            {
                argument = new BooleanOperation(step);
                break;
            }

            case StepArgumentType.BoundingBox:
            {
                argument = new BoundingBox(step);
                break;
            }

            case StepArgumentType.BuildingOptions:
            {
                argument = new BuildingOptions(step);
                break;
            }

            case StepArgumentType.BuildingModifications:
            {
                argument = new BuildingModifications(step);
                break;
            }

            case StepArgumentType.Building3DOptions:
            {
                argument = new Building3DOptions(step);
                break;
            }

            case StepArgumentType.CombineBands:
            {
                argument = new CombineBands(step);
                break;
            }

            case StepArgumentType.DayNight:
            {
                argument = new DayNight(step);
                break;
            }

            case StepArgumentType.DetectFeaturesOptions:
            {
                argument = new DetectFeaturesOptions(step);
                break;
            }

            case StepArgumentType.EffectName:
            {
                argument = new EffectName(step);
                break;
            }

            case StepArgumentType.EffectParam:
            {
                argument = new EffectParam(step);
                break;
            }

            case StepArgumentType.ElevationMode:
            {
                argument = new ElevationMode(step);
                break;
            }

            case StepArgumentType.ExportBglOptions:
            {
                argument = new ExportBglOptions(step);
                break;
            }

            case StepArgumentType.ExportMsfsOptions:
            {
                argument = new ExportMsfsOptions(step);
                break;
            }

            case StepArgumentType.ExportOgrOptions:
            {
                argument = new ExportOgrOptions(step);
                break;
            }

            case StepArgumentType.ExportTerrainVectorOptions:
            {
                argument = new ExportTerrainVectorOptions(step);
                break;
            }

            case StepArgumentType.FSVersion:
            {
                // Inside this namespace the bare name FsVersion resolves to this argument class,
                // which is why TerrainTextureGuid and VegetationGuid write
                // EvviRex.Utils.FS.FsVersion in full to reach the simulator version type.
                argument = new FsVersion(step);
                break;
            }

            case StepArgumentType.Filename:
            {
                argument = new Filename(step);
                break;
            }

            case StepArgumentType.FilenameWildcard:
            {
                argument = new FilenameWildcard(step);
                break;
            }

            case StepArgumentType.FilenameWildcardMayNotExist:
            {
                argument = new FilenameWildcardMayNotExist(step);
                break;
            }

            case StepArgumentType.Filter:
            {
                argument = new Filter(step);
                break;
            }

            case StepArgumentType.FilterMode:
            {
                argument = new FilterMode(step);
                break;
            }

            case StepArgumentType.FilterOrEmptyRaster:
            {
                argument = new FilterOrEmptyRaster(step);
                break;
            }

            case StepArgumentType.FilterOrNone:
            {
                argument = new FilterOrNone(step);
                break;
            }

            case StepArgumentType.Folder:
            {
                argument = new Folder(step);
                break;
            }

            case StepArgumentType.GdalFormat:
            {
                argument = new GdalFormat(step);
                break;
            }

            case StepArgumentType.GridSize:
            {
                argument = new GridSize(step);
                break;
            }

            case StepArgumentType.ImportBglOptions:
            {
                argument = new ImportBglOptions(step);
                break;
            }

            case StepArgumentType.InsideOption:
            {
                argument = new InsideOption(step);
                break;
            }

            case StepArgumentType.LibraryClassGUID:
            {
                // LibraryClassGUID, LibraryObjectGUID, PolyBuildingGUID, RoofGUID and
                // VegetationGUID share a GetTypeDescription hint that a semicolon list of GUIDs
                // makes scenProc pick one of them at random.
                argument = new LibraryClassGuid(step);
                break;
            }

            case StepArgumentType.LibraryObjectGUID:
            {
                argument = new LibraryObjectGuid(step);
                break;
            }

            case StepArgumentType.LineToPointMode:
            {
                argument = new LineToPointMode(step);
                break;
            }

            case StepArgumentType.MsfsExcludeOptions:
            {
                argument = new MsfsExcludeOptions(step);
                break;
            }

            case StepArgumentType.MsfsVersion:
            {
                argument = new MsfsVersion(step);
                break;
            }

            case StepArgumentType.Number:
            {
                argument = new Number(step);
                break;
            }

            case StepArgumentType.Number1Or2:
            {
                argument = new Number1Or2(step);
                break;
            }

            case StepArgumentType.Number2:
            {
                argument = new Number2(step);
                break;
            }

            case StepArgumentType.Number2NoZero:
            {
                argument = new Number2NoZero(step);
                break;
            }

            case StepArgumentType.Number3:
            {
                argument = new Number3(step);
                break;
            }

            case StepArgumentType.Number4:
            {
                argument = new Number4(step);
                break;
            }

            case StepArgumentType.OffsetLineOptions:
            {
                argument = new OffsetLineOptions(step);
                break;
            }

            case StepArgumentType.OgrFormat:
            {
                argument = new OgrFormat(step);
                break;
            }

            case StepArgumentType.PolygonToPointOptions:
            {
                argument = new PolygonToPointOptions(step);
                break;
            }

            case StepArgumentType.LineToPointOptions:
            {
                argument = new LineToPointOptions(step);
                break;
            }

            case StepArgumentType.PolyBuildingGUID:
            {
                // Like the other GUID cases listed in GetTypeDescription, this one gets the
                // random-choice hint appended to its tooltip information.
                argument = new PolyBuildingGuid(step);
                break;
            }

            case StepArgumentType.PolygonToPointMode:
            {
                argument = new PolygonToPointMode(step);
                break;
            }

            case StepArgumentType.PrintAttributeOptions:
            {
                argument = new PrintAttributeOptions(step);
                break;
            }

            case StepArgumentType.ProcessElevationOptions:
            {
                argument = new ProcessElevationOptions(step);
                break;
            }

            case StepArgumentType.Projection:
            {
                argument = new Projection(step);
                break;
            }

            case StepArgumentType.RoofGUID:
            {
                argument = new RoofGuid(step);
                break;
            }

            case StepArgumentType.RoofType:
            {
                argument = new RoofType(step);
                break;
            }

            case StepArgumentType.SampleMode:
            {
                argument = new SampleMode(step);
                break;
            }

            case StepArgumentType.SeasonDefinition:
            {
                argument = new SeasonDefinition(step);
                break;
            }

            case StepArgumentType.SeasonDefinitionList:
            {
                argument = new SeasonDefinitionList(step);
                break;
            }

            case StepArgumentType.SeasonDefinitionOrNone:
            {
                argument = new SeasonDefinitionOrNone(step);
                break;
            }

            case StepArgumentType.String:
            {
                // StringArgument passes false for code completion, so GetCodeCompletion returns
                // null for it, and its Validate returns Valid for any value, including an empty
                // string.
                argument = new StringArgument(step);
                break;
            }

            case StepArgumentType.String2:
            {
                // String2 only checks that splitting on ';' yields exactly two parts: "a;b" and
                // "a;" pass, while "a" or "a;b;c" fail with a message asking for 2 values.
                argument = new String2(step);
                break;
            }

            case StepArgumentType.TerrainTextureGUID:
            {
                // TerrainTextureGuid reads terrain.cfg in its constructor unless NoGUIMode is set,
                // so creating it can touch the file system and raise a log message. It is not in
                // the GetTypeDescription GUID list, and it validates a single GUID only.
                argument = new TerrainTextureGuid(step);
                break;
            }

            case StepArgumentType.TrafficDirection:
                {
                    // TrafficDirection has no code completion and its Validate accepts every
                    // value.
                    argument = new TrafficDirection(step);
                    break;
                }

            case StepArgumentType.VegetationClass:
            {
                // VegetationClass accepts every value as well, but passes true for code completion
                // and offers a fixed table of seven classes.
                argument = new VegetationClass(step);
                break;
            }

            case StepArgumentType.VegetationGUID:
            {
                // VegetationGuid validates a semicolon list of GUIDs and, unless NoGUIMode is set
                // or FSX is the preferred version, loads the autogen descriptions during
                // construction.
                argument = new VegetationGuid(step);
                break;
            }

            case StepArgumentType.XMLBridgeExtrusion:
            {
                argument = new XmlBridgeExtrusion(step);
                break;
            }

            case StepArgumentType.XMLBridgeMaterial:
            {
                // The XML bridge and XML object cases map to classes spelled with Xml, as listed
                // in the enum labels above.
                argument = new XmlBridgeMaterial(step);
                break;
            }

            case StepArgumentType.XMLBridgeOptions:
            {
                argument = new XmlBridgeOptions(step);
                break;
            }

            case StepArgumentType.XMLBridgeVectorPlacement:
            {
                argument = new XmlBridgeVectorPlacement(step);
                break;
            }

            case StepArgumentType.XMLExcludeType:
            {
                argument = new XmlExcludeType(step);
                break;
            }

            case StepArgumentType.XMLObjectOptions:
            {
                argument = new XmlObjectOptions(step);
                break;
            }

            default:
            {
                // Adding a StepArgumentType member without a matching case here makes creation
                // fail at run time with this exception, not at compile time.
                throw new InvalidDataException("Unsupported argument type " +
                    argumentType.ToString());
            }
        }

        // These values are assigned only after the constructor has returned, so no subclass
        // constructor can read SampleName or Description.
        argument.SampleName = sample;
        argument.Description = description;

        // The returned object is already registered with the EventDistributor by the base
        // constructor, and it is unregistered only in the StepArgument finalizer.
        return argument;
    }
}
