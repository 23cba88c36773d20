/*
 * Removes features from each grid cell according to how they relate to a second set of features in
 * the same cell. Process builds two filters, then for each cell in parallel compares every check
 * feature with every against feature under the chosen mode and collects the matches. For the four
 * negated modes, the collected set is inverted against the check features before removal. The
 * distance modes use the shared _coordinateConverter to get flat coordinates.
 * DistanceBetweenFeatures dispatches on point, line or polygon type to pair routines that return 0
 * on crossing or containment and otherwise a minimum vertex-to-segment distance.
 */
#region Using directives

using EvviRex.Autogen;
using EvviRex.Coordinates;
using EvviRex.Geometry;
using EvviRex.Interfaces.Events;
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.Steps.Arguments;
using EvviRex.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

#endregion

namespace EvviRex.scenProc.Steps;

public class FilterFeatures : ProcStep
{
	#region section -- Constructor --

	public FilterFeatures()
		: base("FilterFeatures", "Filter out features that are close to or overlapping other features.", [4],
			SplitGridRequirement.None, ProcStepStatus.Normal, "None")
	{
		AddArgumentDefinition(StepArgumentType.Filter, "filter", "Filter to select features you want to filter.");
		AddArgumentDefinition(StepArgumentType.Filter, "filterAgainst",
			"Filter to select the features you want to check against.");
		AddArgumentDefinition(StepArgumentType.FilterMode, "mode",
			"The filter mode to use. Possible values are: OVERLAP_BBOX removes features when the bounding box overlaps with at least one other feature, " +
			"NOT_OVERLAP_BBOX removes features when the bounding box does not overlap with any other feature,  " +
			"DISTANCE_CENTER_SMALLER removes the feature when distance to the center of at least one other feature is smaller than the threshold given, " +
			"DISTANCE_CENTER_GREATER removes the feature when the distance to the center of all other features is greater thant the given threshold, " +
			"DISTANCE_FEATURE_SMALLER removes the feature when the distance with at least one feature is smaller than the given threshold, " +
			"DISTANCE_FEATURE_GREATER removes the feature whe the the distance with all other features is greater than the given threshold, " +
			"CENTER_INSIDE removes the feature when its center is inside at least one other feature, " +
			"CENTER_NOT_INSIDE removes the feature when its center is not inside any other feature.");
		AddArgumentDefinition(StepArgumentType.Number, "distance",
			"Distance threshold value.");
	}

	/// <summary>
	/// Process recreates the converter on each call, and the distance helpers that are not static
	/// dereference it, so Clean must not run while Process is working.
	/// </summary>
	public override void Clean()
	{
		_coordinateConverter = null;
	}

	#endregion

	#region section -- Private Methods and Functions --

	/// <summary>
	/// Created at the start of each Process call and shared by all parallel cell bodies;
	/// DistanceBetweenPointPoint, DistanceBetweenPointLine and DistanceBetweenPointPolygon depend
	/// on it being set.
	/// </summary>
	private CoordinateConverter _coordinateConverter;

	#endregion

	#region section -- Public Methods --

	public override void Process(List<GridCell> cells, string[] arguments)
	{
		_coordinateConverter = new CoordinateConverter();
		string filterString = arguments[0];
		string filterAgainstString = arguments[1];
		// Enum.Parse needs an exact, case-sensitive FilterModeValues name; any other mode text
		// throws before any cell is touched.
		var filterMode = Enum.Parse<FilterModeValues>(arguments[2]);
		double threshold = Converter.ToDouble(arguments[3]);

		RaiseEventLogMessage(
			$"Filtering features from {filterString} against {filterAgainstString} with mode {filterMode} and threshold {threshold}",
			EventLogLevel.Information);

		int curCell = 0;
		int numCells = cells.Count;

		int removeCount = 0;
		var filterEvalCheck = new FilterEvaluator(filterString,
			FilterEvaluator.FilterObjectType.Feature);
		var filterEvalAgainst = new FilterEvaluator(filterAgainstString,
			FilterEvaluator.FilterObjectType.Feature);
		// Cells are processed concurrently, and a feature is only compared with features of its
		// own cell. removeCount is summed with Interlocked because every cell body adds to it.
		Parallel.ForEach(cells, cell =>
		{

			var cellFeaturesCheck = cell.FilteredFeatures(filterEvalCheck);
			var cellFeaturesAgainst = cell.FilteredFeatures(filterEvalAgainst);
			var featuresToRemove = new List<BaseFeature>();

			// The outer loop walks the against set and the inner loop the check set. Despite the
			// variable names, featAgainst is always the check feature that may be removed, and
			// featCheck is the feature it is tested against. A feature already marked for removal
			// is skipped on either side, and a feature present in both sets is never compared with
			// itself.
			foreach (var featCheck in cellFeaturesAgainst)
			{
				if (!featuresToRemove.Contains(featCheck))
				{
					foreach (var featAgainst in cellFeaturesCheck)
					{
						if ((featCheck != featAgainst) && !featuresToRemove.Contains(featAgainst))
						{
							if (filterMode == FilterModeValues.OVERLAP_BBOX ||
							    filterMode == FilterModeValues.NOT_OVERLAP_BBOX)
							{
								// Both bbox modes collect the overlapping check features;
								// NOT_OVERLAP_BBOX later keeps the opposite set.
								if (featAgainst.GetBoundingBox().Overlaps(featCheck.GetBoundingBox()))
								{
									featuresToRemove.Add(featAgainst);
								}
							}
							else
							{
								if (filterMode == FilterModeValues.DISTANCE_CENTER_GREATER ||
								    filterMode == FilterModeValues.DISTANCE_CENTER_SMALLER)
								{
									// The center distance is the length of the converted vector
									// between the two bounding-box centers. Both center modes
									// collect the features nearer than threshold, and the GREATER
									// mode inverts that set afterwards.
									var distance =
										_coordinateConverter.LatLongWGS84toFlatEarthXYZ(
												featCheck.GetBoundingBox().Center,
												featAgainst.GetBoundingBox().Center)
											.Length();
									if (distance < threshold)
									{
										featuresToRemove.Add(featAgainst);
									}
								}
								else
								{
									if (filterMode == FilterModeValues.DISTANCE_FEATURE_GREATER ||
									    filterMode == FilterModeValues.DISTANCE_FEATURE_SMALLER)
									{
										var bbAgainst = featAgainst.GetBoundingBox();
										var bbCheck = featCheck.GetBoundingBox();
										var centerDistance = _coordinateConverter.LatLongWGS84toFlatEarthXYZ(bbCheck.Center, bbAgainst.Center).Length();
										// A cheap rejection before the exact distance: each
										// bounding-box radius is multiplied by 111120 and
										// subtracted from the center distance. For example, a
										// center distance of 500 with radii of 0.001 gives 500 -
										// 111.12 - 111.12 = 277.76, which is below 2 * 150 for a
										// threshold of 150, so DistanceBetweenFeatures runs. Pairs
										// that fail this test are never collected.
										if (centerDistance - (bbAgainst.Radius * 111120) - (bbCheck.Radius * 111120) < (2 * threshold))
										{
											var distance = DistanceBetweenFeatures(featAgainst,
												featCheck);
											if (distance < threshold)
											{
												featuresToRemove.Add(featAgainst);
											}
										}
									}
									else
									{
										if (filterMode == FilterModeValues.CENTER_INSIDE ||
										    filterMode == FilterModeValues.CENTER_NOT_INSIDE)
										{
											// Only a polygon can act as the container. Under
											// CENTER_NOT_INSIDE, a check feature whose center lies
											// inside no polygon of the against set is therefore
											// removed.
											if (featCheck is PolygonFeature check &&
											    check.IsInside(featAgainst.GetBoundingBox()
												    .Center))
											{
												featuresToRemove.Add(featAgainst);
											}
										}
									}
								}
							}
						}
					}
				}
			}

			// For the four negated modes, the collected list holds the features to keep, so it is
			// replaced by the check features not in it. For example, with check features A, B and
			// C and only B collected under NOT_OVERLAP_BBOX, A and C are removed. A check feature
			// with nothing to compare against is removed in these modes and kept in the others.
			if (filterMode == FilterModeValues.DISTANCE_FEATURE_GREATER ||
			    filterMode == FilterModeValues.DISTANCE_CENTER_GREATER ||
			    filterMode == FilterModeValues.NOT_OVERLAP_BBOX ||
			    filterMode == FilterModeValues.CENTER_NOT_INSIDE)
			{
				var tmpFeatList = new List<BaseFeature>();
				foreach (var feat in cellFeaturesCheck)
				{
					if (!featuresToRemove.Contains(feat))
					{
						tmpFeatList.Add(feat);
					}
				}

				featuresToRemove = tmpFeatList;
			}

			// Removal happens only after all comparisons for the cell are done, so the loops above
			// never see cell.Features change.
			foreach (var feat in featuresToRemove)
			{
				cell.Features.Remove(feat);
			}
			Interlocked.Add(ref removeCount, featuresToRemove.Count);

			RaiseProgressMessage(Convert.ToDouble(curCell) / Convert.ToDouble(numCells), "Filtering features");
			Interlocked.Increment(ref curCell);
		});

		RaiseEventLogMessage($"Filtered out {removeCount} features", EventLogLevel.Information);
	}

	#endregion

	#region section -- Private Methods --

	/// <summary>
	/// Dispatches on the runtime type of both features; a feature that is neither PointFeature nor
	/// LineFeature is handled as a polygon. Mixed pairs are reordered so the routine gets its
	/// expected order: for example, line with point calls DistanceBetweenPointLine(feat2, feat1),
	/// while polygon with line keeps the order.
	/// </summary>
	private double DistanceBetweenFeatures(BaseFeature feat1, BaseFeature feat2)
	{
		if (feat1 is PointFeature)
		{
			if (feat2 is PointFeature)
			{
				return DistanceBetweenPointPoint(feat1, feat2);
			}

			if (feat2 is LineFeature)
			{
				return DistanceBetweenPointLine(feat1, feat2);
			}

			return DistanceBetweenPointPolygon(feat1, feat2);
		}

		if (feat1 is LineFeature)
		{
			if (feat2 is PointFeature)
			{
				return DistanceBetweenPointLine(feat2, feat1);
			}

			if (feat2 is LineFeature)
			{
				return DistanceBetweenLineLine(feat1, feat2);
			}

			return DistanceBetweenLinePolygon(feat1, feat2);
		}

		if (feat2 is PointFeature)
		{
			return DistanceBetweenPointPolygon(feat2, feat1);
		}

		if (feat2 is LineFeature)
		{
			return DistanceBetweenPolygonLine(feat1, feat2);
		}

		return DistanceBetweenPolygonPolygon(feat1, feat2);
	}

	/// <summary>
	/// Distance between the first vertices of the two features, using the same flat-earth
	/// conversion as the center distances.
	/// </summary>
	private double DistanceBetweenPointPoint(BaseFeature feat1, BaseFeature feat2)
	{
		var pnt1 = feat1.GetVertex();
		var pnt2 = feat2.GetVertex();
		return _coordinateConverter.LatLongWGS84toFlatEarthXYZ(pnt1, pnt2).Length();
	}

	/// <summary>
	/// The point is converted against the line's first vertex, then measured against each of the
	/// line's n - 1 segments from LocalVertices, and the smallest segment distance wins. A line
	/// with fewer than two vertices leaves the result at double.MaxValue.
	/// </summary>
	private double DistanceBetweenPointLine(BaseFeature feat1, BaseFeature feat2)
	{
		double dist = double.MaxValue;
		var pnt = _coordinateConverter.LatLongWGS84toFlatEarthXYZ(feat1.GetVertex(), feat2.GetVertex());
		var vertices = feat2.LocalVertices();
		for (int idx = 0; idx < (feat2.NumberOfVertices() - 1); idx++)
		{
			var line = new Line(vertices[idx], vertices[idx + 1]);
			double curDist = line.DistanceFromPoint(pnt);
			if (curDist < dist)
			{
				dist = curDist;
			}
		}

		return dist;
	}

	/// <summary>
	/// feat2 must be a PolygonFeature. A point inside it gives 0; otherwise the outline is closed,
	/// so n vertices give n edges with the last joining vertex n - 1 back to vertex 0, and the
	/// minimum edge distance is returned.
	/// </summary>
	private double DistanceBetweenPointPolygon(BaseFeature feat1, BaseFeature feat2)
	{
		var pnt1 = feat1.GetVertex();
		if ((feat2 as PolygonFeature)!.IsInside(pnt1))
		{
			return 0.0;
		}

		double dist = double.MaxValue;
		var pnt = _coordinateConverter.LatLongWGS84toFlatEarthXYZ(feat1.GetVertex(), feat2.GetVertex());
		var vertices = feat2.LocalVertices();
		for (int idx = 0; idx < feat2.NumberOfVertices(); idx++)
		{
			var line = idx == (vertices.Count - 1)
				? new Line(vertices[idx], vertices[0])
				: new Line(vertices[idx], vertices[idx + 1]);
			double curDist = line.DistanceFromPoint(pnt);
			if (curDist < dist)
			{
				dist = curDist;
			}
		}

		return dist;
	}

	/// <summary>
	/// Both vertex lists are made local to feat1's first vertex so they share one frame. Any pair
	/// of segments that are co-aligned, or that intersect within both segments, returns 0 at once.
	/// Otherwise the result is the smallest distance from any of feat1's vertices to any of feat2's
	/// segments.
	/// </summary>
	private static double DistanceBetweenLineLine(BaseFeature feat1, BaseFeature feat2)
	{
		var vertices1 = feat1.LocalVertices(feat1.GetVertex());
		var vertices2 = feat2.LocalVertices(feat1.GetVertex());
		for (int idx = 0; idx < (feat1.NumberOfVertices() - 1); idx++)
		{
			for (int idx2 = 0; idx2 < (feat2.NumberOfVertices() - 1); idx2++)
			{
				var line1 = new Line(vertices1[idx], vertices1[idx + 1]);
				var line2 = new Line(vertices2[idx2], vertices2[idx2 + 1]);
				var intersection = new LineIntersection(line1, line2);
				if (intersection.AreCoAlighed ||
				    (intersection.DoIntersect && intersection.IntersectsOnA && intersection.IntersectsOnB))
				{
					return 0.0;
				}
			}
		}

		double dist = double.MaxValue;
		for (int idx2 = 0; idx2 < (feat2.NumberOfVertices() - 1); idx2++)
		{
			var line2 = new Line(vertices2[idx2], vertices2[idx2 + 1]);
			for (int idx = 0; idx < feat1.NumberOfVertices(); idx++)
			{
				double dist2 = line2.DistanceFromPoint(vertices1[idx]);
				if (dist2 < dist)
				{
					dist = dist2;
				}
			}
		}

		return dist;
	}

	/// <summary>
	/// Same two passes as DistanceBetweenLineLine, except the polygon supplies n closed edges and
	/// only a crossing within both segments returns 0. Co-aligned edges fall through to the vertex
	/// distance pass.
	/// </summary>
	private static double DistanceBetweenLinePolygon(BaseFeature feat1, BaseFeature feat2)
	{
		var vertices1 = feat1.LocalVertices(feat1.GetVertex());
		var vertices2 = feat2.LocalVertices(feat1.GetVertex());
		for (int idx = 0; idx < (feat1.NumberOfVertices() - 1); idx++)
		{
			for (int idx2 = 0; idx2 < feat2.NumberOfVertices(); idx2++)
			{
				var line1 = new Line(vertices1[idx], vertices1[idx + 1]);
				var line2 = idx2 == (vertices2.Count - 1) ?
					new Line(vertices2[idx2], vertices2[0])
					: new Line(vertices2[idx2], vertices2[idx2 + 1]);
				var intersection = new LineIntersection(line1, line2);
				if (intersection.DoIntersect &&
				    (intersection.IntersectsOnA && intersection.IntersectsOnB))
				{
					return 0.0;
				}
			}
		}

		double dist = double.MaxValue;
		for (int idx2 = 0; idx2 < feat2.NumberOfVertices(); idx2++)
		{
			var line2 = idx2 == (vertices2.Count - 1) ?
				new Line(vertices2[idx2], vertices2[0])
				: new Line(vertices2[idx2], vertices2[idx2 + 1]);
			for (int idx = 0; idx < feat1.NumberOfVertices(); idx++)
			{
				double dist2 = line2.DistanceFromPoint(vertices1[idx]);
				if (dist2 < dist)
				{
					dist = dist2;
				}
			}
		}

		return dist;
	}

	/// <summary>
	/// Mirror of DistanceBetweenLinePolygon with the polygon first: its closed edges are tested for
	/// crossings against the line's segments, and the fallback measures the polygon's vertices
	/// against the line's segments.
	/// </summary>
	private static double DistanceBetweenPolygonLine(BaseFeature feat1, BaseFeature feat2)
	{
		var vertices1 = feat1.LocalVertices(feat1.GetVertex());
		var vertices2 = feat2.LocalVertices(feat1.GetVertex());
		for (int idx = 0; idx < feat1.NumberOfVertices(); idx++)
		{
			for (int idx2 = 0; idx2 < (feat2.NumberOfVertices() - 1); idx2++)
			{
				var line1 = idx == (vertices1.Count - 1) ?
					new Line(vertices1[idx], vertices1[0])
					: new Line(vertices1[idx], vertices1[idx + 1]);
				var line2 = new Line(vertices2[idx2], vertices2[idx2 + 1]);
				var intersection = new LineIntersection(line1, line2);
				if (intersection.DoIntersect &&
				    (intersection.IntersectsOnA && intersection.IntersectsOnB))
				{
					return 0.0;
				}
			}
		}

		double dist = double.MaxValue;
		for (int idx2 = 0; idx2 < (feat2.NumberOfVertices() - 1); idx2++)
		{
			var line2 = new Line(vertices2[idx2], vertices2[idx2 + 1]);
			for (int idx = 0; idx < feat1.NumberOfVertices(); idx++)
			{
				double dist2 = line2.DistanceFromPoint(vertices1[idx]);
				if (dist2 < dist)
				{
					dist = dist2;
				}
			}
		}

		return dist;
	}

	/// <summary>
	/// Both outlines are closed, giving n by m edge pairs in the crossing pass. With no crossing,
	/// the result is the distance from feat1's nearest vertex to feat2's edges, so a polygon lying
	/// wholly inside the other without touching it gets a positive distance rather than 0.
	/// </summary>
	private static double DistanceBetweenPolygonPolygon(BaseFeature feat1, BaseFeature feat2)
	{
		var vertices1 = feat1.LocalVertices(feat1.GetVertex());
		var vertices2 = feat2.LocalVertices(feat1.GetVertex());
		for (int idx = 0; idx < feat1.NumberOfVertices(); idx++)
		{
			for (int idx2 = 0; idx2 < feat2.NumberOfVertices(); idx2++)
			{
				var line1 = idx == (vertices1.Count - 1) ?
					new Line(vertices1[idx], vertices1[0])
					: new Line(vertices1[idx], vertices1[idx + 1]);
				var line2 = idx2 == (vertices2.Count - 1) ?
					new Line(vertices2[idx2], vertices2[0])
					: new Line(vertices2[idx2], vertices2[idx2 + 1]);
				var intersection = new LineIntersection(line1, line2);
				if (intersection.DoIntersect &&
				    (intersection.IntersectsOnA && intersection.IntersectsOnB))
				{
					return 0.0;
				}
			}
		}

		double dist = double.MaxValue;
		for (int idx2 = 0; idx2 < feat2.NumberOfVertices(); idx2++)
		{
			var line2 = idx2 == (vertices2.Count - 1) ?
				new Line(vertices2[idx2], vertices2[0])
				: new Line(vertices2[idx2], vertices2[idx2 + 1]);
			for (int idx = 0; idx < feat1.NumberOfVertices(); idx++)
			{
				double dist2 = line2.DistanceFromPoint(vertices1[idx]);
				if (dist2 < dist)
				{
					dist = dist2;
				}
			}
		}

		return dist;
	}

	#endregion
}
