/*
 * Turns each feature that passes a filter into one XML library object placement at the center of
 * the feature's bounding box, and adds that placement to the scenery of the feature's own grid
 * cell. Process reads the arguments by position, so their order must match the order the
 * constructor registers them in. Heading, altitude and scale each come from a named feature
 * attribute when one exists, and otherwise from the argument text itself. The object GUID comes
 * from a per-feature attribute or is picked at random from a semicolon-separated list. Cells are
 * handled in parallel, and the created count is kept with an interlocked increment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using EvviRex.Autogen;
using EvviRex.LicenseHelper;
using EvviRex.scenProc.DataModel;
using EvviRex.Utils;

using EvviRex.Coordinates;
using EvviRex.Utils;
using EvviRex.ObjectWriter;
using EvviRex.Interfaces;
using EvviRex.FSUtils;
using EvviRex.ObjectModel3D;

namespace EvviRex.scenProc.Steps
{
    class CreateXMLLibObj : ProcStep
    {
        public CreateXMLLibObj() : base("Create XML library objects from the selected features.",
            new int[] { 6, 7, 8 },
            SplitGridRequirement.None, ProcStepStatus.Normal, ProductFeatures.Free)
        {
            // Definitions are added in the order Process indexes the arguments: filter 0, GUID
            // list 1, heading 2, offset 3, altitude 4, scale 5, options 6, guidAttr 7.
            this.AddArgumentDefinition(StepArgumentType.Filter, "filter",
                                       "Filter to select features to create the XML library objects from.");
            this.AddArgumentDefinition(StepArgumentType.LibraryObjectGUID, "objectGuid",
                                       "GUID of the library object to use.");
            this.AddArgumentDefinition(StepArgumentType.String, "heading",
                                       "Name of the attribute that contains the heading. If the attribute does not exist the entered text will be used as heading value.");
            this.AddArgumentDefinition(StepArgumentType.Number, "headingOffset",
                                       "Heading offset to apply.");
            this.AddArgumentDefinition(StepArgumentType.String, "altitude",
                                       "Name of the attribute that contains the altitude above ground level to place the library object at. If the attribute does not exist the entered text will be used as altitude value.");
            this.AddArgumentDefinition(StepArgumentType.String, "scale", "The attribute containing the scale to use.  If the attribute does not exist the entered text will be used as heading value.");
            this.AddArgumentDefinition(StepArgumentType.XMLObjectOptions, "options",
                                       "Optional options. Possible values are: NOAUTOGENSUPPRESSION, NOCRASH, NOSHADOW, NOFOG, NOZWRITE, NOZTEST and ALTISMSL");
            this.AddArgumentDefinition(StepArgumentType.String, "guidAttr",
                                       "The attribute containing the GUID to use. When the attribute is present in the feature, the GUID specific before is ignored.");
        }

        public override void Process(List<GridCell> cells, string[] arguments)
        {
            // Check arguments
            string filter = arguments[0];
            // Several GUIDs may be given, separated by semicolons; for example "A;B" yields two
            // entries. Each is parsed with GUIDConverter.ParseGuid before any feature is
            // processed.
            string[] guidlist = arguments[1].Split(new Char[] {';' });

            List<Guid> LibGuids = new List<Guid>();
            foreach (string g in guidlist)
            {
                LibGuids.Add(GUIDConverter.ParseGuid(g));
            }

            string headingAttribute = arguments[2];
            // An offset that does not parse as a number falls back to 0.
            double headingOffset = Converter.ToDouble(arguments[3], 0);
            string altitudeAttribute = arguments[4];
            string scaleAttribute = arguments[5];

            bool NoAutogenSuppression = false;
            bool NoShadow = false;
            bool NoCrash = false;
            bool NoZWrite = false;
            bool NoZTest = false;
            bool NoFog = false;
            bool AltIsMsl = false;

            // Options and guidAttr are optional trailing arguments. When they are absent, every
            // flag stays false and guidAttribute stays empty.
            if (arguments.Length > 6)
            {
                // Each flag is a substring test on the one options string, so "NOCRASH NOFOG" sets
                // both NoCrash and NoFog.
                NoAutogenSuppression = arguments[6].Contains("NOAUTOGENSUPPRESSION");
                NoCrash = arguments[6].Contains("NOCRASH");
                NoZWrite = arguments[6].Contains("NOZWRITE");
                NoShadow = arguments[6].Contains("NOSHADOW");
                NoZTest = arguments[6].Contains("NOZTEST");
                NoFog = arguments[6].Contains("NOFOG");
                AltIsMsl = arguments[6].Contains("ALTISMSL");
            }

            string guidAttribute = string.Empty;
			if (arguments.Length > 7)
			{
				guidAttribute = arguments[7];
			}

            // Create objects
            int createdObjects = 0;
            RaiseEventLogMessage(String.Format("Creating XML library objects with filter {0}...", filter), EventLogLevel.Info);
            FilterEvaluator filterEval = new FilterEvaluator(filter);

            // Each iteration adds placements only to its own cell's scenery. The created count is
            // shared across workers, which is why it is incremented with Interlocked.Increment
            // below.
            Parallel.ForEach(cells, cell =>
            {
                List<BaseFeature> features = cell.FilteredFeatures(filterEval);

                if (features.Count > 0)
                {
                    foreach (BaseFeature feature in features)
                    {
                        double heading;
                        // A feature attribute takes precedence over the literal. With heading "90"
                        // and no attribute of that name, every feature gets 90; an unparseable
                        // literal gives 0.
                        if (feature.HasAttribute(headingAttribute))
                        {
                            heading = feature.GetAttribute(headingAttribute).DoubleValue(0.0);
                        }
                        else
                        {
                            heading = Converter.ToDouble(headingAttribute, 0.0);
                        }
                        double altitude;
                        // Altitude follows the same attribute-or-literal rule as heading and
                        // defaults to 0. Whether it counts from ground or from sea level is set by
                        // ALTISMSL below.
                        if (feature.HasAttribute(altitudeAttribute))
                        {
                            altitude = feature.GetAttribute(altitudeAttribute).DoubleValue(0.0);
                        }
                        else
                        {
                            altitude = Converter.ToDouble(altitudeAttribute, 0.0);
                        }
                        double scale;
                        // A "*" or "/" turns the scale argument into attribute, operator, number.
                        // For example, "height*0.1" with height 50 gives 5, and "height/10" also
                        // gives 5. A right-hand factor that does not parse becomes 0.
                        if (scaleAttribute.Contains("*"))
                        {
                            string[] split = scaleAttribute.Split(new string[] { "*" }, StringSplitOptions.RemoveEmptyEntries);
                            double s1 = feature.GetAttribute(split[0]).DoubleValue(0.0);
                            double s2 = Converter.ToDouble(split[1], 0.0);
                            scale = s1 * s2;
                        }
                        else if (scaleAttribute.Contains("/"))
                        {
                            string[] split = scaleAttribute.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                            double s1 = feature.GetAttribute(split[0]).DoubleValue(0.0);
                            double s2 = Converter.ToDouble(split[1], 0.0);
                            scale = s1 / s2;
                        }
                        else
                        {
                            // Without an operator, the usual attribute-or-literal rule applies,
                            // but here the literal fallback is 1.0 rather than 0.0, so text that
                            // is neither an attribute nor a number leaves the object at scale 1.
                            if (feature.HasAttribute(scaleAttribute))
                            {
                                scale = feature.GetAttribute(scaleAttribute).DoubleValue(0.0);
                            }
                            else
                            {
                                scale = Converter.ToDouble(scaleAttribute, 1.0);
                            }
                        }

                        // A GUID attribute on the feature overrides the GUID list for that
                        // feature. Its text is parsed with new Guid, which throws a
                        // FormatException on malformed text.
                        bool guidAttrBool = feature.HasAttribute(guidAttribute);
                        Guid objGuid = Guid.Empty;
                        if (guidAttrBool)
                        {
                            objGuid = new Guid(feature.GetAttribute(guidAttribute).StringValue());
                        }

                        var boundingbox = feature.GetBoundingBox();
                        var center = boundingbox.Center;
                        // The placement is made at the bounding-box center, passing y before x to
                        // ObjectPlacement.
                        var objectPlacement = new ObjectPlacement(center.y, center.x);
                        // The offset is simply added, with no wrapping; heading 350 plus offset 20
                        // gives 370.
                        objectPlacement.Heading = heading + headingOffset;
                        if (guidAttrBool)
                        {
                            objectPlacement.GUID = objGuid;
                        }
                        else
                        {
                            // With a single GUID in the list, index 0 is used without touching the
                            // random source. With more than one, each feature gets its own random
                            // pick from the list.
                            int mod = 0;
                            if (LibGuids.Count > 1)
                            {
                                mod = RandomHelper.Instance.Next(0, LibGuids.Count);
                            }
                            objectPlacement.GUID = LibGuids[mod];
                        }
                        objectPlacement.Altitude = altitude;
                        objectPlacement.Scale = scale;
                        objectPlacement.NoAutogenSuppresion = NoAutogenSuppression;
                        objectPlacement.NoZWrite = NoZWrite;
                        objectPlacement.NoZTest = NoZTest;
                        objectPlacement.NoShadow = NoShadow;
                        objectPlacement.NoFog = NoFog;
                        objectPlacement.NoCrash = NoCrash;
                        // Altitude is above ground by default; the ALTISMSL option sets AltIsAgl
                        // to false.
                        objectPlacement.AltIsAgl = !AltIsMsl;

                        cell.Scenery.AddItem(objectPlacement);
                        Interlocked.Increment(ref createdObjects);
                    }
                }
            });

            // Reports the total across all cells once the parallel loop has finished.
            RaiseEventLogMessage(String.Format("Created {0} XML objects", createdObjects), EventLogLevel.Info);
        }
    }
}
