/*
 * Rasterizes features into Emgu CV images that cover a given geographic bounding box.
 * VertexToPoint maps coordinates linearly to pixels, flipping Y so that bbox.Max.Y falls on row 0.
 * GetMaskImage fills outer rings with an intensity and holes with 0, painting primary features
 * before secondary ones so later fills overwrite earlier pixels. GetImage draws point features as
 * filled circles and line features as polylines on an RGB image.
 */
using System.Drawing;
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using EvviRex.Geometry;

namespace EvviRex.scenProc.DataModel;

public static class FeatureMasker
{
    /// <summary>
    /// Example: with width 100 and X spanning 10 to 20, X = 15 gives (5·100)/10 = 50. Y = Max.Y
    /// gives row 0 and Y = Min.Y gives row height. Convert.ToInt32 rounds to the nearest integer.
    /// </summary>
    private static Point VertexToPoint(Vector3D v, int width, int height, BoundingBox bbox)
    {
        return new Point
        {
            X = Convert.ToInt32(((v.X - bbox.Min.X) * width) / bbox.Size.X),
            Y = Convert.ToInt32(((v.Y - bbox.Max.Y) * height) / -bbox.Size.Y)
        };
    }

    public static Image<Gray, byte> GetMaskImage(List<BaseFeature> maskFeatures, int width, int height, BoundingBox bbox, int intensity = 255, int background = 0, List<BaseFeature> secondaryFeatures = null, int secondaryIntensity = 255)
    {
        Image<Gray, byte> image = new Image<Gray, byte>(width, height, new Gray(background));
        foreach (BaseFeature maskFeature in maskFeatures)
        {
            // Features whose bounding box does not overlap the image box are skipped before any
            // vertices are read.
            if (!maskFeature.GetBoundingBox().Overlaps(bbox))
            {
                continue;
            }
            // Index -1 is the outer ring and is drawn first; each hole is then painted over it.
            // Holes are set to 0 rather than to background.
            for (int i = -1; i < maskFeature.NumberOfHoles(); i++)
            {
                Point[] ring = new Point[maskFeature.NumberOfVertices(i)];
                for (int j = 0; j < maskFeature.NumberOfVertices(i); j++)
                {
                    ring[j] = VertexToPoint(maskFeature.GetVertex(j, i), width, height, bbox);
                }
                if (i == -1)
                {
                    // A thickness of -1 fills the polygon instead of outlining it.
                    image.Draw(ring, new Gray(intensity), -1);
                }
                else
                {
                    image.Draw(ring, new Gray(0.0), -1);
                }
            }
        }
        // Secondary features are painted after all primary ones, so their fills overwrite primary
        // pixels.
        if (secondaryFeatures != null)
        {
            foreach (BaseFeature secondaryFeature in secondaryFeatures)
            {
                if (!secondaryFeature.GetBoundingBox().Overlaps(bbox))
                {
                    continue;
                }
                for (int k = -1; k < secondaryFeature.NumberOfHoles(); k++)
                {
                    Point[] ring = new Point[secondaryFeature.NumberOfVertices(k)];
                    for (int l = 0; l < secondaryFeature.NumberOfVertices(k); l++)
                    {
                        ring[l] = VertexToPoint(secondaryFeature.GetVertex(l, k), width, height, bbox);
                    }
                    if (k == -1)
                    {
                        image.Draw(ring, new Gray(secondaryIntensity), -1);
                    }
                    else
                    {
                        image.Draw(ring, new Gray(0.0), -1);
                    }
                }
            }
        }
        return image;
    }

    public static Image<Rgb, byte> GetImage(List<BaseFeature> maskFeatures, int width, int height, BoundingBox bbox, int intensity = 255)
    {
        Image<Rgb, byte> image = new Image<Rgb, byte>(width, height);
        foreach (BaseFeature maskFeature in maskFeatures)
        {
            if (maskFeature.GetBoundingBox().Overlaps(bbox))
            {
                // Only PointFeature and LineFeature are drawn here; any other feature type leaves
                // the image unchanged.
                if (maskFeature is PointFeature)
                {
                    Point point = VertexToPoint(maskFeature.GetVertex(0), width, height, bbox);
                    // Filled circle of radius 9 pixels at the point's position.
                    CvInvoke.Circle(image, point, 9, new MCvScalar(0.0, 0.0, 70.0), -1);
                }
                else if (maskFeature is LineFeature)
                {
                    Point[] polyline = new Point[maskFeature.NumberOfVertices()];
                    for (int i = 0; i < maskFeature.NumberOfVertices(); i++)
                    {
                        polyline[i] = VertexToPoint(maskFeature.GetVertex(i), width, height, bbox);
                    }
                    // Open polyline, 5 pixels thick, through the line's vertices in order.
                    image.DrawPolyline(polyline, isClosed: false, new Rgb(60.0, 60.0, 60.0), 5);
                }
            }
        }
        return image;
    }

    public static Image<Gray, byte> GetMaskImage(BaseFeature maskFeature, int width, int height, BoundingBox bbox, int intensity = 255)
    {
        // Wraps the single feature in a list and uses the default background with no secondary
        // features.
        return GetMaskImage(new List<BaseFeature> { maskFeature }, width, height, bbox, intensity);
    }
}
