/*
 * Places a library object at the bounding-box centre of each feature that passes a filter, taking
 * heading, pitch, roll, altitude and scale from feature attributes or literal numbers. Process
 * parses every argument once up front: the GUID list, the optional option string (argument 6) and
 * the optional GUID attribute name (argument 7). It then processes grid cells in parallel. Each
 * placement gets either the GUID stored on the feature or one drawn from the argument list, and
 * carries the shared option flags. It is added to its own cell's scenery and counted atomically,
 * and the total is logged at the end.
 */
using EvviRex.scenProc.DataModel;
using EvviRex.Utils;
using EvviRex.scenProc.Steps.Arguments;
using EvviRex.Object.DataModel;
using EvviRex.Utils.FS;

namespace EvviRex.scenProc.Steps; 

public class CreateXmlLibObj : ProcStep
{
    public CreateXmlLibObj() : base(
        "CreateXMLLibObj",
        "Create XML library objects from the selected features.",
        [6, 7, 8],
        SplitGridRequirement.None,
        ProcStepStatus.Normal,
        "None")
    {
        AddArgumentDefinition(StepArgumentType.Filter, "filter", "Filter to select features to create the XML library objects from.");
        AddArgumentDefinition(StepArgumentType.LibraryObjectGUID, "objectGuid", "GUID of the library object to use. When multiple GUIDs are provided, seperated by a semicolon, one is selected randomly.");
        AddArgumentDefinition(StepArgumentType.String, "heading", "Name of the attribute that contains the heading. If the attribute does not exist the entered text will be used as heading value. If you want to specify a heading, pitch and roll you can separate their attribute names or values by a semicolon.");
        AddArgumentDefinition(StepArgumentType.Number, "headingOffset", "Heading offset to apply.");
        AddArgumentDefinition(StepArgumentType.String, "altitude", "Name of the attribute that contains the altitude above ground level to place the library object at. If the attribute does not exist the entered text will be used as altitude value.");
        AddArgumentDefinition(StepArgumentType.String, "scale", "The attribute containing the scale to use.  If the attribute does not exist the entered text will be used as heading value.");
        AddArgumentDefinition(StepArgumentType.XMLObjectOptions, "options", "Optional options. Possible values are: NOAUTOGENSUPPRESSION, NOCRASH, NOSHADOW, NOFOG, NOZWRITE, NOZTEST, ALTISMSL, SNAPTOGROUND, SNAPTONORMAL, COMPLEXITY_SPARE, COMPLEXITY_NORMAL, COMPLEXITY_DENSE, COMPLEXITY_VERY_DENSE and COMPLEXITY_EXTREMELY_DENSE");
        AddArgumentDefinition(StepArgumentType.String, "guidAttr", "The attribute containing the GUID to use. When the attribute is present in the feature, the GUID specific before is ignored.");
    }

    public override void Process(List<GridCell> cells, string[] arguments)
    {
        string filter = arguments[0];
        // Several GUIDs separated by semicolons form a pool, and each is parsed with GuidConverter
        // before any feature is handled.
        string[] guids = arguments[1].Split(';');
        var libGuids = new List<Guid>();
        foreach (string s in guids)
        {
            libGuids.Add(GuidConverter.ParseGuid(s));
        }

        string headingAttribute = arguments[2];
        string headingOffsetValue = arguments[3];
        string altitudeAttribute = arguments[4];
        string scaleAttribute = arguments[5];

        bool noAutogenSuppression = false;
        bool noShadow = false;
        bool noCrash = false;
        bool noZWrite = false;
        bool noZTest = false;
        bool noFog = false;
        bool altIsMsl = false;
        bool snapToGround = false;
        bool snapToNormal = false;
        // These defaults apply when the options argument is absent: all flags off and NORMAL
        // complexity.
        ImageComplexity complexity = ImageComplexity.NORMAL;

        // Options and the GUID attribute are trailing arguments, so their presence is checked by
        // array length before indexing.
        if(arguments.Length > 6)
        {
            noAutogenSuppression = OptionsHelper.ContainsOption(arguments[6], XmlObjectOptionsValues.NOAUTOGENSUPPRESSION);
            noCrash = OptionsHelper.ContainsOption(arguments[6], XmlObjectOptionsValues.NOCRASH);
            noZWrite = OptionsHelper.ContainsOption(arguments[6], XmlObjectOptionsValues.NOZWRITE);
            noShadow = OptionsHelper.ContainsOption(arguments[6], XmlObjectOptionsValues.NOSHADOW);
            noZTest = OptionsHelper.ContainsOption(arguments[6], XmlObjectOptionsValues.NOZTEST);
            noFog = OptionsHelper.ContainsOption(arguments[6], XmlObjectOptionsValues.NOFOG);
            altIsMsl = OptionsHelper.ContainsOption(arguments[6], XmlObjectOptionsValues.ALTISMSL);
            snapToGround = OptionsHelper.ContainsOption(arguments[6], XmlObjectOptionsValues.SNAPTOGROUND);
            snapToNormal = OptionsHelper.ContainsOption(arguments[6], XmlObjectOptionsValues.SNAPTONORMAL);
            // All flags come from the same option string, so several options can be combined in
            // one argument.
            complexity = OptionsHelper.ParseComplexity(arguments[6]);
        }
        string guidAttribute = string.Empty;
        if (arguments.Length > 7)
        {
            guidAttribute = arguments[7];
        }

        int createdObjects = 0;
        // The heading offset is a plain number, converted once and added to every heading.
        double headingOffset = Converter.ToDouble(headingOffsetValue);

        RaiseEventLogMessage("Creating XML library objects with filter " + filter +  "...");
        var filterEval = new FilterEvaluator(filter);

        Parallel.ForEach(cells, cell =>
        {
            var filteredFeatures = cell.FilteredFeatures(filterEval);
            // Cells with no matching features are skipped before any per-feature work.
            if (filteredFeatures.Count > 0)
            {
                foreach(var feature in filteredFeatures)
                {
                    double pitch = 0.0;
                    double roll = 0.0;
                    // The heading argument may hold up to three semicolon-separated parts, read as
                    // heading, pitch and roll. For example, "hdg;5;0" takes the heading from hdg
                    // and, per the argument description, pitch 5 and roll 0. Missing parts leave
                    // pitch and roll at 0.
                    string[] headingAttributes = headingAttribute.Contains(";") ? headingAttribute.Split(';') : [headingAttribute];
                    double heading = feature.GetAttributeOrParseAsDouble(headingAttributes[0]);
                    if(headingAttributes.Length > 1)
                    {
                        pitch = feature.GetAttributeOrParseAsDouble(headingAttributes[1]);
                    }
                    if (headingAttributes.Length > 2)
                    {
                        roll = feature.GetAttributeOrParseAsDouble(headingAttributes[2]);
                    }
                    // Altitude goes through the same attribute-or-number lookup as the heading
                    // parts.
                    double altitude = feature.GetAttributeOrParseAsDouble(altitudeAttribute);
                    double scale;
                    // A scale containing * or / is an attribute name followed by a literal number,
                    // so with height 20, "height*0.1" gives 2.0 and "height/4" gives 5.0. In these
                    // forms the first part is always read as an attribute, never as a literal.
                    if (scaleAttribute.Contains("*"))
                    {
                        var scalePieces = scaleAttribute.Split(["*"], StringSplitOptions.RemoveEmptyEntries);
                        double firstPiece = feature.GetAttribute(scalePieces[0]).DoubleValue();
                        double secondPiece = Converter.ToDouble(scalePieces[1]);
                        scale = firstPiece * secondPiece;
                    }
                    else if (scaleAttribute.Contains("/"))
                    {
                        var scalePieces = scaleAttribute.Split(["/"], StringSplitOptions.RemoveEmptyEntries);
                        double firstPiece = feature.GetAttribute(scalePieces[0]).DoubleValue();
                        double secondPiece = Converter.ToDouble(scalePieces[1]);
                        scale = firstPiece / secondPiece;
                    }
                    else
                    {
                        scale = feature.GetAttributeOrParseAsDouble(scaleAttribute);
                    }
                    // A GUID stored on the feature overrides the GUID pool for that feature only.
                    bool hasGuidAttribute = feature.HasAttribute(guidAttribute);
                    Guid guid = Guid.Empty;
                    if (hasGuidAttribute)
                    {
                        guid = new Guid(feature.GetAttribute(guidAttribute).StringValue());
                    }

                    // The object sits at the bounding-box centre, with Y as latitude and X as
                    // longitude.
                    var center = feature.GetBoundingBox().Center;
                    var placement = new ObjectPlacement(center.Y, center.X)
                    {
                        Heading = heading + headingOffset,
                        Pitch = pitch,
                        Roll = roll,
                    };
                    if (hasGuidAttribute)
                    {
                        placement.GUID = guid;
                    }
                    else
                    {
                        int guidIndex = 0;
                        // With a single GUID the index stays 0 and no random number is drawn. With
                        // more, RandomHelper picks an index between 0 and the pool size for each
                        // feature.
                        if (libGuids.Count > 1)
                        {
                            guidIndex = RandomHelper.Instance.Next(0, libGuids.Count);
                        }
                        placement.GUID = libGuids[guidIndex];
                    }
                    placement.Altitude = altitude;
                    placement.Scale = scale;
                    placement.NoAutogenSuppresion = noAutogenSuppression;
                    placement.NoZWrite = noZWrite;
                    placement.NoZTest = noZTest;
                    placement.NoShadow = noShadow;
                    placement.NoFog = noFog;
                    placement.NoCrash = noCrash;
                    // Altitude is treated as above ground level unless the ALTISMSL option was
                    // given.
                    placement.AltIsAgl = !altIsMsl;
                    placement.SnapToGround = snapToGround;
                    placement.SnapToNormal = snapToNormal;
                    placement.Complexity = complexity;
                    cell.Scenery.AddItem(placement);
                    // Cells are processed concurrently, so the shared counter is only increased
                    // through Interlocked.
                    Interlocked.Increment(ref createdObjects);
                }
            }
        });
        RaiseEventLogMessage($"Created {createdObjects} XML objects");
    }
}
