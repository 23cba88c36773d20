/*
 * Burns point features from the grid cell into the input image. For each channel it draws every
 * filtered point that overlaps the tile onto a zero band, using that channel's byte of Color. It
 * then runs BurnStep's noise and smoothing on the band, merges the bands and adds them to the
 * input with 8-bit saturation. Circle borders go into a separate mask that is forced to black at
 * the very end.
 */
using EvviRex.Geometry;
using System;
using System.Drawing;
using System.Collections.Generic;
using Emgu.CV;
using Emgu.CV.Structure;
using Emgu.CV.Util;
using Emgu.CV.CvEnum;
using EvviRex.scenProc.DataModel.Properties;
using System.ComponentModel;

namespace EvviRex.scenProc.DataModel.TextureFilter
{
    public class BurnPoint : BurnStep
    {

        [Description("The size of the points that are burned into the image.")]
        public double Size { get; set; }

        [Description("The type of shape that is used to represent the points.")]
        public ShapeType ShapeType { get; set; }


        /// <summary>
        /// Cross uses this as its line width and LineCross as its count of one-pixel parallel
        /// lines; Circle ignores it because it is always filled.
        /// </summary>
        [Description("The thickness of the lines used to draw the shape.")]
        public int Thickness { get; set; }

        /// <summary>
        /// Only the Circle shape draws a border; Cross and LineCross ignore this flag and
        /// BorderThickness.
        /// </summary>
        [Description("Flag to indicate if a black border should be drawn around the shape.")]
        public bool DrawBorder { get; set; }

        [Description("The thickness of the border that is drawn around the shape.")]
        public int BorderThickness { get; set; }

        public BurnPoint(): base(1,1) 
        {
            InputConnectors[0] = new InputConnector(this, ConnectorType.AnyNumberBand, "Input image");
            OutputConnectors[0] = new OutputConnector(this, 0, ConnectorType.AnyNumberBand, "Result with points burned in", true);

            Color = System.Drawing.Color.White;
            Size = 5;
            ShapeType = ShapeType.Circle;
            Filter = string.Empty;
            Thickness = 1;
            BorderThickness = 1;
        }

        public override Mat GetImage(int outputConnectorIndex, GridCell cell, BoundingBox bbox, Mat overwriteInput = null, Mat mask = null)
        {
            var image = InputConnectors[0].ConnectedOutputConnector.GetImage(cell, bbox, overwriteInput, mask);
            // Restricts the filter, after @USERVAR@ substitution, to POINT features so only point
            // geometry is drawn.
            FilterEvaluator filter = new FilterEvaluator(FilterEvaluator.LimitFilterToFeatureType(GetFilter(), "POINT", "", ""), FilterEvaluator.FilterObjectType.Feature);
            List<BaseFeature> features = cell.FilteredFeatures(filter);


            int width = image.Size.Width;
            int height = image.Size.Height;


            Image<Gray, byte>[] bands = new Image<Gray, byte>[image.NumberOfChannels];
            // Shared by all channels; each channel pass draws the same border circles into it
            // again, so it marks the same pixels every time.
            Image<Gray, byte> borderMask = new Image<Gray, byte>(width, height, new Gray(0));
            for (int i = 0; i < image.NumberOfChannels; i++)
            {
                bands[i] = new Image<Gray, byte>(width, height, new Gray(0));
                byte color = GetColor(i, Color);
                foreach (var feature in features)
                {
                    if (feature.GetBoundingBox().Overlaps(bbox))
                    {
                        // Takes vertex 0 of ring -1, the ring that BurnPolygon draws as the outer
                        // boundary, and maps it to pixel coordinates with Y flipped.
                        PointF point = VertexToPointF(feature.GetVertex(0, -1), width, height, bbox);

                        switch (ShapeType)
                        {
                            case ShapeType.Circle:
                                // Size is the radius in pixels, and thickness -1 fills the circle.
                                var circle = new CircleF(point, Convert.ToSingle(Size));
                                bands[i].Draw(circle, new Gray(color), -1);
                                if (DrawBorder)
                                {
                                    // The border is drawn with 0 over the filled rim and marked in
                                    // the border mask, so those pixels are set to black after the add.
                                    bands[i].Draw(circle, new Gray(0), BorderThickness, LineType.AntiAlias);
                                    borderMask.Draw(circle, new Gray(255), BorderThickness, LineType.AntiAlias);
                                }
                                break;
                            case ShapeType.Cross:
                                // Size is passed as both the width and the height of the cross.
                                var cross = new Cross2DF(point, Convert.ToSingle(Size), Convert.ToSingle(Size));
                                bands[i].Draw(cross, new Gray(color), Thickness);
                                break;
                            case ShapeType.LineCross:
                                // Centres Thickness one-pixel lines on the point. Thickness 3
                                // starts at -1.5+0.5 = -1, giving offsets -1, 0 and 1; Thickness 2
                                // gives -0.5 and 0.5.
                                float currentLine = Convert.ToSingle(-Thickness) / 2 + 0.5f;
                                for (int j = 0; j < Thickness; j++)
                                {
                                    // Each arm ends Size-0.5 pixels from the centre, so a line
                                    // spans 2*Size-1 pixels: 9 pixels for the default Size of 5.
                                    LineSegment2DF horizontalLine = new LineSegment2DF()
                                    {
                                        P1 = new PointF(Convert.ToSingle(point.X - Size + 0.5), point.Y + currentLine),
                                        P2 = new PointF(Convert.ToSingle(point.X + Size - 0.5), point.Y + currentLine)
                                    };
                                    LineSegment2DF verticalLine = new LineSegment2DF()
                                    {
                                        P1 = new PointF(point.X + currentLine, Convert.ToSingle(point.Y + Size - 0.5)),
                                        P2 = new PointF(point.X + currentLine, Convert.ToSingle(point.Y - Size + 0.5))
                                    };

                                    bands[i].Draw(horizontalLine, new Gray(color), 1);
                                    bands[i].Draw(verticalLine, new Gray(color), 1);

                                    currentLine += 1.0f;
                                }
                                break;
                        }
                    }
                }
                // Noise is drawn freshly for each band, so a white point can end up with different
                // values in each channel.
                bands[i] = NoiseAndSmoothImage(bands[i]);
            }

            Mat result = new Mat(image.Size, DepthType.Cv8U, image.NumberOfChannels);
            VectorOfMat vm = new VectorOfMat();
            foreach (var band in bands)
            {
                vm.Push(band.Mat);
            }
            CvInvoke.Merge(vm, result);
            // 8-bit addition saturates, so a burn value of 255 makes the pixel 255 whatever the
            // input held, and zero areas of the band leave the input unchanged.
            CvInvoke.Add(result, image, result);
            // This runs after smoothing, so fill that was blurred into the border ring is cleared
            // again.
            result.SetTo(new MCvScalar(0), borderMask);
            return result;
        }

        public override string StepName()
        {
            return "Burn point";
        }

        public override Bitmap Icon()
        {
            return CVDetectStepIcons.blurred_dots;
        }
    }
}
