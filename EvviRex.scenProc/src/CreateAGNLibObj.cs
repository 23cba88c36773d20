/*
 * Places autogen library objects of one GUID at the bounding-box center of each filtered feature,
 * with a heading and a fixed footprint. Process parses the size and heading offset once, then
 * works through the cells in parallel. For each feature it computes a heading and builds direction
 * and left vectors from it. It takes the two opposite footprint corners as flat-earth offsets from
 * the center, turns them into latitude/longitude and then into local coordinates of the cell's
 * terrain LOD tile. The first corner becomes the object position, and the corner difference
 * projected on the axes becomes its offset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Threading.Tasks;
using EvviRex.ObjectModel3D;
using EvviRex.Autogen;
using EvviRex.Coordinates;
using EvviRex.Utils;
using EvviRex.Interfaces;

namespace EvviRex.scenProc
{
    class CreateAGNLibObj : ProcStep
    {
        public override string Name()
        {
            return "CREATEAGNLIBOBJ";
        }

        public override string SampleLine()
        {
            return "CREATEAGNLIBOBJ|filter|objectGuid|headingAttribute|headingOffset|length;width";
        }

        public override string DescriptionText()
        {
            return "Create library object autogen for all features that match"+ System.Environment.NewLine+
                   "the given filter. The type of object is specified by"+ System.Environment.NewLine + 
                   "objectGuid. The third argument is the attribute name that"+ System.Environment.NewLine + 
                   "contains the heading value of the object. The next attribute"+ System.Environment.NewLine + 
                   "can be used to specify an additional offset that will be applied"+ System.Environment.NewLine + 
                   "to the heading of the object. The last attribute gives the size"+ System.Environment.NewLine + 
                   "(length and width) of the object";
        }

        public override ProcStepStatus Status()
        {
            return ProcStepStatus.Normal;
        }

        public override String DepricatedReplacedBy()
        {
            return string.Empty;
        }

        public override void Clean()
        {
        }


        /// <summary>
        /// All five arguments are required.
        /// </summary>
        public override int MinimumAttributes()
        {
            return 5;
        }

        public override int MaximumAttributes()
        {
            return 5;
        }

        public override SplitGridRequirement GetSplitGridRequirement()
        {
            return SplitGridRequirement.After;
        }

        public override AttributeType GetAttributeType(int attributeNum)
        {
            switch (attributeNum)
            {
                case 0:
                    return AttributeType.Filter;
                case 1:
                    return AttributeType.LibraryObjectGUID;
                case 2:
                    return AttributeType.String;
                case 3:
                    return AttributeType.Number;
                case 4:
                    return AttributeType.Number2;
                default:
                    return AttributeType.None;
            }
        }

        public override void Process(List<GridCell> cells, string[] arguments)
        {
            string filter = arguments[0];
            Guid libGuid = ParseGuid(arguments[1]);
            string headingAttribute = arguments[2];
            string headingOffsetStr = arguments[3];
            string wlStr = arguments[4];
            int createdAutogen = 0;

            string[] wlArr = wlStr.Split(';');
            double len = Convert.ToDouble(wlArr[0]);
            double wid = Convert.ToDouble(wlArr[1]);
            double headingOffset = Convert.ToDouble(headingOffsetStr);
                
            RaiseEventLogMessage(String.Format("Creating autogen library objects with filter {0}...", filter), EventLogLevel.Info);
            Parallel.ForEach(cells, (cell) =>
            {                
                List<BaseFeature> features = cell.FilteredFeatures(filter); 
                if (features.Count > 0)
                {
                    TerrainLOD lod = TerrainLOD.GetFromCoordinate(cell.Extends.Center);

                    foreach (BaseFeature bf in features)
                    {
                        // The heading is in degrees and is chosen in order. First, if the feature
                        // has the named attribute, its value is read either as an x;y vector,
                        // giving the angle with +Y, or as a plain number. Otherwise the argument
                        // text itself is parsed as a number, so 45 gives every feature the same
                        // heading. Failing both, the heading is 0.
                        double heading = 0;
                        if (bf.HasAttribute(headingAttribute))
                        {
                            string headingStr = bf.GetAttribute(headingAttribute);
                            if (headingStr.Contains(";"))
                            {
                                string[] coorArr = headingStr.Split(';');
                                Vector3d headingVec = new Vector3d(Convert.ToDouble(coorArr[0]), Convert.ToDouble(coorArr[1]), 0);
                                heading = headingVec.AngleWith(new Vector3d(0, 1, 0));
                            }
                            else
                            {
                                heading = Convert.ToDouble(headingStr);
                            }
                        }
                        else if (!double.TryParse(headingAttribute, out heading))
                        {
                            heading = 0.0;
                        }
                        // The offset is added before converting to radians. At a total of 0
                        // degrees dir is (0,1,0), and at 90 degrees it is (1,0,0).
                        double headingSin = Math.Sin((heading + headingOffset) * Math.PI / 180.0);
                        double headingCos = Math.Cos((heading + headingOffset) * Math.PI / 180.0);

                        AGNLibraryObject libObj = new AGNLibraryObject();
                        libObj.GUID = libGuid;
                        cell.AutogenTile.AddObject(libObj);
                        createdAutogen++;

                        Vector3d boxCenter = bf.GetBoundingBox().Center;
                        Vector3d dir = new Vector3d(headingSin, headingCos, 0);
                        // With the usual cross product, a dir of (0,1,0) gives a left of (1,0,0).
                        Vector3d left = new Vector3d(0, 0, -1).Cross(dir);
                        // This is half the footprint diagonal, so center ± ofset are opposite
                        // corners. For example, len 20, wid 10 and heading 0 give (5,10,0).
                        Vector3d ofset = 0.5 * len * dir + 0.5 * wid * left;
                        
                        CoordinateConverter cc = new CoordinateConverter();

                        // The corners are computed as flat-earth offsets around the box center and
                        // only then mapped to local coordinates, so the footprint is laid out in
                        // the flat-earth frame.
                        Vector3d lla0 = cc.FlatEarthXYtoLatLongWGS84(-1 * ofset, boxCenter);
                        Vector3d lla1 = cc.FlatEarthXYtoLatLongWGS84(ofset, boxCenter);

                        Vector3d lcc0 = lod.ToLocalCoordinatesCenter(lla0);
                        Vector3d lcc1 = lod.ToLocalCoordinatesCenter(lla1);

                        // Both the corner difference and the stored Direction have Y negated,
                        // which keeps them in one frame before projecting onto dir and left.
                        Vector3d diff = lcc1 - lcc0;
                        diff.y = -diff.y;

                        Vector3d ofsLocal = new Vector3d();
                        ofsLocal.x = diff.Dot(dir);
                        ofsLocal.y = diff.Dot(left);

                        // The position is the corner at center minus ofset, not the box center.
                        libObj.Position = lcc0;
                        libObj.Direction = new Vector3d(dir.x, -dir.y, 0);
                        libObj.Offset = ofsLocal;
                    }                               
                }                 
            });

            RaiseEventLogMessage(String.Format("Created {0} autogen objects", createdAutogen), EventLogLevel.Info);
        }
    }
}
