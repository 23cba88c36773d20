/*
 * Holds one grid cell: its bounding box, an autogen tile named after the terrain LOD for that box,
 * a scenery container, its features and, through the Attributes base, its own attributes.
 * FindLocation looks up a cell in a shared list by LOD name, or creates and appends one; "all"
 * gives a cell with a default bounding box. FilteredFeatures and the attribute-list methods gather
 * data from the features, and GetAsPolygon turns the cell's extent and attributes into a polygon
 * feature.
 */
using EvviRex.Autogen;
using EvviRex.Geometry;
using EvviRex.Object.DataModel;
using OSGeo.OGR;

namespace EvviRex.scenProc.DataModel
{
    public class GridCell : Attributes
    {
        public AgnTile AutogenTile { get; }
        public BoundingBox Extends { get; }

        /// <summary>
        /// Exposed by reference through Features, so callers add to or clear this list directly.
        /// </summary>
        private readonly List<BaseFeature> features;
        /// <summary>
        /// ClearScenery replaces this object rather than emptying it, so references to the old
        /// Scenery keep their items.
        /// </summary>
        private Scenery scenery;

        public GridCell()
        {
            features = [];
            scenery = new Scenery();
            AutogenTile = new AgnTile();
            Extends = new BoundingBox();
        }

        public GridCell(BoundingBox bbox) : this()
        {
            Extends = bbox;
            // The tile's LOD name is derived from the box, and FindLocation later matches cells by
            // that name.
            TerrainLod terrainLod = TerrainLod.GetFromBoundingBox(bbox);
            AutogenTile.LOD = terrainLod.Name;
        }

        public void ClearScenery()
        {
            scenery = new Scenery();
        }

        public BoundingBox GetBoundingBox()
        {
            // Union of the features' boxes through the + operator, starting from a default box;
            // with no features the default box is returned.
            BoundingBox bbox = new();
            foreach (BaseFeature feature in features)
            {
                bbox += feature.GetBoundingBox();
            }
            return bbox;
        }

        public List<BaseFeature> Features => features;

        public Scenery Scenery => scenery;

        public List<string> GetCellAttributeList(List<string> attributeList)
        {
            // Adds this cell's own attribute names to the caller's list in place, skipping
            // duplicates, and returns the same list so it can collect across cells.
            foreach (string attr in GetAttributes(false))
            {
                if (!attributeList.Contains(attr)) { attributeList.Add(attr); }
            }

            return attributeList;
        }

        public List<string> GetAttributeList(bool IncludeSpecialAttributes)
        {
            // Distinct attribute names over all features, in first-seen order.
            List<string> attrList = [];
            foreach (BaseFeature feature in features)
            {
                foreach (string attr in feature.GetAttributes(IncludeSpecialAttributes))
                {
                    if (!attrList.Contains(attr)) { attrList.Add(attr); }
                }
            }
            return attrList;
        }

        public List<BaseFeature> FilteredFeatures(FilterEvaluator filterEval)
        {
            List<BaseFeature> ret = [];

            // MatchAll skips evaluation per feature; the result is always a new list, so changing
            // it leaves the cell unchanged.
            if (filterEval.MatchAll)
            {
                ret.AddRange(features);
            }
            else
            {
                foreach (BaseFeature feature in features)
                {
                    if (filterEval.MatchesFilter(feature))
                    {
                        ret.Add(feature);
                    }
                }
            }
            return ret;
        }

        public static GridCell? FindLocation(List<GridCell> cells, string location, bool mustExist = false, bool createOnly = false)
        {
            // createOnly skips the search and appends a new cell even if one with that name
            // exists; mustExist returns null instead of creating one.
            if (!createOnly)
            {
                foreach (GridCell cell in cells)
                {
                    if (cell.AutogenTile.LOD == location) { return cell; }
                }
            }
            if (!mustExist)
            {
                GridCell cell;
                // "all" bypasses TerrainLod parsing and keeps the default bounding box, setting
                // only the tile name.
                if (location == "all")
                {
                    cell = new GridCell
                    {
                        AutogenTile = { LOD = location }
                    };
                }
                else
                {
                    cell = new GridCell(TerrainLod.GetFromString(location).Extends);
                }

                cells.Add(cell);
                return cell;
            }
            return null;
        }

        public override AttributeValue GetSpecialAttributes(string category)
        {
            // A cell has no special attributes, so every category reports missing.
            return new AttributeMissing();
        }

        public PolygonFeature GetAsPolygon()
        {
            PolygonFeature ret = new(Extends.AsNtsPolygon());
            // Only string, integer and double attributes are copied; any other type throws.
            foreach (string attr in GetAttributes(false))
            {
                AttributeValue attrValue = GetAttribute(attr);
                if (attrValue is AttributeString)
                {
                    ret.AddAttribute(attr, attrValue.StringValue());
                }
                else if (attrValue is AttributeInteger)
                {
                    ret.AddAttribute(attr, attrValue.IntegerValue(0));
                }
                else if (attrValue is AttributeDouble)
                {
                    ret.AddAttribute(attr, attrValue.DoubleValue(0));
                }
                else
                {
                    throw new InvalidDataException("unsupported attribute type");
                }
            }
            return ret;
        }

        public void Clear()
        {
            // Empties features and tile objects in place and clears the current Scenery's items,
            // keeping the same Scenery object.
            Features.Clear();
            AutogenTile.ClearObjects();
            Scenery.ClearItems();
        }
    }
}
