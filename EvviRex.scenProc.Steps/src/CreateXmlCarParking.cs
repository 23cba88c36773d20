/*
 * Turns each selected polygon feature in every grid cell into a car parking scenery item that
 * carries the polygon's outline and one shared set of object flags. The flags are parsed once from
 * the optional second argument, before the cells are processed in parallel. Each cell adds items
 * to its own scenery and reports progress. The total is counted with Interlocked and logged at the
 * end.
 */
using EvviRex.Autogen;
using EvviRex.Interfaces.Events;
using EvviRex.Object.DataModel;
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.Steps.Arguments;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace EvviRex.scenProc.Steps
{
    public class CreateXmlCarParking : ProcStep
    {
        public CreateXmlCarParking() : base("CreateXMLCarParking", "Create MSFS exclude polygons (terrain vector style) from the selected features.", [1,2], SplitGridRequirement.None, ProcStepStatus.Normal)
        {
            AddArgumentDefinition(StepArgumentType.Filter, "filter", "Filter to select the features to create car parks from.");
            AddArgumentDefinition(StepArgumentType.XMLObjectOptions, "options", "Optional options. Possible values are: NOAUTOGENSUPPRESSION, NOCRASH, NOSHADOW, NOFOG, NOZWRITE, NOZTEST, ALTISMSL, SNAPTOGROUND, SNAPTONORMAL, COMPLEXITY_SPARE, COMPLEXITY_NORMAL, COMPLEXITY_DENSE, COMPLEXITY_VERY_DENSE and COMPLEXITY_EXTREMELY_DENSE");
        }

        public override void Process(List<GridCell> cells, string[] arguments)
        {
            // The filter is narrowed to POLYGON features, which is what the PolygonFeature cast
            // below relies on.
            string filter = FilterEvaluator.LimitFilterToFeatureType(arguments[0], "POLYGON");

            RaiseEventLogMessage($"Creating MSFS car parking polyons from features {filter}", EventLogLevel.Information);

            int count = 0;
            int curCell = 0;
            int numCells = cells.Count;

            // Without an options argument every flag stays off and complexity is VERY_SPARSE, so
            // altitude is treated as above ground level.
            bool NoAutogenSuppression = false;
            bool NoShadow = false;
            bool NoCrash = false;
            bool NoZWrite = false;
            bool NoZTest = false;
            bool NoFog = false;
            bool AltIsMsl = false;
            bool SnapToGround = false;
            bool SnapToNormal = false;
            ImageComplexity complexity = ImageComplexity.VERY_SPARSE;

            if (arguments.Length > 1)
            {
                NoAutogenSuppression = OptionsHelper.ContainsOption(arguments[1], XmlObjectOptionsValues.NOAUTOGENSUPPRESSION);
                NoCrash = OptionsHelper.ContainsOption(arguments[1], XmlObjectOptionsValues.NOCRASH);
                NoZWrite = OptionsHelper.ContainsOption(arguments[1], XmlObjectOptionsValues.NOZWRITE);
                NoShadow = OptionsHelper.ContainsOption(arguments[1], XmlObjectOptionsValues.NOSHADOW);
                NoZTest = OptionsHelper.ContainsOption(arguments[1], XmlObjectOptionsValues.NOZTEST);
                NoFog = OptionsHelper.ContainsOption(arguments[1], XmlObjectOptionsValues.NOFOG);
                AltIsMsl = OptionsHelper.ContainsOption(arguments[1], XmlObjectOptionsValues.ALTISMSL);
                SnapToGround = OptionsHelper.ContainsOption(arguments[1], XmlObjectOptionsValues.SNAPTOGROUND);
                SnapToNormal = OptionsHelper.ContainsOption(arguments[1], XmlObjectOptionsValues.SNAPTONORMAL);
                complexity = OptionsHelper.ParseComplexity(arguments[1]);
            }

            FilterEvaluator filterEval = new FilterEvaluator(filter, FilterEvaluator.FilterObjectType.Feature);

            Parallel.ForEach(cells, cell =>
            {
                foreach (var fr in cell.FilteredFeatures(filterEval))
                {
                    PolygonFeature feat = fr as PolygonFeature;
                    // The item is anchored at the center of the polygon's bounding box, with Y
                    // passed first and X second; the full outline is then copied vertex by vertex.
                    var center = feat.GetBoundingBox().Center;

                    CarParking carParking = new CarParking(center.Y, center.X);
                    carParking.NoAutogenSuppresion = NoAutogenSuppression;
                    carParking.NoZWrite = NoZWrite;
                    carParking.NoZTest = NoZTest;
                    carParking.NoShadow = NoShadow;
                    carParking.NoFog = NoFog;
                    carParking.NoCrash = NoCrash;
                    // The item stores the inverse of the ALTISMSL option, so absence of ALTISMSL
                    // means above-ground altitude.
                    carParking.AltIsAgl = !AltIsMsl;
                    carParking.SnapToGround = SnapToGround;
                    carParking.SnapToNormal = SnapToNormal;
                    carParking.Complexity = complexity;
                    for (int vn = 0; vn < feat.NumberOfVertices(); vn++)
                    {
                        carParking.AddVertex(feat.GetVertex(vn));
                    }
                    cell.Scenery.AddItem(carParking);

                    Interlocked.Increment(ref count);
                }

                // Both values are converted to double so the fraction is not integer division.
                // Example: 3 of 8 cells gives 0.375 rather than 0.
                RaiseProgressMessage(Convert.ToDouble(curCell) / Convert.ToDouble(numCells), "Creating MSFS car parking polygons");

                curCell++;
            });

            RaiseEventLogMessage($"Added {count} MSFS car parking polygons", EventLogLevel.Information);
        }

    }
}
