/*
 * Burns polygon features into the input image. Per channel, each filtered polygon that overlaps
 * the tile is filled on a zero band with that channel's byte of Color, and its holes are then
 * filled over it with HoleColor. The bands go through BurnStep's noise and smoothing, are merged,
 * and are added to the input with 8-bit saturation.
 */
using EvviRex.Geometry;
using Emgu.CV;
using Emgu.CV.Structure;
using Emgu.CV.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using EvviRex.scenProc.DataModel.Properties;

namespace EvviRex.scenProc.DataModel.TextureFilter
{

    public class BurnPolygon : BurnStep
    {
        /// <summary>
        /// With the default black, holes become 0 in the band, so after the add the input shows
        /// through them unchanged.
        /// </summary>
        [Description("The color used for drawing the holes in the polygon.")]
        public Color HoleColor { get; set; }

        public BurnPolygon() : base(1,1) 
        {
            InputConnectors[0] = new InputConnector(this, ConnectorType.AnyNumberBand, "Input image");
            OutputConnectors[0] = new OutputConnector(this, 0, ConnectorType.AnyNumberBand, "Result with polygons burned in", true);
            Color = System.Drawing.Color.White;
            HoleColor = System.Drawing.Color.Black;
            Filter = string.Empty;
        }

        public override Mat GetImage(int outputConnectorIndex, GridCell cell, BoundingBox bbox, Mat overwriteInput = null, Mat mask = null)
        {
            var image = InputConnectors[0].ConnectedOutputConnector.GetImage(cell, bbox, overwriteInput, mask);
            FilterEvaluator filter = new FilterEvaluator(FilterEvaluator.LimitFilterToFeatureType(GetFilter(), "POLYGON", "", ""), FilterEvaluator.FilterObjectType.Feature);
            List<BaseFeature> features = cell.FilteredFeatures(filter);


            int width = image.Size.Width;
            int height = image.Size.Height;

            Image<Gray, byte>[] bands = new Image<Gray, byte>[image.NumberOfChannels];
            for (int i = 0; i < image.NumberOfChannels; i++)
            {

                byte color = GetColor(i, Color);
                byte holecolor = GetColor(i, HoleColor);


                bands[i] = new Image<Gray, byte>(width, height, new Gray(0));
                foreach (var feature in features)
                {
                    if (feature.GetBoundingBox().Overlaps(bbox))
                    {
                        // p = -1 is the outer ring and 0 to NumberOfHoles()-1 are the holes. The
                        // outer ring is drawn first so the holes are painted over it. Where
                        // polygons overlap, a later polygon in the list overwrites earlier ones.
                        for (int p = -1; p < feature.NumberOfHoles(); p++)
                        {
                            Point[] points = new Point[feature.NumberOfVertices(p)];

                            for (int v = 0; v < feature.NumberOfVertices(p); v++)
                            {
                                // VertexToPoint rounds to whole pixels, because Draw takes integer
                                // points for a polygon.
                                points[v] = VertexToPoint(feature.GetVertex(v, p), width, height, bbox);
                            }
                            if (p == -1)
                                bands[i].Draw(points, new Gray(color), -1);
                            else
                                bands[i].Draw(points, new Gray(holecolor), -1);
                        }
                    }
                }

                bands[i] = NoiseAndSmoothImage(bands[i]);
            }

            var result = new Mat(image.Size, Emgu.CV.CvEnum.DepthType.Cv8U, image.NumberOfChannels);
            VectorOfMat vm = new VectorOfMat();
            foreach (var band in bands)

            {
                vm.Push(band.Mat);
            }


            CvInvoke.Merge(vm, result);
            CvInvoke.Add(result, image, result);

            return result;
        }

        public override string StepName()
        {
            return "Burn polygon";
        }

        public override Bitmap Icon()
        {
            return CVDetectStepIcons.draw_polygon;
        }
    }
}
