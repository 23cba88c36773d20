/*
 * Turns selected line features in each grid cell into extrusion bridge scenery items. Process
 * reads the arguments once and then handles the cells in parallel. For every bridge line it
 * averages the heights at each joint with DetermineBridgeHeight, grows a ramp path from each end
 * with FindSlope, and lowers that path toward a fixed depth with CreateSlope. Pilars are then
 * added in one continuous order: the start ramp reversed, the bridge vertices with interpolated
 * heights, then the end ramp. Bridges in the same cell that share a first or last pilar position
 * reuse one random probability through a per-cell dictionary. The number of created bridges is
 * summed across threads with Interlocked and logged at the end.
 */
using EvviRex.Autogen;
using EvviRex.Coordinates;
using EvviRex.Geometry;
using EvviRex.Interfaces.Events;
using EvviRex.Object.DataModel;
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.Steps.Arguments;
using EvviRex.Utils;
using EvviRex.Utils.FS;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace EvviRex.scenProc.Steps
{
    class CreateXmlBridge : ProcStep
    {
        /// <summary>
        /// Arguments are registered in the order Process reads them by index: filter is 0 and
        /// objectGUID is 8. Options at index 9 is the only argument Process treats as possibly
        /// absent.
        /// </summary>
        public CreateXmlBridge() : base("CreateXMLBridge", "Create XML extrusion bridges from line features.", [9, 10], SplitGridRequirement.None, ProcStepStatus.Normal)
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
        /// Returns the raw, unscaled height from the named attribute, falling back to 1.0 when the
        /// attribute is absent and passing 1.0 as the default to DoubleValue. Callers apply
        /// heightFactor themselves.
        /// </summary>
        static double GetBridgeHeight(BaseFeature feat, string heightAttr)
        {
            double height = 1.0;
            if (feat.HasAttribute(heightAttr))
            {
                height = feat.GetAttribute(heightAttr).DoubleValue(1.0);
            }
            return height;
        }

        /// <summary>
        /// Averages the raw heights of every bridge feature that starts or ends exactly at pos,
        /// then scales the average by heightFactor, so pieces meeting at a joint get one common
        /// height there. Example: two pieces with heights 6 and 10 meet, and factor 1.5 gives (16 *
        /// 1.5) / 2 = 12. Process passes an endpoint of a feature that is itself in the list, so
        /// amount is at least 1 on that path.
        /// </summary>
        double DetermineBridgeHeight(List<BaseFeature> bridgeFeats, Vector3D pos, string heightAttr, double heightFactor)
        {
            int amount = 0;
            double height = 0.0;
            foreach (var fr in bridgeFeats)
            {
                // Only the first and last vertices count as joints; a bridge touching pos with an
                // interior vertex does not contribute.
                if ((fr.GetVertex(0) == pos) || (fr.GetVertex(fr.NumberOfVertices() - 1) == pos))
                {
                    height = height + GetBridgeHeight(fr, heightAttr);
                    amount++;
                }
            }

            return (height * heightFactor) / amount;
        }

        public override void Process(List<GridCell> cells, string[] arguments)
        {
            // Both filters are narrowed to LINE features, because bridge ends are read as vertex 0
            // and the last vertex, and ramps are walked vertex by vertex.
            string xmlfilter = FilterEvaluator.LimitFilterToFeatureType(arguments[0], "LINE");
            string rampFilter = FilterEvaluator.LimitFilterToFeatureType(arguments[1], "LINE");
            double width = Converter.ToDouble(arguments[2]);
            string heightAttr = arguments[3];
            double heightFactor = Converter.ToDouble(arguments[4]);
            double slope = Converter.ToDouble(arguments[5]);

            // Height the ramps descend to; ramp lengths below are sized so that a ramp of full
            // length ends exactly at this height.
            double depth = -3.0;

            Guid extrusionProfile = GuidConverter.ParseGuid(arguments[6]);
            Guid materialSet = GuidConverter.ParseGuid(arguments[7]);
            Guid objectPlacement = GuidConverter.ParseGuid(arguments[8]);
            bool suppressPlatform = false;
            // Only the exact text NOPLATFORM turns platforms off; any other value, or no
            // ninth-index argument, leaves them on.
            if ((arguments.Length > 9) && (arguments[9] == "NOPLATFORM"))
            {
                suppressPlatform = true;
            }

            int createdObjects = 0;

            RaiseEventLogMessage($"Creating XML bridges with filter {xmlfilter}...", EventLogLevel.Information);

            FilterEvaluator filterEval = new FilterEvaluator(xmlfilter, FilterEvaluator.FilterObjectType.Feature);

            FilterEvaluator filterEvalRamp = new FilterEvaluator(rampFilter, FilterEvaluator.FilterObjectType.Feature);

            Parallel.ForEach(cells, cell =>
            {
                // Created inside the parallel body, so probability sharing links only bridges
                // within the same cell and needs no locking.
                Dictionary<Vector3D, double> probabilities = new Dictionary<Vector3D, double>();
                var xmlFeats = cell.FilteredFeatures(filterEval);
                var rampFeats = cell.FilteredFeatures(filterEvalRamp);
                if (xmlFeats.Count > 0)
                {
                    foreach (var fr in xmlFeats)
                    {
                        double heightStart = DetermineBridgeHeight(xmlFeats, fr.GetVertex(0), heightAttr, heightFactor);
                        double heightEnd = DetermineBridgeHeight(xmlFeats, fr.GetVertex(fr.NumberOfVertices() - 1), heightAttr, heightFactor);
                        double heightMiddle = GetBridgeHeight(fr, heightAttr) * heightFactor;

                        ExtrusionBridge extrusion = new ExtrusionBridge();
                        extrusion.Width = width;
                        extrusion.ExtrusionProfile = extrusionProfile;
                        extrusion.MaterialSet = materialSet;
                        extrusion.ObjectPlacementGUID = objectPlacement;
                        extrusion.SuppressPlatform = suppressPlatform;

                        // Horizontal ramp length needed to drop from heightStart to depth at the
                        // given slope. Example: heightStart 7 and slope 0.5 give (7 - (-3)) / 0.5
                        // = 20.
                        double slopeLenStart = (heightStart - depth) / slope;

                        // Starts empty, so FindSlope has no previous direction and accepts the
                        // first ramp touching this endpoint.
                        List<Vector3D> slopeLineStart = new List<Vector3D>();
                        FindSlope(rampFeats, slopeLineStart, fr.GetVertex(0), slopeLenStart);
                        var slopeStart = CreateSlope(slopeLineStart, slopeLenStart, heightStart, slope);

                        double slopeLenEnd = (heightEnd - depth) / slope;

                        List<Vector3D> slopeLineEnd = new List<Vector3D>();
                        FindSlope(rampFeats, slopeLineEnd, fr.GetVertex(fr.NumberOfVertices() - 1), slopeLenEnd);
                        var slopeEnd = CreateSlope(slopeLineEnd, slopeLenEnd, heightEnd, slope);

                        if (slopeStart.Count > 0)
                        {
                            // CreateSlope returns points ordered outward from the bridge, so
                            // walking backwards puts the outer ramp end first and leads the pilars
                            // into the bridge. The bridge vertex itself is not in the slope list,
                            // because CreateSlope starts at index 1, so it is not added twice.
                            for (int xp = slopeStart.Count - 1; xp >= 0; xp--)
                            {
                                Vector3D p = slopeStart[xp].Clone();
                                extrusion.AddPilar(p);
                            }
                        }

                        // Local flat coordinates used only to measure segment distances; the pilar
                        // positions themselves still come from GetVertex.
                        var localVert = fr.LocalVertices();

                        double circumference = fr.GetAttribute("FCIRCUM").DoubleValue();
                        double currCircum = 0.0;
                        for (int i = 0; i < fr.NumberOfVertices(); i++)
                        {
                            if (i > 0)
                            {
                                currCircum = currCircum + (localVert[i].Distance(localVert[i - 1]));
                            }
                            // Fraction of FCIRCUM covered up to vertex i. In the first third the
                            // height rises from heightStart toward heightMiddle, in the middle
                            // third it stays at heightMiddle, and in the last third it moves
                            // toward heightEnd. Example: heightStart 4, heightMiddle 10 and part
                            // 0.2 give 4 + 0.2 * 3 * 6 = 7.6.
                            double part = currCircum / circumference;

                            Vector3D p = fr.GetVertex(i).Clone();
                            if (part < 0.33)
                            {
                                p.Z = heightStart + (part * 3.0 * (heightMiddle - heightStart));
                            }
                            else
                            if (part < 0.66)
                            {
                                p.Z = heightMiddle;
                            }
                            else
                            {
                                p.Z = heightMiddle + ((part - 0.66) * 3.0 * (heightEnd - heightMiddle));
                            }

                            extrusion.AddPilar(p);
                        }

                        // The end ramp is kept in forward order, so the pilars continue outward
                        // from the bridge end to the ramp's outer point.
                        if (slopeEnd.Count > 0)
                        {
                            for (int xp = 0; xp < slopeEnd.Count; xp++)
                            {
                                Vector3D p = slopeEnd[xp].Clone();
                                extrusion.AddPilar(p);
                            }
                        }

                        // A probability already recorded at either end by an earlier bridge in
                        // this cell is reused, so connected pieces share it. Otherwise a new value
                        // is drawn and stored under both ends. The first pilar is the outer end of
                        // the start ramp when a ramp was found, otherwise the bridge's first
                        // vertex.
                        if (probabilities.ContainsKey(extrusion.FirstPilar()))
                        {
                            extrusion.Probability = probabilities[extrusion.FirstPilar()];
                        }
                        else
                        if (probabilities.ContainsKey(extrusion.LastPilar()))
                        {
                            extrusion.Probability = probabilities[extrusion.LastPilar()];
                        }
                        else
                        {
                            extrusion.Probability = RandomHelper.Instance.NextDouble();
                            probabilities.Add(extrusion.FirstPilar(), extrusion.Probability);
                            // The first and last pilars can coincide, for example on a closed
                            // line, and Dictionary.Add would throw on the duplicate key.
                            if (!probabilities.ContainsKey(extrusion.LastPilar()))
                            {
                                probabilities.Add(extrusion.LastPilar(), extrusion.Probability);
                            }
                        }

                        cell.Scenery.AddItem(extrusion);

                        // Interlocked is needed because many cells update this counter
                        // concurrently.
                        Interlocked.Increment(ref createdObjects);

                    }
                }
            });
            RaiseEventLogMessage($"Created {createdObjects} XML bridges", EventLogLevel.Information);
        }

        /// <summary>
        /// Extends slopeLine along ramp features connected at pos, recursing from the new end until
        /// the path's FCIRCUM reaches slopeLen or no ramp connects. At each level only the first
        /// fitting ramp is taken: one that starts at pos is used as is, and one that ends at pos is
        /// reversed so it also runs away from pos. Once the path has two points, a ramp must leave
        /// in a direction whose dot product with the last segment is positive, in vertex coordinate
        /// space, so the path cannot turn back on itself.
        /// </summary>
        static void FindSlope(List<BaseFeature> rampFeats, List<Vector3D> slopeLine, Vector3D pos, double slopeLen)
        {
            Vector3D? prevDir = null;
            if (slopeLine.Count > 1)
            {
                prevDir = (slopeLine[^1] - slopeLine[^2]).Normalize();
            }

            foreach (var fr in rampFeats)
            {
                if (fr.GetVertex(0) == pos)
                {
                    if (fr is LineFeature line)
                    {
                        Vector3D nextDir = (line.GetVertex(1) - line.GetVertex(0)).Normalize();
                        if ((prevDir == null) || (nextDir.Dot((Vector3D)prevDir) > 0))
                        {
                            // Index 1 is skipped when the path is non-empty, because the ramp's
                            // first vertex equals pos, which is already the path's last point. On
                            // the first call the shared point is kept, so slopeLine[0] is the
                            // bridge endpoint that CreateSlope uses as its origin.
                            for (int i = (slopeLine.Count > 0) ? 1 : 0; i < line.NumberOfVertices(); i++)
                            {
                                slopeLine.Add(line.GetVertex(i));
                            }
                            if (new LineFeature(slopeLine).GetAttribute("FCIRCUM").DoubleValue() < slopeLen)
                            {
                                FindSlope(rampFeats, slopeLine, slopeLine[^1], slopeLen);
                            }
                            // Stops after the first accepted ramp; if no ramp is accepted, the
                            // loop ends and slopeLine is left unchanged.
                            return;
                        }
                    }
                }
                else
                if (fr.GetVertex(fr.NumberOfVertices() - 1) == pos)
                {
                    var flipped = fr.Copy(true) as LineFeature;
                    flipped.Reverse();
                    if (flipped != null)
                    {
                        Vector3D nextDir = (flipped.GetVertex(1) - flipped.GetVertex(0)).Normalize();

                        if ((prevDir == null) || (nextDir.Dot((Vector3D)prevDir) > 0))
                        {
                            for (int i = (slopeLine.Count > 0) ? 1 : 0; i < flipped.NumberOfVertices(); i++)
                            {
                                slopeLine.Add(flipped.GetVertex(i));
                            }
                            if (new LineFeature(slopeLine).GetAttribute("FCIRCUM").DoubleValue() < slopeLen)
                            {
                                FindSlope(rampFeats, slopeLine, slopeLine[^1], slopeLen);
                            }
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Converts every vertex to flat-earth XYZ relative to the first vertex, so index 0 becomes
        /// the local origin and distances between the results can be measured directly.
        /// </summary>
        static List<Vector3D> LocalVertices(List<Vector3D> vertices)
        {
            CoordinateConverter converter = new CoordinateConverter();
            List<Vector3D> loc = new List<Vector3D>();

            Vector3D globalOrigin = vertices[0];
            for (int curVert = 0; curVert < vertices.Count; curVert++)
            {
                Vector3D local = converter.LatLongWGS84toFlatEarthXYZ(vertices[curVert], globalOrigin);
                loc.Add(local);
            }

            return loc;
        }

        /// <summary>
        /// Walks the ramp path from its first point, the bridge end, and adds each later vertex
        /// with Z lowered by slope times the distance walked. When the next segment would pass
        /// slopeLen, it adds one interpolated point at exactly slopeLen, converted back to
        /// geographic coordinates around line[0], and stops. Example: hgt 7, slope 0.5 and slopeLen
        /// 20 give Z 3 for a vertex 8 along and Z -3 at the end point. A path shorter than slopeLen
        /// ends above depth, and an empty path gives an empty list.
        /// </summary>
        List<Vector3D> CreateSlope(List<Vector3D> line, double slopeLen, double hgt, double slope)
        {
            List<Vector3D> slopedLine = new List<Vector3D>();
            if (line.Count > 0)
            {
                List<Vector3D> localVertices = LocalVertices(line);

                double curLen = 0.0;
                for (int i = 1; i < line.Count; i++)
                {
                    Vector3D cur = line[i].Clone();
                    Vector3D prevLoc = localVertices[i - 1].Clone();
                    Vector3D curLoc = localVertices[i].Clone();
                    double seglen = prevLoc.Distance(curLoc);
                    if ((curLen + seglen) > slopeLen)
                    {
                        cur = prevLoc + ((curLoc - prevLoc).Normalize() * (slopeLen - curLen));
                        cur = new CoordinateConverter().FlatEarthXYZtoLatLongWGS84(cur, line[0]);
                        cur.Z = hgt - (slope * slopeLen);
                        slopedLine.Add(cur);
                        return slopedLine;
                    }
                    else
                    {
                        curLen = curLen + seglen;
                        cur.Z = hgt - (slope * curLen);
                        slopedLine.Add(cur);
                    }
                }
            }

            return slopedLine;
        }
    }
}
