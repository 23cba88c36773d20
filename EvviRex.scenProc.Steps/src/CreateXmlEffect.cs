/*
 * Places one effect scenery item at the first vertex of each selected feature, handling the grid
 * cells in parallel. Heading and altitude are worked out per feature from attribute names or
 * literal numbers. The effect name, parameters and object flags are read once from the arguments
 * and copied onto every item. The number of created effects is summed with Interlocked and logged
 * when all cells are done.
 */
using EvviRex.Autogen;
using EvviRex.Interfaces.Events;
using EvviRex.Object.DataModel;
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.Steps.Arguments;
using EvviRex.Utils;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace EvviRex.scenProc.Steps
{
    public class CreateXmlEffect : ProcStep
    {
        public CreateXmlEffect() : base("CreateXMLEffect", "Create XML effects from the selected features.", [5,6,7], SplitGridRequirement.None, ProcStepStatus.Normal)
        {
            AddArgumentDefinition(StepArgumentType.Filter, "filter", "Filter to select the features to create an XML effect from.");
            AddArgumentDefinition(StepArgumentType.EffectName, "effect", "Name of the effect file to use.");
            AddArgumentDefinition(StepArgumentType.String, "headingAttribute", "Name of the attribute that contains the heading. If the attribute does not exist the entered text will be used as heading value.");
            AddArgumentDefinition(StepArgumentType.Number, "headingOffset", "Offset to apply to the heading.");
            AddArgumentDefinition(StepArgumentType.String, "altitude", "Altitude above ground level for the effects.");
            AddArgumentDefinition(StepArgumentType.EffectParam, "effectParameters", "Optional parameters to apply to the effect.");
            AddArgumentDefinition(StepArgumentType.XMLObjectOptions, "options", "Optional options. Possible values are: NOAUTOGENSUPPRESSION, NOCRASH, NOSHADOW, NOFOG, NOZWRITE, NOZTEST, ALTISMSL, SNAPTOGROUND, SNAPTONORMAL, COMPLEXITY_SPARE, COMPLEXITY_NORMAL, COMPLEXITY_DENSE, COMPLEXITY_VERY_DENSE and COMPLEXITY_EXTREMELY_DENSE");
        }

        public override void Process(List<GridCell> cells, string[] arguments)
        {
            // Unlike the bridge and car parking steps, the filter is not narrowed to a feature
            // type, so any feature with at least one vertex can be used; only vertex 0 decides the
            // position.
            string filter = arguments[0];
            string effectName = arguments[1];
            string headingAttribute = arguments[2];
            string headingOffsetText = arguments[3];
            string altitudeAttribute = arguments[4];
            // Effect parameters default to an empty string when the arguments stop after altitude.
            // Options are read from index 6, so supplying options also requires an entry in the
            // parameter slot at index 5.
            string effectParam = string.Empty;
            if (arguments.Length > 5)
            {
                effectParam = arguments[5];
            }
            bool NoAutogenSuppression = false;
            bool NoShadow = false;
            bool NoCrash = false;
            bool NoZWrite = false;
            bool NoZTest = false;
            bool NoFog = false;
            bool AltIsMsl = false;
            bool SnapToGround = false;
            bool SnapToNormal = false;
            // Without an options argument every flag stays off and complexity is VERY_SPARSE.
            ImageComplexity complexity = ImageComplexity.VERY_SPARSE;

            if (arguments.Length > 6)
            {
                NoAutogenSuppression = OptionsHelper.ContainsOption(arguments[6], XmlObjectOptionsValues.NOAUTOGENSUPPRESSION);
                NoCrash = OptionsHelper.ContainsOption(arguments[6], XmlObjectOptionsValues.NOCRASH);
                NoZWrite = OptionsHelper.ContainsOption(arguments[6], XmlObjectOptionsValues.NOZWRITE);
                NoShadow = OptionsHelper.ContainsOption(arguments[6], XmlObjectOptionsValues.NOSHADOW);
                NoZTest = OptionsHelper.ContainsOption(arguments[6], XmlObjectOptionsValues.NOZTEST);
                NoFog = OptionsHelper.ContainsOption(arguments[6], XmlObjectOptionsValues.NOFOG);
                AltIsMsl = OptionsHelper.ContainsOption(arguments[6], XmlObjectOptionsValues.ALTISMSL);
                SnapToGround = OptionsHelper.ContainsOption(arguments[6], XmlObjectOptionsValues.SNAPTOGROUND);
                SnapToNormal = OptionsHelper.ContainsOption(arguments[6], XmlObjectOptionsValues.SNAPTONORMAL);
                complexity = OptionsHelper.ParseComplexity(arguments[6]);
            }

            int createdEffects = 0;

            // Parsed once outside the parallel loop, because the same offset applies to every
            // feature.
            double headingOffset = Converter.ToDouble(headingOffsetText);

            RaiseEventLogMessage($"Creating XML effects with filter {filter}...", EventLogLevel.Information);

            FilterEvaluator filterEval = new FilterEvaluator(filter, FilterEvaluator.FilterObjectType.Feature);

            Parallel.ForEach(cells, cell =>
            {
                var xmlFeats = cell.FilteredFeatures(filterEval);
                if (xmlFeats.Count > 0)
                {
                    foreach (var fr in xmlFeats)
                    {
                        // The heading comes from the named attribute, or, as the argument
                        // description states, the entered text is used as the number when no such
                        // attribute exists; the offset is added afterwards. Example: text "90"
                        // with no matching attribute and offset 15 gives 105. No wrapping into a 0
                        // to 360 range happens here.
                        double val = fr.GetAttributeOrParseAsDouble(headingAttribute);
                        double heading = val + headingOffset;

                        // The same lookup rule as heading applies. Whether the value is read above
                        // ground or above sea level follows AltIsAgl, set below.
                        double altitude = fr.GetAttributeOrParseAsDouble(altitudeAttribute);

                        var pos = fr.GetVertex(0);

                        // The item is anchored with Y passed first and X second, the same order
                        // used for car parking.
                        EffectPlacement effect = new EffectPlacement(pos.Y, pos.X);
                        effect.Heading = heading;
                        effect.Altitude = altitude;
                        effect.EffectName = effectName;
                        effect.EffectParam = effectParam;
                        effect.NoAutogenSuppresion = NoAutogenSuppression;
                        effect.NoZWrite = NoZWrite;
                        effect.NoZTest = NoZTest;
                        effect.NoShadow = NoShadow;
                        effect.NoFog = NoFog;
                        effect.NoCrash = NoCrash;
                        // The item stores the inverse of the ALTISMSL option, so absence of
                        // ALTISMSL means above-ground altitude.
                        effect.AltIsAgl = !AltIsMsl;
                        effect.SnapToGround = SnapToGround;
                        effect.SnapToNormal = SnapToNormal;
                        effect.Complexity = complexity;

                        cell.Scenery.AddItem(effect);

                        // Interlocked keeps the shared count correct while cells run concurrently.
                        Interlocked.Increment(ref createdEffects);

                    }
                }
            });
            RaiseEventLogMessage($"Created {createdEffects} XML effects", EventLogLevel.Information);
        }
    }
}
