/*
 * Creates one effect placement for each filtered feature, processing the grid cells in parallel.
 * The effect is placed at the feature's first vertex. Heading and altitude are read from a named
 * attribute; if the feature lacks that attribute, the argument text itself is parsed as a number.
 * The heading offset is then added to the heading. The effect name and optional parameters are
 * copied unchanged onto every placement. A shared counter collects the total for the closing log
 * message.
 */
using EvviRex.LicenseHelper;
using EvviRex.ObjectModel3D;
using EvviRex.scenProc.DataModel;
using EvviRex.Utils;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace EvviRex.scenProc.Steps
{
    /// <summary>
    /// This processing step creates xml effects from features that exist in the grid cells.
    /// </summary>
    internal class CreateXMLEffect : ProcStep
    {
        /// <summary>
        /// The constructor defines the number of arguemnts and its types.
        /// </summary>
        public CreateXMLEffect() :
            base(
                "Create XML effects from the selected features.",
                new int[] { 5, 6 },
                SplitGridRequirement.None,
                ProcStepStatus.Normal,
                ProductFeatures.XSCENERY_EDITOR,
                "None"
            )
        {
            AddArgumentDefinition(StepArgumentType.Filter, "filter", "Filter to select the features to create an XML effect from.");
            AddArgumentDefinition(StepArgumentType.EffectName, "effect", "Name of the effect file to use.");
            AddArgumentDefinition(StepArgumentType.String, "headingAttribute", "Name of the attribute that contains the heading. If the attribute does not exist the entered text will be used as heading value.");
            AddArgumentDefinition(StepArgumentType.Number, "headingOffset", "Offset to apply to the heading.");
            AddArgumentDefinition(StepArgumentType.Number, "altitude", "Altitude above ground level for the effects.");
            AddArgumentDefinition(StepArgumentType.EffectParam, "effectParameters", "Optional parameters to apply to the effect.");
        }

        /// <summary>
        /// Processes all grid cells with the step.
        /// </summary>
        /// <param name="cells">The list of grid cells to process.</param>
        /// <param name="arguments">The passed arguments.</param>
        public override void Process(List<GridCell> cells, string[] arguments)
        {
            string filter = arguments[0];
            string effectName = arguments[1];
            string headingAttribute = arguments[2];
            string headingOffsetText = arguments[3];
            // Treated like the heading argument: an attribute name, or a literal altitude for
            // features that lack that attribute.
            string altitudeAttribute = arguments[4];
            // Stays empty when the optional sixth argument is absent, so every placement then gets
            // an empty parameter string.
            string effectParam = string.Empty;
            if (arguments.Length > 5)
                effectParam = arguments[5];

            int createdEffects = 0;
            double headingOffset = headingOffsetText.ToDouble(0.0);

            RaiseEventLogMessage($"Creating XML effects with filter {filter}...", EventLogLevel.Information);

            // create the filter
            FilterEvaluator filterEval = new FilterEvaluator(filter, FilterEvaluator.FilterObjectType.Features);

            // process the cells
            Parallel.ForEach(cells, cell =>
            {
                // get the filtered features
                List<BaseFeature> filteredFeatures = cell.FilteredFeatures(filterEval);

                // process the features
                if (filteredFeatures.Count > 0)
                {
                    foreach (BaseFeature feature in filteredFeatures)
                    {
                        // With no such attribute, the argument text is parsed instead: "90" gives
                        // heading 90. A name like "HDG" that the feature lacks leaves heading at
                        // 0, because TryParse sets its out value to 0 when parsing fails.
                        double heading = 0.0;
                        if (feature.HasAttribute(headingAttribute))
                            heading = feature.GetAttribute(headingAttribute).DoubleValue(0.0);
                        else
                            double.TryParse(headingAttribute, out heading);

                        double altitude = 0.0;
                        if (feature.HasAttribute(altitudeAttribute))
                            altitude = feature.GetAttribute(altitudeAttribute).DoubleValue(0.0);
                        else
                            double.TryParse(altitudeAttribute, out altitude);

                        // Only vertex 0 is used, so a line or polygon gets a single effect at its
                        // start point; y is passed before x to the constructor.
                        Vector3d position = feature.GetVertex(0, -1);
                        EffectPlacement effectPlacement = new EffectPlacement(position.y, position.x);
                        // The sum is not wrapped, e.g. heading 350 plus offset 20 stores 370.
                        effectPlacement.Heading = heading + headingOffset;
                        effectPlacement.Altitude = altitude;
                        effectPlacement.EffectName = effectName;
                        effectPlacement.EffectParam = effectParam;
                        cell.Scenery.AddItem(effectPlacement);
                        // Interlocked is required because Parallel.ForEach increments this counter
                        // from several threads at once.
                        Interlocked.Increment(ref createdEffects);
                    }
                }
            });

            RaiseEventLogMessage($"Created {createdEffects} XML effects", EventLogLevel.Information);
        }
    }
}
