/*
 * Turns each feature that passes a filter into a library object placement and adds it to the
 * scenery of the grid cell that holds the feature. Process reads the arguments once and then walks
 * the cells in parallel. For each feature it derives a heading and an altitude, either from the
 * feature's attributes or from the argument text itself, and places the object at the feature's
 * first vertex. The only state shared across the parallel cell loop is the count of created
 * objects, which is raised atomically and logged at the end. The other overrides give the step's
 * name, arguments and argument types.
 */
using System;
using System.Collections.Generic;
using EvviRex.Interfaces;
using EvviRex.ObjectModel3D;

namespace EvviRex.scenProc
{
    /// <summary>
    /// EvviRex Processing Step
    /// 
    /// CREATEXMLLIBOBJ
    /// 
    /// Create xml library objects for all features
    /// 
    /// Example:
    /// CREATEXMLLIBOBJ|filter|objectGuid|headingAttribute|headingOffset|altitude|optionalAttributes
    /// </summary>
    class CreateXMLLibObj : ProcStep
    {
        public override string Name() { return "CREATEXMLLIBOBJ"; }
        public override string SampleLine() { return "CREATEXMLLIBOBJ|filter|objectGuid|headingAttribute|headingOffset|altitude|optionalAttributes"; }
        public override string DescriptionText() 
        { return @"Create bglcomp library objects for all features that match
the given filter. The type of object is specified by
objectGuid. The third argument is the attribute name that
contains the heading value of the object. The next attribute can
be used to specify an additional offset that will be applied to
the heading of the object. The fifth attribute specifies the
altitude of the objects. This can either be a value or the name
of the attribute containing the altitude. The last attribute can
be used to provide additional options for the placement. If you
want multiple, separate by a semicolon. Possible values are:
  NOAUTOGENSUPPRESSION
  NOCRASH
  NOSHADOW
  NOFOG
  NOZWRITE
  NOZTEST
"; }

        public override ProcStepStatus Status() { return ProcStepStatus.Normal; }
        public override string DepricatedReplacedBy() { return string.Empty; }

        public override void Clean()
        {
        }

        public override int MinimumAttributes() { return 5; }
        public override int MaximumAttributes() { return 6; }

        public override SplitGridRequirement GetSplitGridRequirement() { return SplitGridRequirement.None; }

        /// <summary>
        /// Maps each argument position to the kind of value expected there; any position past 5
        /// falls through to None, which matches the maximum of six arguments.
        /// </summary>
        public override AttributeType GetAttributeType(int attributeNum)
        {
            switch (attributeNum)
            {
                case 0: return AttributeType.Filter;
                case 1: return AttributeType.LibraryObjectGUID;
                case 2: return AttributeType.String;
                case 3: return AttributeType.Number;
                case 4: return AttributeType.String;
                case 5: return AttributeType.XMLObjectOptions;
            }
            return AttributeType.None;
        }

        public override void Process(List<GridCell> cells, string[] arguments) 
        {
            // Fetch the filter.
            string filter = arguments[0];

            // Parse the guid
            Guid libGuid = ParseGuid(arguments[1]);

            // Parse the heading attribute name
            string headingAttribute = arguments[2];

            // Parse the heading offset
            double headingOffset = Convert.ToDouble(arguments[3]);

            // Parse the altitude
            string altitudeAttribute = arguments[4];

            // All options default to off and are only read when the optional sixth argument is
            // present, since the minimum of five arguments lets it be left out.
            bool NoAutogenSuppression = false, NoShadow = false, NoCrash = false, NoZWrite = false, NoZTest = false, NoFog = false;

            if (arguments.Length > 5)
            {
                // Each flag is a plain substring test, so separator and order do not matter; for
                // example "NOSHADOW;NOFOG" sets only NoShadow and NoFog.
                NoAutogenSuppression = arguments[5].Contains("NOAUTOGENSUPPRESSION");
                NoCrash = arguments[5].Contains("NOCRASH");
                NoZWrite = arguments[5].Contains("NOZWRITE");
                NoShadow = arguments[5].Contains("NOSHADOW");
                NoZTest = arguments[5].Contains("NOZTEST");
                NoFog = arguments[5].Contains("NOFOG");
            }

            RaiseEventLogMessage(string.Format("Creating XML library objects with filter {0}...", filter), EventLogLevel.Info);

            // Shared by the parallel cell tasks, so it is only changed through
            // Interlocked.Increment.
            int createdObjects = 0;

            // Update all cells, define what we want with this cell now
            System.Threading.Tasks.Parallel.ForEach(cells, cell =>
            {
                // Filter which items we want to start with
                List<BaseFeature> filtered = cell.FilteredFeatures(filter);
                if (filtered.Count > 0)
                {
                    // Now create the autogen objects
                    foreach (BaseFeature feat in filtered)
                    {
                        // Fetch the heading
                        double heading = 0.0;
                        // If the heading argument names an attribute of this feature, that
                        // attribute's value is used; otherwise the argument text itself is read as
                        // a fixed heading, and TryParse leaves 0 when it is not a number.
                        if (feat.HasAttribute(headingAttribute))
                        {
                            string headingString = feat.GetAttribute(headingAttribute);
                            // A value of the form "x;y", as written by PLACEPOINTATCENTERPOLYGON
                            // and PLACEPOINTSONLINEVERTICES, is a direction vector, and its angle
                            // to the (0,1) axis becomes the heading; for example "-1;0" gives the
                            // angle between (-1,0) and (0,1).
                            if (headingString.Contains(";"))
                            {
                                // Heading needs to be calculated
                                string[] values = headingString.Split(';');
                                Vector3d dirVector = new Vector3d(Convert.ToDouble(values[0]), Convert.ToDouble(values[1]), 0.0);
                                heading = dirVector.AngleWith(new Vector3d(0.0, 1.0, 0.0));
                            }
                            else
                            {
                                heading = Convert.ToDouble(headingString);
                            }
                        }
                        else
                        {
                            double.TryParse(headingAttribute, out heading);
                        }

                        double altitude = 0.0;

                        // Altitude follows the same rule as heading: it is the attribute value
                        // when the feature has that attribute, else the argument read as a number,
                        // else 0.
                        if (feat.HasAttribute(altitudeAttribute))
                        {
                            string altitudeString = feat.GetAttribute(altitudeAttribute);
                            altitude = Convert.ToDouble(altitudeString);
                        }
                        else
                        {
                            double.TryParse(altitudeAttribute, out altitude);
                        }

                        // Get the first vertex
                        Vector3d vertex = feat.GetVertex(0);
                        // Only the first vertex positions the object, so line and polygon features
                        // are placed at their first vertex; y is passed before x, and ImportBLN
                        // stores longitude in x and latitude in y.
                        ObjectPlacement placement = new ObjectPlacement(vertex.y, vertex.x);
                        // The offset is added after the heading is derived, whether the heading
                        // came from a number or from a direction vector.
                        placement.Heading = heading + headingOffset;
                        placement.GUID = libGuid;
                        placement.Altitude = altitude;
                        placement.NoAutogenSuppresion = NoAutogenSuppression;
                        placement.NoZWrite = NoZWrite;
                        placement.NoZTest = NoZTest;
                        placement.NoShadow = NoShadow;
                        placement.NoFog = NoFog;
                        placement.NoCrash = NoCrash;

                        // Each parallel task adds only to the scenery of its own cell.
                        cell.Scenery.AddItem(placement);
                        System.Threading.Interlocked.Increment(ref createdObjects);
                    }
                }
            });

            RaiseEventLogMessage(string.Format("Created {0} XML objects", createdObjects), EventLogLevel.Info);
        }
    }
}
