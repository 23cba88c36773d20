/*
 * Places one effect at the first vertex of every feature that passes a filter. Process works out
 * each feature's heading and altitude from either a named attribute or a literal number, and adds
 * the fixed heading offset. It then adds the resulting EffectPlacement to the scenery of the cell
 * that holds the feature. Cells are handled in parallel, so the only state shared between
 * iterations is the created-effects counter, which is updated atomically and logged after all
 * cells finish.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using EvviRex.ObjectModel3D;

namespace EvviRex.scenProc
{
    class CreateXMLEffect : ProcStep
    {
        public override String Name()
        {
            return "CREATEXMLEFFECT";
        }

        public override String SampleLine()
        {
            // The argument order shown here matches the indexes read in Process: filter, effect,
            // heading source, heading offset, altitude source, then the optional effect
            // parameters.
            return ("CREATEXMLEFFECT|filter|effect|headingAttribute|headingOffset|altitude|effectParameters");
        }

        public override string DescriptionText()
        {
            return "Create bglcomp effects for all features that match" + Environment.NewLine +
            "the given filter. The effect to be used is specified by the" + Environment.NewLine +
            "second argument. The third argument is the attribute name that" + Environment.NewLine +
            "contains the heading value of the object.The next attribute can" + Environment.NewLine +
            "be used to specify an additional offset that will be applied to" + Environment.NewLine +
            "the heading of the object. The fifth attribute specifies the" + Environment.NewLine +
            "altitude of the objects. This can either be a value or the name of" + Environment.NewLine +
            "the attribute containing the altitude. The last attribute can be" + Environment.NewLine +
            "used to provide additional parameters for the effect.";
        }

        public override ProcStepStatus Status()
        {
            return ProcStepStatus.Normal;
        }

        public override string DepricatedReplacedBy()
        {
            return string.Empty;
        }

        public override void Clean()
        {
        }

        public override int MinimumAttributes()
        {
            // Five arguments are required and the sixth, the effect parameters, may be left off;
            // Process then uses an empty string for it.
            return 5;
        }

        public override int MaximumAttributes()
        {
            return 6;
        }

        public override SplitGridRequirement GetSplitGridRequirement()
        {
            return SplitGridRequirement.None;
        }

        /// <summary>
        /// Indexes 2 and 4 are typed as plain strings rather than numbers because each may hold
        /// either an attribute name or a literal value, which Process decides per feature.
        /// </summary>
        public override AttributeType GetAttributeType(int attributeNum)
        {
            switch (attributeNum)
            {
                case 0: return AttributeType.Filter;
                case 1: return AttributeType.EffectName;
                case 2: return AttributeType.String;
                case 3: return AttributeType.Number;
                case 4: return AttributeType.String;
                case 5: return AttributeType.EffectParam;
                default: return AttributeType.None;
            }
        }

        /// <summary>
        /// Reads indexes 0 to 4 without a length check, so it relies on at least five arguments
        /// being passed.
        /// </summary>
        public override void Process(List<GridCell> cells, string[] arguments)
        {
            // Local copy of attribute values
            var filter = arguments[0];
            var effectName = arguments[1];
            var headingAttribute = arguments[2];
            var headingOffsetStr = arguments[3];
            var altitudeAttribute = arguments[4];
            var effectParam = string.Empty;
            if (arguments.Length > 5)
                effectParam = arguments[5];
            
            // Shared variables
            var createdEffects = 0;
            // Parsed once before any cell is touched, using the current culture's number format,
            // so a non-numeric offset throws a FormatException here and no effects are created.
            var headingOffset = Convert.ToDouble(headingOffsetStr);

            // Log informational message
            this.RaiseEventLogMessage(String.Format("Creating XML effects with filter {0}...",filter),
               EvviRex.Interfaces.EventLogLevel.Medium);

            // Create the effects in parallel
            Parallel.ForEach(cells, (cell) =>
            {
                // Get the features
                var filteredFeatures = cell.FilteredFeatures(filter);
                // Runs inside the parallel loop once per entry of the cell list, so a cell's own
                // scenery is written only by the thread handling that entry, while createdEffects
                // is shared by all threads.
                if (filteredFeatures.Count > 0)
                {
                    // Read heading and altitude attributes + create effects
                    foreach (BaseFeature feature in filteredFeatures)
                    {
                        // Determine heading: Take either value or attribute value
                        double heading = 0.0; 
                        // An attribute with this name on the feature wins over reading the
                        // argument as a number: with headingAttribute "HDG" and a feature
                        // attribute HDG=45 the heading is 45, while "90" with no such attribute
                        // gives 90 for every feature.
                        if (feature.HasAttribute(headingAttribute))
                        {
                            var headingStr = feature.GetAttribute(headingAttribute);
                            heading = Convert.ToDouble(headingStr);
                        }
                        else
                        {
                            // Not an attribute... it should be a value!
                            double.TryParse(headingAttribute, out heading);
                        }

                        // Determine altitude: Take either value or attribute value
                        double altitude = 0.0;
                        // Same rule as the heading: an attribute of this name is read if the
                        // feature has one, otherwise the argument itself is parsed, and an
                        // argument that is neither leaves TryParse setting the value to 0.
                        if (feature.HasAttribute(altitudeAttribute))
                        {
                            var altitudeStr = feature.GetAttribute(altitudeAttribute);
                            altitude = Convert.ToDouble(altitudeStr);
                        }
                        else
                        {
                            // Not an attribute... it should be a value!
                            double.TryParse(altitudeAttribute, out altitude);
                        }
                        
                        // Create the effect
                        var pos = feature.GetVertex(0);                        
                        // The placement point is the feature's first vertex, so for lines or
                        // polygons only that vertex counts; the constructor receives the y
                        // coordinate before x.
                        var effect = new EffectPlacement(pos.y,pos.x);
                        // The offset is added after resolving the heading, e.g. a heading of 350
                        // plus an offset of 20 gives 370; no wrap into the 0 to 360 range happens
                        // here.
                        effect.Heading = heading + headingOffset;
                        effect.Altitude = altitude;
                        effect.EffectName = effectName;
                        effect.EffectParam = effectParam;
                        // Each add is followed by an atomic increment of the shared counter, so
                        // cells finishing at the same time do not lose counts in the final log
                        // total.
                        cell.Scenery.AddItem(effect);

                        // Number of created effects
                        Interlocked.Increment(ref createdEffects);
                    }            
                }
            });

            // Log informational message
            this.RaiseEventLogMessage(String.Format("Created {0} XML effects", createdEffects),
               EvviRex.Interfaces.EventLogLevel.Medium);
        }
    }
}
