/*
 * Places one sim object per selected feature in every grid cell, taking its settings from the step
 * arguments. Process reads the arguments by position, turns the optional options string into flags
 * and a complexity level once, and then walks the cells in parallel. For each feature it picks a
 * title, resolves heading, pitch, roll, altitude and scale from attributes or literal text, and
 * adds a placement to that cell's scenery. A shared counter, changed only through Interlocked,
 * feeds the final log message.
 */
using EvviRex.Object.DataModel;
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.Steps.Arguments;
using EvviRex.Utils;

namespace EvviRex.scenProc.Steps
{
    /// <summary>
    /// Processing step that places one sim object, chosen by container title, at the bounding-box
    /// centre of each selected feature.
    /// </summary>
    public class CreateXmlSimObject : ProcStep
    {
        /// <summary>
        /// Registers seven argument definitions in a fixed order, and Process reads them back by
        /// that position, so reordering them here would shift every value Process uses.
        /// </summary>
        public CreateXmlSimObject() : base(
            "CreateXMLSimObject",
            "Create XML sim objects from the selected features (MSFS only).",
            [6, 7],
            SplitGridRequirement.None,
            ProcStepStatus.Normal,
            "None")
        {
            AddArgumentDefinition(StepArgumentType.Filter, "filter", "Filter to select features to create the XML sim objects from.");
            AddArgumentDefinition(StepArgumentType.String, "title", "Container title of the sim object to use. When multiple titles are provided, seperated by a semicolon, one is selected randomly.");
            AddArgumentDefinition(StepArgumentType.String, "heading", "Name of the attribute that contains the heading. If the attribute does not exist the entered text will be used as heading value. If you want to specify a heading, pitch and roll you can separate their attribute names or values by a semicolon.");
            AddArgumentDefinition(StepArgumentType.Number, "headingOffset", "Heading offset to apply.");
            AddArgumentDefinition(StepArgumentType.String, "altitude", "Name of the attribute that contains the altitude above ground level to place the library object at. If the attribute does not exist the entered text will be used as altitude value.");
            AddArgumentDefinition(StepArgumentType.String, "scale", "The attribute containing the scale to use.  If the attribute does not exist the entered text will be used as heading value.");
            // Only this last definition may be left out; Process checks the argument count before
            // reading it.
            AddArgumentDefinition(StepArgumentType.XMLObjectOptions, "options", "Optional options. Possible values are: NOAUTOGENSUPPRESSION, NOCRASH, NOSHADOW, NOFOG, NOZWRITE, NOZTEST, ALTISMSL, SNAPTOGROUND, SNAPTONORMAL, COMPLEXITY_SPARE, COMPLEXITY_NORMAL, COMPLEXITY_DENSE, COMPLEXITY_VERY_DENSE and COMPLEXITY_EXTREMELY_DENSE");
        }

        /// <summary>
        /// Indexes 0 to 5 are read without any length check, so at least six arguments must be
        /// supplied.
        /// </summary>
        public override void Process(List<GridCell> cells, string[] arguments)
        {
            string filter = arguments[0];
            // Titles are not validated. An empty entry between semicolons is kept as a possible
            // title and can be picked.
            string[] titles = arguments[1].Split(';');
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
            ImageComplexity complexity = ImageComplexity.NORMAL;

            // The options argument is optional. Without it every flag stays false, complexity
            // stays Normal and altitude is treated as above ground.
            if (arguments.Length > 6)
            {
                // Every flag is looked up in the same options string, so one value can switch on
                // several options at once.
                noAutogenSuppression = OptionsHelper.ContainsOption(arguments[6], XmlObjectOptionsValues.NOAUTOGENSUPPRESSION);
                noCrash = OptionsHelper.ContainsOption(arguments[6], XmlObjectOptionsValues.NOCRASH);
                noZWrite = OptionsHelper.ContainsOption(arguments[6], XmlObjectOptionsValues.NOZWRITE);
                noShadow = OptionsHelper.ContainsOption(arguments[6], XmlObjectOptionsValues.NOSHADOW);
                noZTest = OptionsHelper.ContainsOption(arguments[6], XmlObjectOptionsValues.NOZTEST);
                noFog = OptionsHelper.ContainsOption(arguments[6], XmlObjectOptionsValues.NOFOG);
                altIsMsl = OptionsHelper.ContainsOption(arguments[6], XmlObjectOptionsValues.ALTISMSL);
                snapToGround = OptionsHelper.ContainsOption(arguments[6], XmlObjectOptionsValues.SNAPTOGROUND);
                snapToNormal = OptionsHelper.ContainsOption(arguments[6], XmlObjectOptionsValues.SNAPTONORMAL);
                // The complexity level comes from that same options string, alongside the flags.
                complexity = OptionsHelper.ParseComplexity(arguments[6]);
            }

            int createdObjects = 0;
            // The offset is parsed once and added to every object's heading, with no wrapping:
            // heading 350 plus offset 20 gives 370. Pitch and roll get no offset.
            double headingOffset = Converter.ToDouble(headingOffsetValue);

            RaiseEventLogMessage("Creating XML sim objects with filter " + filter + "...");
            var filterEval = new FilterEvaluator(filter);

            // Work is split by cell, and each iteration writes only to its own cell's scenery; the
            // title list and the parsed options are only read inside the loop.
            Parallel.ForEach(cells, cell =>
            {
                var filteredFeatures = cell.FilteredFeatures(filterEval);
                if (filteredFeatures.Count > 0)
                {
                    foreach (var feature in filteredFeatures)
                    {
                        // Pitch and roll are declared inside the loop, so each feature starts
                        // again from 0 and no value carries over from the previous feature.
                        double pitch = 0.0;
                        double roll = 0.0;
                        // A title is drawn for each feature, so features in the same cell can get
                        // different titles. The random generator is only used when there is more
                        // than one title.
                        int titleIndex = 0;
                        if (titles.Length > 1)
                        {
                            // The upper bound of Next is exclusive, so three titles give an index
                            // of 0, 1 or 2.
                            titleIndex = RandomHelper.Instance.Next(0, titles.Length);
                        }
                        string title = titles[titleIndex];

                        // Up to three semicolon-separated entries give heading, pitch and roll in
                        // that order. Any entry missing from the list leaves pitch or roll at 0.
                        string[] headingAttributes = headingAttribute.Contains(";") ? headingAttribute.Split(';') : [headingAttribute];
                        // The first entry is always used for the heading, even when no semicolon
                        // is present and the list holds only the original text.
                        double heading = feature.GetAttributeOrParseAsDouble(headingAttributes[0]);
                        if (headingAttributes.Length > 1)
                        {
                            pitch = feature.GetAttributeOrParseAsDouble(headingAttributes[1]);
                        }
                        if (headingAttributes.Length > 2)
                        {
                            roll = feature.GetAttributeOrParseAsDouble(headingAttributes[2]);
                        }
                        // Altitude is a single value with no semicolon or arithmetic handling,
                        // unlike heading and scale.
                        double altitude = feature.GetAttributeOrParseAsDouble(altitudeAttribute);
                        double scale;
                        // "attr*factor" multiplies and "attr/divisor" divides an attribute value
                        // by a parsed number, for example length=30 with "length*0.5" gives a
                        // scale of 15. The '*' form takes priority, and the first part is always
                        // read as an attribute.
                        if (scaleAttribute.Contains("*"))
                        {
                            var scalePieces = scaleAttribute.Split(["*"], StringSplitOptions.RemoveEmptyEntries);
                            double firstPiece = feature.GetAttribute(scalePieces[0]).DoubleValue();
                            double secondPiece = Converter.ToDouble(scalePieces[1]);
                            scale = firstPiece * secondPiece;
                        }
                        else if (scaleAttribute.Contains("/"))
                        {
                            // Only reached when no '*' is present, for example width=10 with
                            // "width/4" gives a scale of 2.5.
                            var scalePieces = scaleAttribute.Split(["/"], StringSplitOptions.RemoveEmptyEntries);
                            double firstPiece = feature.GetAttribute(scalePieces[0]).DoubleValue();
                            double secondPiece = Converter.ToDouble(scalePieces[1]);
                            scale = firstPiece / secondPiece;
                        }
                        else
                        {
                            // Without either operator, the whole text goes through the same
                            // attribute-or-literal lookup as heading and altitude.
                            scale = feature.GetAttributeOrParseAsDouble(scaleAttribute);
                        }

                        // Placement uses the bounding-box centre, which for concave or L-shaped
                        // features can lie outside the feature itself.
                        var center = feature.GetBoundingBox().Center;
                        // The centre's Y is passed first and X second, the same Y-then-X order
                        // used for latitude and longitude in bounding boxes.
                        var placement = new SimObjectPlacement(center.Y, center.X)
                        {
                            Heading = heading + headingOffset,
                            Pitch = pitch,
                            Roll = roll,
                            ContainerTitle = title,
                            Altitude = altitude,
                            Scale = scale,
                            NoAutogenSuppresion = noAutogenSuppression,
                            NoZWrite = noZWrite,
                            NoZTest = noZTest,
                            NoShadow = noShadow,
                            NoFog = noFog,
                            NoCrash = noCrash,
                            AltIsAgl = !altIsMsl,
                            SnapToGround = snapToGround,
                            SnapToNormal = snapToNormal,
                            Complexity = complexity
                        };
                        // Each placement is added to the scenery of the cell that holds the
                        // feature, so objects stay grouped by cell.
                        cell.Scenery.AddItem(placement);
                        Interlocked.Increment(ref createdObjects);
                    }
                }
            });
            // Runs only after Parallel.ForEach returns, so the count covers every cell.
            RaiseEventLogMessage($"Created {createdObjects} XML sim objects");
        }
    }
}
