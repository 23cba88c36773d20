/*
 * Shared helper for import steps: parses an optional bounding-box argument, sets up a PROJ.4
 * conversion from a user projection to WGS84 longitude/latitude, and passes feature vertices
 * through it. InitProjections must run before ReProjectFeature, since it sets doReproj and both
 * projection handles. The two-element x and y arrays are reused as scratch buffers for every
 * vertex.
 */
using System;
using ProjApi;
using EvviRex.ObjectModel3D;

namespace EvviRex.scenProc
{
    public abstract class GenericImporter : ProcStep
    {
        private IntPtr prjDXF;
        private IntPtr prjWGS;

        private double[] x = new double[2];
        private double[] y = new double[2];

        private bool doReproj;

        internal bool applyBoundingBox = false;
        internal BoundingBox boundingBox;

        internal void ParseBoundingBox(string bbox)
        {
            // "*" means no box; any other text must hold at least four ';'-separated numbers
            // ordered minX;maxX;minY;maxY, so "4;5;52;53" gives min (4,52,0) and max (5,53,0).
            applyBoundingBox = (bbox != "*");

            if (applyBoundingBox)
            {
                boundingBox = new BoundingBox();

                string[] bboxSplit = bbox.Split(new char[] { ';' });

                boundingBox.min = new Vector3d(Utils.Converter.ToDouble(bboxSplit[0]), Utils.Converter.ToDouble(bboxSplit[2]), 0);
                boundingBox.max = new Vector3d(Utils.Converter.ToDouble(bboxSplit[1]), Utils.Converter.ToDouble(bboxSplit[3]), 0);
            }
        }

        internal void InitProjections(string projString)
        {
            // The literal NOREPROJ turns reprojection off, and ReProjectFeature then leaves
            // vertices untouched.
            if (projString != "NOREPROJ")
            {
                RaiseEventLogMessage(string.Format("Initializing input projection to {0}", projString), EvviRex.Interfaces.EventLogLevel.Info);

                prjDXF = Proj.pj_init_plus(projString);
                prjWGS = Proj.pj_init_plus("+proj=latlong +ellps=WGS84 +datum=WGS84 +no_defs");

                doReproj = true;
            }
            else
            {
                doReproj = false;
            }
        }

        internal void ReProjectFeature(BaseFeature feat)
        { 
            if(doReproj)
            {
                for(int i = 0; i < feat.NumberOfVertices(); i++)
                {
                    Vector3d pos = feat.GetVertex(i);
                    Vector3d reProj = ReProjectVertex(pos);

                    // ReProjectVertex returns z as 0, but only x and y are copied into pos, so its
                    // z stays as read.
                    pos.x = reProj.x;
                    pos.y = reProj.y;
                }
            }
        }

        private Vector3d ReProjectVertex(Vector3d posIn)
        {
            x[0] = posIn.x;
            y[0] = posIn.y;

            // Only the first element of each array is converted (point count 1, offset 1); the
            // latlong target yields radians, hence the conversion to degrees below.
            Proj.pj_transform(prjDXF, prjWGS, 1, 1, x, y, null);

            return new Vector3d(Rad2Deg(x[0]), Rad2Deg(y[0]), 0);
        }

        private static double Rad2Deg(double val)
        {
            return val * 180 / Math.PI;
        }

        internal void CheckValidProjection(GridCell cell)
        {
            BoundingBox bbox = cell.GetBoundingBox();

            // Longitude outside -180..180 or latitude outside -90..90 means the coordinates are
            // not degrees; a cell whose max x is 500000 triggers the warning, which only logs and
            // changes nothing.
            if (bbox.max.x > 180.0 || bbox.min.x < -180.0 ||
                bbox.max.y > 90.0 || bbox.min.y < -90.0)
            {
                RaiseEventLogMessage("Check the projection of your data. Unusual coordinates found.", EvviRex.Interfaces.EventLogLevel.Warning);
            }
        }
    }
}
