using EvviRex.Coordinates;
using EvviRex.FSUtils;
using EvviRex.Geometry;
using EvviRex.Interfaces;
using EvviRex.LicenseHelper;
using EvviRex.ObjectModel3D;
using EvviRex.scenProc.DataModel;
using EvviRex.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace EvviRex.scenProc.Steps
{
    /// <summary>
    /// This processing step creates xml brdiges from line features that exist in the grid cells.
    /// </summary>
    internal class CreateXMLBridge : ProcStep
    {
        /// <summary>
        /// The constructor defines the number of arguemnts and its types.
        /// </summary>
        public CreateXMLBridge() :
            base(
                "Create XML extrusion bridges from line features.",
                new int[] { 9, 10 },
                SplitGridRequirement.None,
                ProcStepStatus.Normal,
                ProductFeatures.XSCENERY_EDITOR,
                "None"
            )
        {
            AddArgumentDefinition(StepArgumentType.Filter, "filter", "The filter to select the features from which bridges are created.");
            AddArgumentDefinition(StepArgumentType.Filter, "rampFilter", "The filter to select the features from which the ramps are selected.");
            AddArgumentDefinition(StepArgumentType.Number, "width", "The width of the bridge in meters.");
            AddArgumentDefinition(StepArgumentType.String, "heightAttr", "The attribute that contains the height.");
            AddArgumentDefinition(StepArgumentType.Number, "heightFactor", "The multiplication factor for the height value.");
            AddArgumentDefinition(StepArgumentType.Number, "slope", "The slope used for the ramps of the bridge as percentage (1.0 is 45 degree slope).");
            AddArgumentDefinition(StepArgumentType.XMLBridgeExtrusion, "extrusionProfile", "The GUID of the extrusion profile of the bridge.");
            AddArgumentDefinition(StepArgumentType.XMLBridgeMaterial, "materialSet", "The GUID of the material set of the bridge.");
            AddArgumentDefinition(StepArgumentType.XMLBridgeVectorPlacement, "objectGUID", "The GUID of the object to use for the pilars of the bridge.");
            AddArgumentDefinition(StepArgumentType.XMLBridgeOptions, "options", "Optional options. Possible values are NOPLATFORM to prevent the bridges getting platforms fror traffic.");
        }

        /// <summary>
        /// Returns the attribute value from the feature, or the default value (1.0) if it does not exist.
        /// </summary>
        /// <param name="feat">The feature.</param>
        /// <param name="heightAttr">The name of the attribute to query.</param>
        /// <returns>The bridge height.</returns>
        private double GetBridgeHeight(BaseFeature feat, string heightAttr)
        {
            double height = 1.0;
            if (feat.HasAttribute(heightAttr))
                height = feat.GetAttribute(heightAttr).DoubleValue(1.0);
            return height;
        }

        /// <summary>
        /// Determines the bridge height from filtered bridge spans and ramp features at the specified position.
        /// </summary>
        /// <param name="bridgeFeats">The filtered bridges span features.</param>
        /// <param name="pos">The position to evaluatet the features at.</param>
        /// <param name="heightAttr">The name of the hight attribute.</param>
        /// <param name="heightFactor">The coefficient for the attribute value</param>
        /// <returns></returns>
        private double DetermineBridgeHeight(List<BaseFeature> bridgeFeats, Vector3d pos, string heightAttr, double heightFactor)
        {
            int count = 0;
            double height = 0.0;

            foreach (BaseFeature bridgeFeat in bridgeFeats)
            {
                // Endpoints are matched with ==, so spans only join when their end vertices
                // coincide exactly.
                if ((bridgeFeat.GetVertex(0, -1) == pos) ||
                    (bridgeFeat.GetVertex(bridgeFeat.NumberOfVertices(-1) - 1, -1) == pos))
                {
                    height += GetBridgeHeight(bridgeFeat, heightAttr);
                    count++;
                }
            }

            // The average covers only span features that start or end exactly at pos; the feature
            // being processed always touches its own endpoints, so count is at least 1 when called
            // from Process.
            return height * heightFactor / count;
        }

        /// <summary>
        /// Processes all grid cells with the step.
        /// </summary>
        /// <param name="cells">The list of grid cells to process.</param>
        /// <param name="arguments">The passed arguments.</param>
        public override void Process(List<GridCell> cells, string[] arguments)
        {
            string filter = FilterEvaluator.LimitFilterToFeatureType(arguments[0], "LINE"); // enforce line features here
            string rampFilter = FilterEvaluator.LimitFilterToFeatureType(arguments[1], "LINE"); // enforce line features here
            double width = arguments[2].ToDouble(0.0);
            string heightAttr = arguments[3];
            double heightFactor = arguments[4].ToDouble(0.0);
            double slope = arguments[5].ToDouble(0.0);
            // Ramps run down to 3 below zero rather than ending at zero, so they are a little
            // longer than the bridge height alone would need.
            double depth = -3.0;
            Guid extrusionProfile = GUIDConverter.ParseGuid(arguments[6]);
            Guid materialSet = GUIDConverter.ParseGuid(arguments[7]);
            Guid objectPlacement = GUIDConverter.ParseGuid(arguments[8]);

            // optional argument to suppress platforms
            bool suppressPlatform = false;
            if (arguments.Length > 9)
                if (arguments[9] == "NOPLATFORM")
                    suppressPlatform = true;

            int createdObjects = 0;

            RaiseEventLogMessage($"Creating XML bridges with filter {filter}...", EventLogLevel.Information);

            // create the filter
            FilterEvaluator filterEval = new FilterEvaluator(filter, FilterEvaluator.FilterObjectType.Features);
            FilterEvaluator filterEvalRamp = new FilterEvaluator(rampFilter, FilterEvaluator.FilterObjectType.Features);

            // process the cells
            Parallel.ForEach(cells, cell =>
            {
                // create a dictionary to assign all bridge vectors (pilars) the same probability value
                Dictionary<Vector3d, double> dictProb = new Dictionary<Vector3d, double>();

                // get the filtered features (spans and ramps)
                List<BaseFeature> bridgeFeats = cell.FilteredFeatures(filterEval);
                List<BaseFeature> rampFeats = cell.FilteredFeatures(filterEvalRamp);
                if (bridgeFeats.Count > 0)
                {
                    // combine the features with the same height
                    foreach (BaseFeature feat in bridgeFeats)
                    {
                        // determine height, find all connected features (average or differ)
                        double bridgeStartHeight = DetermineBridgeHeight(bridgeFeats, feat.GetVertex(0, -1), heightAttr, heightFactor);
                        double bridgeEndHeight = DetermineBridgeHeight(bridgeFeats, feat.GetVertex(feat.NumberOfVertices(-1) - 1, -1), heightAttr, heightFactor);
                        double bridgeHeight = GetBridgeHeight(feat, heightAttr) * heightFactor;

                        // create the bridge
                        ExtrusionBridge extrusion = new ExtrusionBridge();
                        extrusion.Width = width;
                        extrusion.ExtrusionProfile = extrusionProfile;
                        extrusion.MaterialSet = materialSet;
                        extrusion.ObjectPlacementGUID = objectPlacement;
                        extrusion.SuppressPlatform = suppressPlatform;

                        // create the start ramp
                        double startRampLen = (bridgeStartHeight - depth) / slope;
                        List<Vector3d> startLine = new List<Vector3d>();
                        // FindSlope fills startLine by walking connected ramp features outward
                        // from the span's first vertex; if no ramp touches it, startLine stays
                        // empty and so does the ramp.
                        FindSlope(rampFeats, startLine, feat.GetVertex(0, -1), startRampLen);
                        List<Vector3d> startRamp = CreateSlope(startLine, startRampLen, bridgeStartHeight, slope);

                        // create the end ramp
                        double endRampLen = (bridgeEndHeight - depth) / slope;
                        List<Vector3d> endLine = new List<Vector3d>();
                        FindSlope(rampFeats, endLine, feat.GetVertex(feat.NumberOfVertices(-1) - 1, -1), endRampLen);
                        List<Vector3d> endRamp = CreateSlope(endLine, endRampLen, bridgeEndHeight, slope);

                        // add the start ramp pilars in reverse order
                        if (startRamp.Count > 0)
                        {
                            // The start ramp is built outward from the bridge, so it is added in
                            // reverse to run from the far ramp end toward the span.
                            for (int i = startRamp.Count - 1; i >= 0; i--)
                            {
                                Vector3d tmp = startRamp[i].Clone();
                                extrusion.AddPilar(tmp);
                            }
                        }

                        // create the middle part at a representative height (in AF2 a line string object containing multiple segments and is refered to as bridge)
                        List<Vector3d> vertices = feat.LocalVertices(null);
                        double featurelen = feat.GetAttribute("FCIRCUM").DoubleValue(0.0);
                        double pos = 0.0;

                        for (int i = 0; i < feat.NumberOfVertices(-1); i++)
                        {
                            if (i > 0)
                                pos += vertices[i].Distance(vertices[i - 1]);
                            // frac is the fraction of the span length reached at this vertex,
                            // taken from the FCIRCUM attribute; a zero FCIRCUM makes frac infinite
                            // or NaN.
                            double frac = pos / featurelen;

                            Vector3d tmp = feat.GetVertex(i, -1).Clone();
                            // The span is split into thirds: the first third blends from the start
                            // height to the span's own height, the middle third stays flat, and
                            // the last third blends to the end height. Example: start 4, span 10,
                            // frac 0.2 gives 4 + 0.6 * 6 = 7.6.
                            if (frac < 0.33)
                                tmp.z = bridgeStartHeight + (frac * 3.0) * (bridgeHeight - bridgeStartHeight);
                            else if (frac < 0.66)
                                tmp.z = bridgeHeight;
                            else
                                tmp.z = bridgeHeight + ((frac - 0.66) * 3.0) * (bridgeEndHeight - bridgeHeight);

                            extrusion.AddPilar(tmp);
                        }

                        // add the end ramp pilars
                        if (endRamp.Count > 0)
                        {
                            for (int i = 0; i < endRamp.Count; i++)
                            {
                                Vector3d tmp = endRamp[i].Clone();
                                extrusion.AddPilar(tmp);
                            }
                        }

                        // Bridges that share a first or last pilar reuse one probability, so
                        // connected pieces show or hide together. The dictionary is per cell, so
                        // this only holds within one cell.
                        if (dictProb.ContainsKey(extrusion.FirstPilar()))
                            extrusion.Probability = dictProb[extrusion.FirstPilar()];
                        else if (dictProb.ContainsKey(extrusion.LastPilar()))
                            extrusion.Probability = dictProb[extrusion.LastPilar()];
                        else
                        {
                            extrusion.Probability = RandomHelper.Instance.NextDouble();
                            dictProb.Add(extrusion.FirstPilar(), extrusion.Probability);
                            // The last pilar is added separately because a closed line can have
                            // the same first and last pilar, and adding it twice would throw.
                            if (!dictProb.ContainsKey(extrusion.LastPilar()))
                                dictProb.Add(extrusion.LastPilar(), extrusion.Probability);
                        }

                        cell.Scenery.AddItem(extrusion);

                        // Interlocked keeps the shared counter correct across the parallel cell
                        // loop.
                        Interlocked.Increment(ref createdObjects);
                    }
                }
            });
            RaiseEventLogMessage($"Created {createdObjects} XML bridges", EventLogLevel.Information);
        }

        /// <summary>
        /// Finds all connected vertices that belong to the same slope, starting from the initial position.
        /// </summary>
        /// <param name="rampFeats">The list of ramps features.</param>
        /// <param name="slopeLine">The list to store the ramp vertices.</param>
        /// <param name="pos">The position to add ramp vertices at.</param>
        /// <param name="slopeLen">The length of the ramp.</param>
        private void FindSlope(List<BaseFeature> rampFeats, List<Vector3d> slopeLine, Vector3d pos, double slopeLen)
        {
            // The heading of the last segment so far is used to stop the walk from turning back
            // along a ramp that branches the other way.
            Vector3d lastSlopeHeading = null;
            if (slopeLine.Count > 1)
                lastSlopeHeading = (slopeLine[slopeLine.Count - 1] - slopeLine[slopeLine.Count - 2]).Normalize();
            foreach (BaseFeature bf in rampFeats)
            {
                if (bf.GetVertex(0, -1) == pos)
                {
                    BaseFeature feat = bf;
                    Vector3d currSlopeHeading = (feat.GetVertex(1, -1) - feat.GetVertex(0, -1)).Normalize();
                    // Only add further points to the slope line if
                    // - heading of this sloped line point connected to another point equals the previous determined slope heading
                    // - or no slope heading has been determined yet
                    if ((lastSlopeHeading == null) || (currSlopeHeading.Dot(lastSlopeHeading) > 0))
                    {
                        // add the ramp points, skipping the connecting point if the slope line already has points
                        for (int i = slopeLine.Count > 0 ? 1 : 0; i < feat.NumberOfVertices(-1); i++)
                        {
                            slopeLine.Add(feat.GetVertex(i, -1));
                        }

                        // find next ramp point, continue only if the overall slope line length has not been reached yet
                        if (new LineFeature(slopeLine).GetAttribute("FCIRCUM").DoubleValue(0.0) < slopeLen)
                            FindSlope(rampFeats, slopeLine, slopeLine[slopeLine.Count - 1], slopeLen);

                        // Only the first matching ramp at a junction is followed.
                        return;
                    }
                }
                else if (bf.GetVertex(bf.NumberOfVertices(-1) - 1, -1) == pos)
                {
                    // A deep copy is reversed so that the shared ramp feature is not modified for
                    // other bridges in the cell.
                    LineFeature feat = bf.Copy(deepCopy: true) as LineFeature;
                    feat.Reverse();
                    Vector3d currSlopeHeading = (feat.GetVertex(1, -1) - feat.GetVertex(0, -1)).Normalize();

                    // only add further points to the slope line if
                    // - heading of this sloped line point connected to another point equals the previous determined slope heading
                    // - or no slope heading has been determined yet
                    if ((lastSlopeHeading == null) || (currSlopeHeading.Dot(lastSlopeHeading) > 0))
                    {
                        // add the ramp points, skipping the connecting point if the slope line already has points
                        for (int i = slopeLine.Count > 0  ? 1 : 0; i < feat.NumberOfVertices(-1); i++)
                        {
                            slopeLine.Add(feat.GetVertex(i, -1));
                        }

                        // find next ramp point, continue only if the overall slope line length has not been reached yet
                        if (new LineFeature(slopeLine).GetAttribute("FCIRCUM").DoubleValue(0.0) < slopeLen)
                            FindSlope(rampFeats, slopeLine, slopeLine[slopeLine.Count - 1], slopeLen);

                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Converts a list of vectors from lat/long to flat earth coordinate in meters.
        /// </summary>
        /// <param name="vertices">The list of vectors to convert.</param>
        /// <returns>The converted list.</returns>
        private List<Vector3d> LocalVertices(List<Vector3d> vertices)
        {
            CoordinateConverter cc = new CoordinateConverter();
            List<Vector3d> localCoordinates = new List<Vector3d>();
            // All points are projected relative to the first vertex, so the list must not be
            // empty.
            Vector3d originLLA = vertices[0];
            for (int i = 0; i < vertices.Count; i++)
            {
                Vector3d localPos = cc.LatLongWGS84toFlatEarthXYZ(vertices[i], originLLA);
                localCoordinates.Add(localPos);
            }

            return localCoordinates;
        }

        /// <summary>
        /// Creates a slope line with a given length.
        /// </summary>
        /// <param name="line">The list of vector positions to follow the slope line.</param>
        /// <param name="slopeLen">A slope line length limit. If exceeded the slope line terminates at this position.</param>
        /// <param name="hgt">The height of the slope line.</param>
        /// <param name="slope">The inclination angle.</param>
        /// <returns>The slope line.</returns>
        private List<Vector3d> CreateSlope(List<Vector3d> line, double slopeLen, double hgt, double slope)
        {
            List<Vector3d> slopeLine = new List<Vector3d>();

            if (line.Count > 0)
            {
                List<Vector3d> localLine = LocalVertices(line);

                double len = 0.0;
                // Index 0 is the joint with the bridge and is not included, because the span
                // already holds that vertex.
                for (int i = 1; i < line.Count; i++)
                {
                    Vector3d p1 = line[i].Clone();
                    Vector3d localP0 = localLine[i - 1].Clone();
                    Vector3d localP1 = localLine[i].Clone();
                    double segLen = localP0.Distance(localP1);
                    // The segment that crosses slopeLen is cut at the exact length, and the ramp
                    // ends there.
                    if ((len + segLen) > slopeLen)
                    {
                        Vector3d localPos = localP0 + (localP1 - localP0).Normalize() * (slopeLen - len);
                        p1 = new CoordinateConverter().FlatEarthXYZtoLatLongWGS84(localPos, line[0]);
                        // Height drops linearly with distance along the ramp; at the cut point it
                        // is hgt - slope * slopeLen, which equals depth when slopeLen comes from
                        // Process.
                        p1.z = hgt - slope * slopeLen;
                        slopeLine.Add(p1);
                        return slopeLine;
                    }

                    len += segLen;
                    p1.z = hgt - slope * len;
                    slopeLine.Add(p1);
                }
            }

            return slopeLine;
        }
    }
}
