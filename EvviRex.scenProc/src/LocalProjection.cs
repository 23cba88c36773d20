/*
 * A pipeline step that rewrites every feature of each grid cell into flat-earth metres around a
 * center point, then places an object at that center. Process picks the center for each cell. It
 * uses either the lon;lat argument or the middle of the merged bounding boxes of the cell's
 * features. It passes that center to CreateLocalProjection, which replaces the cell's feature list
 * with converted copies.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using EvviRex.Interfaces;
using EvviRex.Coordinates;
using EvviRex.ObjectModel3D;

namespace EvviRex.scenProc
{
    public class LocalProjection : ProcStep
    {

        public override string Name()
        {
            return "CREATELOCALPROJECTION";
        }
        public override string SampleLine()
        {
            return "CREATELOCALPROJECTION|lon;lat";
        }
        public override string DescriptionText()
        {
            return "Create a local flat earth project in meters of all features." + Environment.NewLine +
                   "Optionally the latitude and longitude of the origin can be" + Environment.NewLine +
                   "specified. Else the center of the bounding box is used";
        }

        public override ProcStepStatus Status()
        {
            return ProcStepStatus.Experimental;
        }

        public override string DepricatedReplacedBy()
        {
            return String.Empty;
        }

        
               
        public override void Clean()
        {
            
        }



        public override int MinimumAttributes()
        {
            return 0;
        }
        public override int MaximumAttributes()
        {
            return 1;
        }

        
        public override SplitGridRequirement GetSplitGridRequirement()
        {
            return SplitGridRequirement.None;
        }

        /// <summary>
        /// The single optional argument is typed as two numbers, matching the lon;lat form shown in
        /// SampleLine.
        /// </summary>
        public override AttributeType GetAttributeType(int attributeNum)
        {
            switch (attributeNum)
            {
                case 0: return AttributeType.Number2;
            }
            return AttributeType.None;
        }

        /// <summary>
        /// A given argument is split on ';' and the same center is used for every cell: the first
        /// number becomes x (longitude) and the second y (latitude). Both are parsed with the
        /// invariant culture, so a period is the decimal separator. An argument without a second
        /// number makes coords[1] out of range.
        /// </summary>
        public override void Process(List<GridCell> cells, string[] arguments)
        {
            bool replaceCenter = false;
            string[] coords = null;            
            if (arguments.Length > 0)
            {
                replaceCenter = true;
                coords = arguments[0].Split(';');
            }

            RaiseEventLogMessage("Creating local projection...", EventLogLevel.Normal);

            foreach (GridCell cell in cells)
            {
                Vector3d center;

                if (replaceCenter)
                {
                    center = new Vector3d(Convert.ToDouble(coords[0], CultureInfo.InvariantCulture), Convert.ToDouble(coords[1], CultureInfo.InvariantCulture), 0);
                    
                }
                else
                {
                    center = DetermineCenter(cell);
                    
                }
                RaiseEventLogMessage(String.Format("Using center location {0} {1}",center.x,center.y), EventLogLevel.Normal);
                CreateLocalProjection(cell,center);
            }
        }

        private void CreateLocalProjection(GridCell cell, Vector3d center)
        {
            // Step 1: Initialize Coordinat Converter 
            CoordinateConverter converter = new CoordinateConverter();
            
            // Step 2: Copy all features to be local projection
            List<BaseFeature> features = new List<BaseFeature>();

            // Copies are built by feature kind: anything that is neither a polygon nor a line
            // becomes a PointFeature. Attributes are copied before the vertices are added.
            foreach (BaseFeature feat in cell.Features)
            {
                BaseFeature localProjFeat;
                if (feat is PolygonFeature)
                {
                    localProjFeat = new PolygonFeature();
                }
                else if (feat is LineFeature)
                {
                    localProjFeat = new LineFeature();
                }
                else
                {
                    localProjFeat = new PointFeature();
                }
                feat.CopyAttributesTo(localProjFeat);
                features.Add(localProjFeat);
                // Step 3: Transform all points
                for (int i = 0; i < feat.NumberOfVertices(); i++)
                {
                    Vector3d latlonpos = feat.GetVertex(i);
                    // Each lat/lon vertex becomes an offset from center in metres, rounded to
                    // three decimals, which is millimetre resolution.
                    Vector3d localPos = converter.LatLongWGS84toFlatEarthXY(latlonpos, center);
                    localProjFeat.AddVertex(localPos.Round(3));
                }
            }

            // The original features are replaced only after all copies exist, so the loop above
            // never runs over a list being changed. Afterwards an object with the ground poly
            // scenery's active model GUID is placed at the center, with center.y passed before
            // center.x.
            cell.Features.Clear();
            cell.Features.AddRange(features);


            // Step 4: Place center odj to complete
            cell.Scenery.AddItem(new ObjectPlacement(center.y, center.x, cell.GroundPolyScenery.ActiveObjectModel.GUID));
        }

        /// <summary>
        /// Merges every feature's bounding box with += and returns the merged center; the
        /// coordinates are still lat/lon at this point.
        /// </summary>
        private Vector3d DetermineCenter(GridCell cell)
        {
            BoundingBox box = new BoundingBox();
            foreach (BaseFeature feat in cell.Features)
            {
                box += feat.GetBoundingBox();
            }
            return box.Center;

        }
    }
}
