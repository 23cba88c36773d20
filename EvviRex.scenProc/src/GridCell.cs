/*
 * Groups the features of one map area with the scenery built from them, a ground-polygon scenery,
 * an autogen tile and named material definitions. Processing steps read and replace Features
 * directly or select from it with FilteredFeatures, where a filter is a ';'-separated list of
 * rules that must all match. Cells are told apart by the autogen tile's LOD string. FindLocation
 * matches that string against a list of cells and appends a new cell when none is found. The
 * bounding-box constructor derives the LOD from the area's centre, while the parameterless one
 * leaves both the extents and the LOD unset for the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvviRex.ObjectModel3D;
using EvviRex.Autogen;

namespace EvviRex.scenProc
{
    public class GridCell
    {
        /// <summary>
        /// Assigned only by the bounding-box constructor. A cell made with the parameterless
        /// constructor, such as the "all" cell from FindLocation, never gets its extents set.
        /// </summary>
        BoundingBox extends;
        List<BaseFeature> features;
        Scenery scenery;
        Scenery groundPolyScenery;
        Dictionary<string, MaterialDef> materials;

        /// <summary>
        /// Its LOD string is the key FindLocation compares against.
        /// </summary>
        AGNTile autogenTile;

        public GridCell()
        {
            // The parameterless constructor only creates empty containers. The ground-polygon
            // scenery starts with exactly one Z-up model named GroundPolyModel.
            features = new List<BaseFeature>();
            scenery = new Scenery();
            groundPolyScenery = new Scenery();
            ObjectModel gndPolys = new ObjectModel(
                ObjectModel3D.UpAxis.Z_UP);
            gndPolys.Name = "GroundPolyModel";
            groundPolyScenery.AddItem(gndPolys);
            autogenTile = new AGNTile();
            materials = new Dictionary<string, MaterialDef>();
        }

        /// <summary>
        /// Chains to this() first, so autogenTile exists before its LOD is set below.
        /// </summary>
        public GridCell(BoundingBox bbox) : this()
        {
            extends = bbox;
            //Set an approriate LOD level
            TerrainLOD lod = TerrainLOD.GetFromCoordinate(extends.Center);
            autogenTile.LOD = lod.Name;
        }

        public void ClearScenery()
        {
            // Only the main scenery is replaced. Features, the ground-polygon scenery and the
            // material definitions are left untouched.
            scenery = new Scenery();
        }

        public bool FeatureIsWithinExtends(BaseFeature feat)
        {
            // Compares bounding boxes only. A feature whose box overlaps the cell counts as within
            // it even when its actual geometry lies outside the cell.
            if (extends.Overlaps(feat.GetBoundingBox()))
                return true;

            return false;
        }

        /// <summary>
        /// Builds the union of the feature boxes rather than returning the cell's extents. With no
        /// features, the freshly constructed box is returned unchanged.
        /// </summary>
        public BoundingBox GetBoundingBox()
        {
            BoundingBox bbox = new BoundingBox();
            foreach (BaseFeature feat in features)
                bbox += feat.GetBoundingBox();

            return bbox;
        }

        public List<BaseFeature> Features
        {
            get { return features; }
        }

        public Scenery Scenery
        {
            get { return scenery; }
        }

        public Scenery GroundPolyScenery
        {
            get { return groundPolyScenery; }
        }

        public AGNTile AutogenTile
        {
            get { return autogenTile; }
            set { autogenTile = value; }
        }

        public BoundingBox Extends
        {
            get { return extends; }
        }

        /// <summary>
        /// The four special names come first, and only when the flag is set. Feature attribute
        /// names follow in first-seen order, and the Contains check keeps each name once, so a name
        /// shared by many features appears a single time.
        /// </summary>
        internal List<string> GetAttributeList(bool IncludeSpecialAttributes)
        {
            List<string> list = new List<string>();

            if (IncludeSpecialAttributes)
            {
                list.Add("FWIDTH");
                list.Add("FLENGTH");
                list.Add("FAREA");
                list.Add("FAREARAT");
            }

            foreach (BaseFeature feat in features)
            {
                foreach (string attr in feat.GetAttributes(false))
                {
                    if (!list.Contains(attr))
                        list.Add(attr);
                }
            }

            return list;
        }

        private static List<FilterRule> ParseFilterRules(string filter)
        {
            List<FilterRule> fRules = new List<FilterRule>();
            FilterRule rule;
            // Every piece, empty ones included, becomes a rule. For example, "FTYPE=LINE;ROAD=1"
            // yields two rules, and a trailing ';' adds a rule parsed from an empty string.
            string[] rs = filter.Split(new char[] { ';' });
            foreach (string r in rs)
            {
                rule = FilterRule.Parse(r);
                fRules.Add(rule);
            }

            return fRules;
        }

        /// <summary>
        /// "*" is recognised only as the whole filter string. The result is always a new list, so
        /// callers may add to or remove from Features while holding it.
        /// </summary>
        internal List<BaseFeature> FilteredFeatures(string filter)
        {
            List<BaseFeature> retList = new List<BaseFeature>();

            if (filter == "*")
            {
                retList.AddRange(features);
            }
            else
            {
                List<FilterRule> rules = ParseFilterRules(filter);
                bool add;
                foreach (BaseFeature feat in features)
                {
                    add = true;
                    foreach (FilterRule rule in rules)
                    {
                        // Rules are combined with AND. The first rule that fails rejects the
                        // feature and skips the remaining rules.
                        if (!rule.Matches(feat))
                        {
                            add = false;
                            break;
                        }
                    }

                    if (add)
                    {
                        retList.Add(feat);
                    }
                }
            }

            return retList;
        }

        public void AddMaterialDef(string name, string texture, double mappingCenter,
            double mappingWidth, double size)
        {
            MaterialDef md = new MaterialDef(name, texture, mappingCenter,
                mappingWidth, size);
            // Dictionary.Add throws ArgumentException if the name is already defined in this cell.
            materials.Add(name, md);
        }

        /// <summary>
        /// Returns null rather than throwing for an unknown name.
        /// </summary>
        public MaterialDef GetMaterialDef(string name)
        {
            if (materials.ContainsKey(name))
            {
                return materials[name];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Copies another cell's entries by key. A name already present here makes Dictionary.Add
        /// throw.
        /// </summary>
        public void CopyMaterialDefs(GridCell cell)
        {
            foreach (KeyValuePair<string, MaterialDef> mats in cell.materials)
            {
                materials.Add(mats.Key, mats.Value);
            }
        }

        /// <summary>
        /// Returns true when the centre of this cell's Extends lies inside at least one polygon
        /// that matches the filter. "*" returns true without any test, and a filter that matches no
        /// polygon returns false.
        /// </summary>
        public bool CenterIsWithin(string filter)
        {
            bool isWithin = false;
            if (filter == "*")
            {
                isWithin = true;
            }
            else
            {
                Vector3d centre = Extends.Center;
                List<BaseFeature> polys = FilteredFeatures(filter);
                PolygonFeature poly;
                foreach (BaseFeature feat in polys)
                {
                    // Features that are not polygons give null here and are skipped.
                    poly = (feat as PolygonFeature);
                    if (poly != null && poly.IsInside(centre))
                    {
                        isWithin = true;
                        break;
                    }
                }
            }

            return isWithin;
        }

        public static GridCell FindLocation(List<GridCell> cells, string location)
        {
            // Defaults mustExist to false, so a missing cell is always created.
            return FindLocation(cells, location, false);
        }

        public static GridCell FindLocation(List<GridCell> cells, string location, bool mustExist)
        {
            foreach (GridCell cell in cells)
            {
                // Linear search in which the first cell whose LOD equals the string wins.
                if (cell.AutogenTile.LOD == location)
                    return cell;
            }

            //Did not find cell, create a new one if allowed
            if (!mustExist)
            {
                GridCell newCell;
                // "all" names no terrain tile. The cell gets no extents, and its LOD is set to
                // "all" so that later lookups of "all" find the same cell.
                if (location == "all")
                {
                    //Don't create a grid cell from tile
                    newCell = new GridCell();
                    newCell.AutogenTile.LOD = location;
                }
                else
                {
                    newCell = new GridCell(TerrainLOD.GetFromString(location).Extends);
                }
                // The caller's list is modified. The new cell is appended, and later lookups
                // return it.
                cells.Add(newCell);
                return newCell;
            }
            else
            {
                //No cell found, return null
                return null;
            }
        }

    }
}
