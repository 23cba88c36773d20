/*
 * Tags features by whether the centre of their bounding box lies inside polygons picked by a
 * second filter, one grid cell at a time. ScanAttributes registers the attribute name and literal
 * value in the shared summary dictionary. Process reads the optional fifth argument into three
 * flags, then tests each selected feature against its cell's selected polygons, with cells run in
 * parallel. The NOT_INSIDE mode is checked first, then ADD_POLYGON, then COPY_ATTR, so when
 * several keywords are given only the first applies. With none of them, the attribute goes on
 * features that lie inside any polygon.
 */
using System;
using System.Collections.Generic;
using EvviRex.Geometry;
using EvviRex.scenProc.DataModel;

namespace EvviRex.scenProc.Steps
{
    public class AddAttributeIfInside : ProcStep
    {
        /// <summary>
        /// The counts 4 and 5 match the four required arguments plus the optional option argument,
        /// which Process reads only when it is present.
        /// </summary>
        public AddAttributeIfInside() : base("AddAttributeIfInside", "Add a new attribute to all features that are inside the selected polygons.", new int[] { 4, 5 }, SplitGridRequirement.None, ProcStepStatus.Normal, "None")
        {
            AddArgumentDefinition(Arguments.StepArgumentType.Filter, "filter", "Filter to select features to add the attribute to.");
            AddArgumentDefinition(Arguments.StepArgumentType.Filter, "filterPolygon", "Filter to select the features that the feature center should be inside.");
            AddArgumentDefinition(Arguments.StepArgumentType.AttributeCategory, "type;category", "Name for the attribute to add.");
            AddArgumentDefinition(Arguments.StepArgumentType.String, "value", "Value for the attribute to add.");
            AddArgumentDefinition(Arguments.StepArgumentType.InsideOption, "option", "Optional option, NOT_INSIDE indicates that attributes will be added to features that are not inside the selected polygons, ADD_POLYGON indicates that the attribute should be added to the polygon feature inside which the tested feature is and COPY_ATTR indicates that the attributes of the polygon should be copied to features that are inside it instead of adding a new attribute.");
        }

        public override void ScanAttributes(string[] arguments, bool quick)
        {
            Dictionary<string, AttributeSummary> attributeSummaries = AttributeSummaryDictionary.Instance.Dictionary;
            // Get category name and add to list
            string key = Attributes.GetCategoryName(arguments[2]);
            AttributeType attrType = Attributes.GetCategoryAttributeType(arguments[2]);
            // Check if the key exists in the dictionary, add new key otherwise
            if (!attributeSummaries.ContainsKey(key))
            {
                attributeSummaries.Add(key, new AttributeSummary(key, attrType));
            }
            // The literal value is recorded even in COPY_ATTR or ADD_POLYGON mode, because the
            // option argument is not read here.
            attributeSummaries[key].AddValue(arguments[3]);
        }

        public override void Process(List<GridCell> cells, string[] arguments)
        {
            string filterFeature = arguments[0];
            // The PolygonFeature loops below cast each selected feature, and they rely on this
            // filter being narrowed to POLYGON features.
            string filterPoly = FilterEvaluator.LimitFilterToFeatureType(arguments[1], "POLYGON");
            string attrName = Attributes.GetCategoryName(arguments[2]);
            AttributeType attrType = Attributes.GetCategoryAttributeType(arguments[2]);
            string value = arguments[3];
            bool not_inside = false;
            bool copy_attr = false;
            bool add_poly = false;
            if (arguments.Length > 4)
            {
                // The keywords are found with Contains, so one argument holding both NOT_INSIDE
                // and COPY_ATTR sets both flags.
                not_inside = arguments[4].Contains("NOT_INSIDE");
                copy_attr = arguments[4].Contains("COPY_ATTR");
                add_poly = arguments[4].Contains("ADD_POLYGON");
            }
            RaiseEventLogMessage($"Adding attribute {attrName} with value {value} to features {filterFeature} that are inside {filterPoly}", EvviRex.Interfaces.Events.EventLogLevel.Information);
            int count = 0;

            int curCell = 0;
            int numCells = cells.Count;
            // Both evaluators are built once and shared by every parallel iteration.
            FilterEvaluator filterEvalFeature = new FilterEvaluator(filterFeature, FilterEvaluator.FilterObjectType.Feature);
            FilterEvaluator filterEvalPoly = new FilterEvaluator(filterPoly, FilterEvaluator.FilterObjectType.Feature);
            System.Threading.Tasks.Parallel.ForEach(cells, cell =>
            {
                // Features and polygons come from the same cell, so a feature is only tested
                // against the polygons of its own cell.
                List<BaseFeature> features = cell.FilteredFeatures(filterEvalFeature);
                List<BaseFeature> polygonFeatures = cell.FilteredFeatures(filterEvalPoly);
                foreach (BaseFeature featureTest in features)
                {
                    if (not_inside){
                        // Add attribute outside of selected features
                        bool is_inside = true;
                        foreach (PolygonFeature feature in polygonFeatures)
                        {
                            // Only the centre of the tested feature's bounding box is checked, so
                            // a feature that partly overlaps a polygon counts by where its centre
                            // falls.
                            if (feature.IsInside(featureTest.GetBoundingBox().Center))
                            {
                                // Stop searching once the feature is found inside a polygon
                                is_inside = false;
                                break;
                            }
                        }
                        if (is_inside)
                        {
                            featureTest.AddAttribute(attrName, value, attrType);
                            System.Threading.Interlocked.Increment(ref count);
                        }
                        continue;
                    }

                    // In this mode the polygon gets the attribute, not the tested feature, and the
                    // loop does not stop at the first hit. Every polygon that contains the centre
                    // is updated and counted, once for each feature inside it.
                    if (add_poly)
                    {
                        // Add attribute to object that the tested feature is inside of
                        foreach (PolygonFeature feature in polygonFeatures)
                        {
                            if (feature.IsInside(featureTest.GetBoundingBox().Center))
                            {
                                feature.AddAttribute(attrName, value, attrType);
                                System.Threading.Interlocked.Increment(ref count);
                            }
                        }
                        continue;
                    }

                    // Copy the listed attributes from the polygon the tested feature is inside of
                    if (copy_attr)
                    {
                        foreach (PolygonFeature feature in polygonFeatures)
                        {
                            if (feature.IsInside(featureTest.GetBoundingBox().Center))
                            {
                                // Here the attribute name argument is read as a comma-separated
                                // list of names, and the value argument is not used. For example,
                                // height,roof copies whichever of the two the polygon has, and
                                // count rises once per copied attribute.
                                foreach(string attributeName in attrName.Split(','))
                                {
                                    if (feature.HasAttribute(attributeName))
                                    {
                                        featureTest.AddAttribute(attributeName, feature.GetAttribute(attributeName));
                                        System.Threading.Interlocked.Increment(ref count);
                                    }
                                }
                                // Only the first polygon that contains the centre is copied from.
                                break;
                            }
                        }
                        continue;
                    }

                    // Add attribute inside of all selected features
                    foreach (PolygonFeature feature in polygonFeatures)
                    {
                        // In the default mode the feature gets the attribute once, at the first
                        // containing polygon, whatever other polygons overlap.
                        if (feature.IsInside(featureTest.GetBoundingBox().Center))
                        {
                            featureTest.AddAttribute(attrName, value, attrType);
                            System.Threading.Interlocked.Increment(ref count);
                            // Stop searching once the feature is found inside a polygon
                            break;
                        }
                    }
                }

                RaiseProgressMessage(Convert.ToDouble(curCell) / Convert.ToDouble(numCells), "Adding attribute");
                curCell++;
            });

            RaiseEventLogMessage($"Added attribute to {count} features", EvviRex.Interfaces.Events.EventLogLevel.Information);
        }
    }
}
