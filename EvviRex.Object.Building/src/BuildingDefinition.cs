/*
 * Holds a building as an ordered list of polygons plus a list of features such as dormers and
 * chimneys. Getters hand out read-only views of these lists. Clone duplicates every element
 * through its own Clone, and a definition counts as usable once any polygon has three or more
 * vertices.
 */
using System.Collections;
using System.Collections.Generic;

namespace EvviRex.Object.Building;

public class BuildingDefinition
{
	private readonly List<BuildingPolygon> _polygons;
	private readonly List<BuildingFeature> _features;

	public BuildingDefinition()
	{
		_polygons = new List<BuildingPolygon>();
		_features = new List<BuildingFeature>();
	}

	public BuildingDefinition(BuildingPolygon polygon)
		: this()
	{
		_polygons.Add(polygon);
	}

	public void AddPolygon(BuildingPolygon polygon)
	{
		_polygons.Add(polygon);
	}

	public IList GetPolygons()
	{
		// AsReadOnly wraps the live list rather than copying it, so callers see later additions
		// and removals but cannot change the list through the wrapper.
		return _polygons.AsReadOnly();
	}

	public BuildingPolygon GetPolygon(int index)
	{
		return _polygons[index];
	}

	public void RemovePolygon(BuildingPolygon polygon)
	{
		_polygons.Remove(polygon);
	}

	public int NumberOfPolygons()
	{
		return _polygons.Count;
	}

	public void AddFeature(BuildingFeature feature)
	{
		// Null features are dropped silently; polygons get no such check.
		if (feature != null)
			_features.Add(feature);
	}

	public IList GetFeatures()
	{
		return _features.AsReadOnly();
	}

	public BuildingFeature GetFeature(int index)
	{
		return _features[index];
	}

	public void RemoveFeature(BuildingFeature feature)
	{
		_features.Remove(feature);
	}

	public int NumberOfFeatures()
	{
		return _features.Count;
	}

	public BuildingDefinition Clone()
	{
		BuildingDefinition clone = new BuildingDefinition();

		// The clone's list is filled directly, and each element is the result of its own Clone
		// rather than the same reference.
		foreach (BuildingPolygon polygon in _polygons)
			clone._polygons.Add(polygon.Clone());

		foreach (BuildingFeature feature in _features)
			clone.AddFeature(feature.Clone());

		return clone;
	}

	public bool ContainsAtLeastOneValidPolygon()
	{
		foreach (BuildingPolygon polygon in _polygons)
		{
			// A polygon needs at least three vertices to count; with polygons of 2 and 4 vertices
			// the loop returns true on the second.
			if (polygon.NumberOfVertices >= 3)
				return true;
		}

		return false;
	}
}
