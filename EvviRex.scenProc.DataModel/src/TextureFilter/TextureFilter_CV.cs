/*
 * Image-processing steps for a node graph that pull their inputs, combine or filter them with
 * OpenCV, and return a new 8-bit Mat. Each GetImage asks the output connector wired to each input
 * for an image with the same cell, bbox and mask, so evaluating one step recursively evaluates
 * everything upstream of it. The blend, blur and add steps work on pixels, and most of them
 * multiply the result by the mask when one is given. The burn steps take vector features from the
 * grid cell that pass a filter, draw them per channel onto black images, smooth them, and add them
 * onto the input image.
 */
using EvviRex.Geometry;
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using Emgu.CV.Util;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml.Serialization;
using System.Linq;

namespace EvviRex.scenProc.DataModel.TextureFilter
{
  /// <summary>
  /// Blends two images per channel using a single-band alpha image as the weight of the first
  /// input; the second input gets the inverse weight.
  /// </summary>
  [System.Runtime.Serialization.DataContract]
  public class CVAddWeighted : CVStep
  {
    /// <summary>
    /// Inputs 0 and 1 are the images to blend and input 2 is the one-band alpha; the output has as
    /// many bands as input 0.
    /// </summary>
    public CVAddWeighted() : base(3, 1)
    {
      InputConnectors[0] = new InputConnector(ConnectorBands.Any);
      InputConnectors[1] = new InputConnector(ConnectorBands.Any);
      InputConnectors[2] = new InputConnector(ConnectorBands.One);
      OutputConnectors[0] = new OutputConnector(this, 0, ConnectorBands.Any);
    }

    /// <summary>
    /// Each channel becomes ch1*alpha/255 + ch2*(255-alpha)/255 in saturating 8-bit arithmetic. For
    /// example, ch1=200, ch2=100 and alpha=64 give 50 + 75 = 125. Alpha 255 yields input 1 and
    /// alpha 0 yields input 2.
    /// </summary>
    public override Mat GetImage(int outputIndex, GridCell cell, BoundingBox bbox, Mat mask = null)
    {
      // Preparations

      Mat input1 = InputConnectors[0].ConnectedOutputConnector.GetImage(cell, bbox, mask);
      Mat input2 = InputConnectors[1].ConnectedOutputConnector.GetImage(cell, bbox, mask);
      Mat inputAlpha = InputConnectors[2].ConnectedOutputConnector.GetImage(cell, bbox, mask);

      // invAlpha is scratch space. It first holds 255-alpha and is then overwritten with the
      // weighted second channel.
      Mat invAlpha = new Mat(input1.Size, DepthType.Cv8U, 1);
      Mat[] matsRet = new Mat[input1.NumberOfChannels];
      Mat[] mats1 = input1.Split();
      Mat[] mats2 = input2.Split();

      // Compute result

      for(int i = 0; i < mats1.Length; i++)
      {
        matsRet[i] = new Mat(mats1[i].Size, DepthType.Cv8U, 1);
        CvInvoke.Multiply(mats1[i], inputAlpha, matsRet[i], 1 / 255d);
        // This has to be recomputed on every pass because the next line overwrites invAlpha with
        // the product for the previous channel.
        CvInvoke.Subtract(new ScalarArray(255), inputAlpha, invAlpha);
        CvInvoke.Multiply(mats2[i], invAlpha, invAlpha, 1 / 255d);
        CvInvoke.Add(matsRet[i], invAlpha, matsRet[i]);
      }

      // Create output

      Mat output = new Mat(input1.Size, DepthType.Cv8U, input1.NumberOfChannels);
      CvInvoke.Merge(new VectorOfMat(matsRet), output);
      // Multiply has no scale here, so each pixel is multiplied by the raw mask value: 0 clears
      // the pixel, 1 keeps it, and larger values saturate at 255.
      if (mask != null)
        CvInvoke.Multiply(output, mask, output);
      return output;
    }

    public override string StepName()
    {
      return "Add weighted";
    }

    public override Bitmap Icon()
    {
      return Properties.CVDetectStepIcons.add_weighted;
    }
  }

  /// <summary>
  /// Blends three images per channel with two single-band weights; the third image gets whatever
  /// weight is left over.
  /// </summary>
  [System.Runtime.Serialization.DataContract]
  public class CVAddWeighted3 : CVStep
  {
    public CVAddWeighted3() : base(5, 1)
    {
      InputConnectors[0] = new InputConnector(ConnectorBands.Any);
      InputConnectors[1] = new InputConnector(ConnectorBands.Any);
      InputConnectors[2] = new InputConnector(ConnectorBands.Any);
      InputConnectors[3] = new InputConnector(ConnectorBands.One);
      InputConnectors[4] = new InputConnector(ConnectorBands.One);
      OutputConnectors[0] = new OutputConnector(this, 0, ConnectorBands.Any);
    }

    /// <summary>
    /// Each channel becomes ch1*a1/255 + ch2*a23/255 + ch3*(255-a1-a23)/255. For example, a1=100,
    /// a23=50, ch1=255, ch2=0 and ch3=255 give 100 + 0 + 105 = 205.
    /// </summary>
    public override Mat GetImage(int outputIndex, GridCell cell, BoundingBox bbox, Mat mask = null)
    {
      // Preparations

      Mat input1 = InputConnectors[0].ConnectedOutputConnector.GetImage(cell, bbox, mask);
      Mat input2 = InputConnectors[1].ConnectedOutputConnector.GetImage(cell, bbox, mask);
      Mat input3 = InputConnectors[2].ConnectedOutputConnector.GetImage(cell, bbox, mask);

      Mat inputAlpha1 = InputConnectors[3].ConnectedOutputConnector.GetImage(cell, bbox, mask);
      // Despite its name, this weight is applied only to input 2. Input 3's weight is derived from
      // it together with inputAlpha1.
      Mat inputAlpha23 = InputConnectors[4].ConnectedOutputConnector.GetImage(cell, bbox, mask);

      Mat invAlpha = new Mat(input1.Size, DepthType.Cv8U, 1);
      Mat[] matsRet = new Mat[input1.NumberOfChannels];
      Mat[] mats1 = input1.Split();
      Mat[] mats2 = input2.Split();
      Mat[] mats3 = input3.Split();

      // Compute result

      for (int i = 0; i < mats1.Length; i++)
      {
        matsRet[i] = new Mat(mats1[i].Size, DepthType.Cv8U, 1);

        CvInvoke.Multiply(mats1[i], inputAlpha1, matsRet[i], 1 / 255d);

        CvInvoke.Multiply(mats2[i], inputAlpha23, invAlpha, 1 / 255d);
        CvInvoke.Add(matsRet[i], invAlpha, matsRet[i]);

        // The two subtractions saturate at 0, so the third image gets no weight wherever a1+a23
        // exceeds 255.
        CvInvoke.Subtract(new ScalarArray(255), inputAlpha1, invAlpha);
        CvInvoke.Subtract(invAlpha, inputAlpha23, invAlpha);
        CvInvoke.Multiply(mats3[i], invAlpha, invAlpha, 1 / 255d);
        CvInvoke.Add(matsRet[i], invAlpha, matsRet[i]);
      }

      // Create output

      Mat output = new Mat(input1.Size, DepthType.Cv8U, input1.NumberOfChannels);
      CvInvoke.Merge(new VectorOfMat(matsRet), output);
      if (mask != null)
        CvInvoke.Multiply(output, mask, output);
      return output;
    }

    public override string StepName()
    {
      return "Add weighted 3";
    }

    public override Bitmap Icon()
    {
      return Properties.CVDetectStepIcons.add_weighted3;
    }
  }

  /// <summary>
  /// Smooths the input with either a box filter or a Gaussian filter. The square kernel has side
  /// length BlurSize.
  /// </summary>
  public class CVBlur : CVStep
  {
    public enum eBlurType { Blur, Gaussian }
    [System.Runtime.Serialization.DataMember]
    public eBlurType BlurType { get; set; }
    [System.Runtime.Serialization.DataMember]
    public int BlurSize { get; set; }
    [System.Runtime.Serialization.DataMember]
    public double GaussianSigma { get; set; }

    public CVBlur() : base(1, 1)
    {
      InputConnectors[0] = new InputConnector(ConnectorBands.Any);
      OutputConnectors[0] = new OutputConnector(this, 0, ConnectorBands.Any);
      // Defaults to a 5x5 box blur. GaussianSigma only matters when BlurType is Gaussian.
      BlurSize = 5;
      GaussianSigma = 1;
      BlurType = eBlurType.Blur;
    }

    public override Mat GetImage(int outputIndex, GridCell cell, BoundingBox bbox, Mat mask = null)
    {
      Mat input = InputConnectors[0].ConnectedOutputConnector.GetImage(cell, bbox, mask);
      Mat output = new Mat(input.Size, DepthType.Cv8U, input.NumberOfChannels);

      // The anchor (-1,-1) centres the box kernel. GaussianBlur uses GaussianSigma in both
      // directions, and OpenCV requires its kernel size to be odd.
      if (BlurType == eBlurType.Blur)
        CvInvoke.Blur(input, output, new Size(BlurSize, BlurSize), new Point(-1, -1));
      else
        CvInvoke.GaussianBlur(input, output, new Size(BlurSize, BlurSize), GaussianSigma);

      if (mask != null)
        CvInvoke.Multiply(output, mask, output);

      return output;
    }

    public override string StepName()
    {
      return "Blur";
    }

    public override Bitmap Icon()
    {
      return Properties.CVDetectStepIcons.blur;
    }
  }

  /// <summary>
  /// Draws the filtered line features as open polylines of width Thickness. It can then clear disks
  /// around point features that match ExcludeFilter, before adding the result onto the input.
  /// </summary>
  [System.Runtime.Serialization.DataContract]
  public class CVBurnLine : BurnStep
  {
    [System.Runtime.Serialization.DataMember]
    public int Thickness { get; set; }
    [System.Runtime.Serialization.DataMember]
    public double ExcludeSize { get; set; }
    [System.Runtime.Serialization.DataMember]
    public string ExcludeFilter { get; set; }

    public CVBurnLine() : base(1, 1)
    {
      InputConnectors[0] = new InputConnector(ConnectorBands.Any);
      OutputConnectors[0] = new OutputConnector(this, 0, ConnectorBands.Any);
      Color = Color.White;
      Filter = String.Empty;
      ExcludeFilter = String.Empty;
      ExcludeSize = 0;
    }

    /// <summary>
    /// Draws into one black single-channel image per input band, each using that band's component
    /// of Color. The filled images are smoothed, merged and added onto the input, so pixels that
    /// stay black leave the input unchanged.
    /// </summary>
    public override Mat GetImage(int outputIndex, GridCell cell, BoundingBox bbox, Mat mask = null)
    {
      Mat input = InputConnectors[0].ConnectedOutputConnector.GetImage(cell, bbox, mask);
      // Features are filtered once, and the same list is then redrawn for every channel.
      FilterEvaluator lineFilter = new FilterEvaluator(GetFilter(), FilterEvaluator.FilterObjectType.Feature);
      List<BaseFeature> inputFeatures = cell.FilteredFeatures(lineFilter);
      int width = input.Size.Width;
      int height = input.Size.Height;

      Image<Gray, Byte>[] imageChannels = new Image<Gray, Byte>[input.NumberOfChannels];

      for (int j = 0; j < input.NumberOfChannels; j++)
      {
        byte col = GetColor(j, Color);
        imageChannels[j] = new Image<Gray, Byte>(width, height, new Gray(0));

        foreach (BaseFeature lineFeature in inputFeatures)
        {
          // Features whose bounding box misses bbox are skipped. Vertices are mapped into pixel
          // space relative to bbox and the image size.
          if (lineFeature.GetBoundingBox().Overlaps(bbox))
          {
            Point[] ps = new Point[lineFeature.NumberOfVertices()];
            for (int i = 0; i < lineFeature.NumberOfVertices(); i++)
              ps[i] = VertexToPoint(lineFeature.GetVertex(i), width, height, bbox);

            // false leaves the polyline open, so the last vertex is not joined back to the first.
            imageChannels[j].DrawPolyline(ps, false, new Gray(col), Thickness);
          }
        }

        // "Erase" sites, that we don't want, by drawing circles over them:
        if (ExcludeFilter.Length > 0)
        {
          // The exclusion disks are drawn after all lines, in value 0 with radius ExcludeSize
          // around each matching feature's first vertex. They therefore cut away line pixels near
          // those features. These features are not tested against bbox.
          FilterEvaluator excludeFilter = new FilterEvaluator(ExcludeFilter, FilterEvaluator.FilterObjectType.Feature);
          List<BaseFeature> excludeFeatures = cell.FilteredFeatures(excludeFilter);
          foreach (BaseFeature point_feature in excludeFeatures)
          {
            CircleF excludeCircle = new CircleF(VertexToPointF(point_feature.GetVertex(0), width, height, bbox), Convert.ToSingle(ExcludeSize));
            imageChannels[j].Draw(excludeCircle, new Gray(0), -1);
          }
        }
        // Smoothing runs per channel after drawing and exclusion, so it also softens the edges of
        // the cut-outs.
        imageChannels[j] = NoiseAndSmoothImage(imageChannels[j]);
      }

      Mat mergedOutput = new Mat(input.Size, DepthType.Cv8U, input.NumberOfChannels);
      VectorOfMat vectormat = new VectorOfMat();
      foreach (Image<Gray, Byte> channel in imageChannels)
        vectormat.Push(channel.Mat);

      CvInvoke.Merge(vectormat, mergedOutput);
      // Add saturates at 255, which means a burned value of 255 turns the pixel fully white in
      // that band, whatever the input was.
      CvInvoke.Add(mergedOutput, input, mergedOutput);
      return mergedOutput;
    }

    public override string StepName()
    {
      return "Burn line";
    }

    public override Bitmap Icon()
    {
      return Properties.CVDetectStepIcons.draw_line;
    }

  }

  /// <summary>
  /// Stamps a shape of the chosen type at the first vertex of each filtered feature. The shape can
  /// be a filled circle, a cross, or a cross built from parallel one-pixel lines.
  /// </summary>
  [System.Runtime.Serialization.DataContract]
  public class CVBurnPoint : BurnStep
  {
    [System.Runtime.Serialization.DataMember]
    public double Size { get; set; }
    public enum eShapeType { Circle, Cross, LineCross }
    [System.Runtime.Serialization.DataMember]
    public eShapeType ShapeType { get; set; }
    [System.Runtime.Serialization.DataMember]
    public int Thickness { get; set; }
    [System.Runtime.Serialization.DataMember]
    public bool DrawBorder { get; set; }
    [System.Runtime.Serialization.DataMember]
    public int BorderThickness { get; set; }

    public CVBurnPoint() : base(1, 1)
    {
      InputConnectors[0] = new InputConnector(ConnectorBands.Any);
      OutputConnectors[0] = new OutputConnector(this, 0, ConnectorBands.Any);
      Color = Color.White;
      Size = 5;
      ShapeType = eShapeType.Circle;
      Filter = String.Empty;
      Thickness = 1;
      BorderThickness = 1;
    }

    public override Mat GetImage(int outputIndex, GridCell cell, BoundingBox bbox, Mat mask = null)
    {
      Mat input = InputConnectors[0].ConnectedOutputConnector.GetImage(cell, bbox, mask);
      FilterEvaluator pointFilter = new FilterEvaluator(GetFilter(), FilterEvaluator.FilterObjectType.Feature);
      List<BaseFeature> inputFeatures = cell.FilteredFeatures(pointFilter);
      int width = input.Size.Width;
      int height = input.Size.Height;

      Image<Gray, Byte>[] imageChannel = new Image<Gray, byte>[input.NumberOfChannels];

      for (int j = 0; j < input.NumberOfChannels; j++)
      {
        imageChannel[j] = new Image<Gray, Byte>(width, height, new Gray(0));
        byte col = GetColor(j, Color);

        foreach (BaseFeature point_feature in inputFeatures)
        {
          if (point_feature.GetBoundingBox().Overlaps(bbox))
          {
            // Only vertex 0 is used, so for features with several vertices only the first one gets
            // a stamp.
            PointF point = VertexToPointF(point_feature.GetVertex(0), width, height, bbox);

            if (ShapeType == eShapeType.Circle)
            {
              CircleF circle = new CircleF(point, Convert.ToSingle(Size));

              // A thickness of -1 fills the circle, and Size is its radius in pixels.
              imageChannel[j].Draw(circle, new Gray(col), -1);

              // The optional border is drawn over the rim in value 0. Because the channel is later
              // added onto the input, the rim shows the input unchanged rather than a dark
              // outline.
              if (DrawBorder)
                imageChannel[j].Draw(circle, new Gray(0), BorderThickness, LineType.AntiAlias);
            }
            else if (ShapeType == eShapeType.Cross)
            {
              Cross2DF cross = new Cross2DF(point, Convert.ToSingle(Size), Convert.ToSingle(Size));

              imageChannel[j].Draw(cross, new Gray(col), Thickness);
            }
            else if (ShapeType == eShapeType.LineCross)
            {
              // Thickness parallel lines are centred on the point, with offsets stepping by 1 from
              // -Thickness/2+0.5. Thickness 3 gives offsets -1, 0 and 1, while Thickness 2 gives
              // -0.5 and 0.5. With Size 5, each line runs from 4.5 pixels on one side of the
              // centre to 4.5 on the other. Thickness 0 draws nothing.
              float offset = Convert.ToSingle(-Thickness) / 2 + 0.5F;
              for (int k=0; k<Thickness; k++)
              {
                LineSegment2DF lineHorizontal = new LineSegment2DF(
                  new PointF(Convert.ToSingle(point.X - Size + 0.5), point.Y + offset),
                  new PointF(Convert.ToSingle(point.X + Size - 0.5), point.Y + offset));
                LineSegment2DF lineVertical = new LineSegment2DF(
                  new PointF(point.X + offset, Convert.ToSingle(point.Y + Size - 0.5)),
                  new PointF(point.X + offset, Convert.ToSingle(point.Y - Size + 0.5)));

                imageChannel[j].Draw(lineHorizontal, new Gray(col), 1);
                imageChannel[j].Draw(lineVertical, new Gray(col), 1);
                offset = offset + 1;
              }
            }
          }
        }
        // Each channel is smoothed before merging, just as in the other burn steps.
        imageChannel[j] = NoiseAndSmoothImage(imageChannel[j]);

      }

      Mat mergedOutput = new Mat(input.Size, DepthType.Cv8U, input.NumberOfChannels);
      VectorOfMat vectormat = new VectorOfMat();
      foreach (Image<Gray, Byte> channel in imageChannel)
        vectormat.Push(channel.Mat);

      CvInvoke.Merge(vectormat, mergedOutput);
      CvInvoke.Add(mergedOutput, input,mergedOutput);
      return mergedOutput;
    }

    public override string StepName()
    {
      return "Burn point";
    }

    public override Bitmap Icon()
    {
      return Properties.CVDetectStepIcons.blurred_dots;
    }

  }

  /// <summary>
  /// Fills the filtered polygon features with Color and fills their holes with HoleColor.
  /// </summary>
  [System.Runtime.Serialization.DataContract]
  public class CVBurnPolygon : BurnStep
  {
    [System.Runtime.Serialization.DataMember]
    public Color HoleColor { get; set; }

    public CVBurnPolygon() : base(1, 1)
    {
      InputConnectors[0] = new InputConnector(ConnectorBands.Any);
      OutputConnectors[0] = new OutputConnector(this, 0, ConnectorBands.Any);
      Color = Color.White;
      HoleColor = Color.Black;
      Filter = String.Empty;
    }


    public override Mat GetImage(int outputIndex, GridCell cell, BoundingBox bbox, Mat mask = null)
    {
      Mat input = InputConnectors[0].ConnectedOutputConnector.GetImage(cell, bbox, mask);
      FilterEvaluator polygonFilter = new FilterEvaluator(GetFilter(), FilterEvaluator.FilterObjectType.Feature);
      List<BaseFeature> inputFeatures = cell.FilteredFeatures(polygonFilter);
      int width = input.Size.Width;
      int height = input.Size.Height;

      Image<Gray, Byte>[] imageChannels = new Image<Gray, Byte>[input.NumberOfChannels];

      for (int j = 0; j < input.NumberOfChannels; j++)
      {
        byte col = GetColor(j, Color);
        byte colHole = GetColor(j, HoleColor);
        imageChannels[j] = new Image<Gray, Byte>(width, height, new Gray(0));

        foreach (BaseFeature polygonFeature in inputFeatures)
        {
          if (polygonFeature.GetBoundingBox().Overlaps(bbox))
          {
            // Ring index -1 is the outer boundary and 0 and up are the holes. Each ring is filled
            // in turn.
            for (int k = -1; k < polygonFeature.NumberOfHoles(); k++)
            {
              Point[] ps = new Point[polygonFeature.NumberOfVertices(k)];
              for (int i = 0; i < polygonFeature.NumberOfVertices(k); i++)
                ps[i] = VertexToPoint(polygonFeature.GetVertex(i, k), width, height, bbox);

              // Holes are filled after the outer ring, so they overwrite it. The default HoleColor
              // is black, which adds nothing, so the input shows through the holes. Features later
              // in the list overwrite earlier ones.
              if (k == -1)
                imageChannels[j].Draw(ps, new Gray(col), -1);
              else
                imageChannels[j].Draw(ps, new Gray(colHole), -1);
            }
          }
        }
        imageChannels[j] = NoiseAndSmoothImage(imageChannels[j]);
      }

      Mat mergedOutput = new Mat(input.Size, DepthType.Cv8U, input.NumberOfChannels);
      VectorOfMat vectormat = new VectorOfMat();
      foreach (Image<Gray, Byte> channel in imageChannels)
        vectormat.Push(channel.Mat);

      CvInvoke.Merge(vectormat, mergedOutput);
      CvInvoke.Add(mergedOutput, input, mergedOutput);
      return mergedOutput;
    }

    public override string StepName()
    {
      return "Burn polygon";
    }

    public override Bitmap Icon()
    {
      return Properties.CVDetectStepIcons.draw_polygon;
    }
  }

  /// <summary>
  /// Applies a per-channel quadratic tone curve controlled by one XStretch/YStretch/Scale triple
  /// per band.
  /// </summary>
  [System.Runtime.Serialization.DataContract]
  public class CVColorCorrection : CVStep
  {
    [System.Runtime.Serialization.DataMember]
    public float[] XStretch { get; set; }
    [System.Runtime.Serialization.DataMember]
    public float[] YStretch { get; set; }
    [System.Runtime.Serialization.DataMember]
    public float[] Scale { get; set; }

    public CVColorCorrection() : base(1, 1)
    {
      // Each array has four entries, so the input may have at most four channels. The defaults
      // X=Y=128 with Scale 1 give the identity curve.
      XStretch = new float[4];
      YStretch = new float[4];
      Scale = new float[4];

      for (int i = 0; i < 4;i++)
      {
        XStretch[i] = 128.0F;
        YStretch[i] = 128.0F;
        Scale[i] = 1.0F;
      }

      InputConnectors[0] = new InputConnector(ConnectorBands.Any);
      OutputConnectors[0] = new OutputConnector(this, 0, ConnectorBands.Any);
    }


    public override Mat GetImage(int outputIndex, GridCell cell, BoundingBox bbox, Mat mask = null)
    {
      Mat input = InputConnectors[0].ConnectedOutputConnector.GetImage(cell, bbox, mask);
      Mat[] inChannels = input.Split();
      Mat[] outChannels = new Mat[inChannels.Length];
      Mat output = new Mat(input.Size, DepthType.Cv8U, input.NumberOfChannels);

      for (int i = 0; i < inChannels.Length; i++)
      {
        outChannels[i] = new Mat(input.Size, DepthType.Cv8U, 1);

        Mat img = new Mat(input.Size, DepthType.Cv32F, 1);
        Mat img2 = new Mat(input.Size, DepthType.Cv32F, 1);
        // The curve is f(x) = a*x + b*x^2, with b chosen so that f(X) = Y and a chosen so that
        // f(255) = 255; f(0) is always 0. With X=128 and Y=160, b ≈ -0.00197 and a ≈ 1.502, so
        // f(128) ≈ 160 and f(255) = 255. XStretch must lie strictly between 0 and 255, because the
        // denominator is zero at either end.
        float b = (YStretch[i] - XStretch[i]) / (XStretch[i] * XStretch[i] - 255 * XStretch[i]);
        float a = 1 - 255 * b;
        // Scale is applied only after a has been fixed, so a Scale other than 1 changes the
        // quadratic term alone and moves f(255) away from 255.
        b = b * Scale[i];
        inChannels[i].ConvertTo(img, DepthType.Cv32F);
        // a*x has to be computed before Pow squares img in place. Otherwise the linear term would
        // be computed from x^2.
        CvInvoke.Multiply(new ScalarArray(a), img, img2);
        CvInvoke.Pow(img, 2.0, img);
        CvInvoke.Multiply(new ScalarArray(b), img, img);
        CvInvoke.Add(img, img2, img);
        // Converting back to 8-bit rounds the values and clamps them to the range 0 to 255.
        img.ConvertTo(outChannels[i], DepthType.Cv8U);
      }
      CvInvoke.Merge(new VectorOfMat(outChannels), output);
      return output;
    }

    public override string StepName()
    {
      return "Color correction";
    }

    public override Bitmap Icon()
    {
      return Properties.CVDetectStepIcons.color_correction;
    }
  }

  /// <summary>
  /// Computes input1*Alpha + input2*Beta + Gamma per pixel and then applies the mask.
  /// </summary>
  [System.Runtime.Serialization.DataContract]
  public class CVAdd : CVStep
  {
    [System.Runtime.Serialization.DataMember]
    public double Alpha { get; set; }
    [System.Runtime.Serialization.DataMember]
    public double Beta { get; set; }
    [System.Runtime.Serialization.DataMember]
    public double Gamma { get; set; }

    public CVAdd() : base(2, 1)
    {
      InputConnectors[0] = new InputConnector(ConnectorBands.Any);
      InputConnectors[1] = new InputConnector(ConnectorBands.Any);
      OutputConnectors[0] = new OutputConnector(this, 0, ConnectorBands.One);
      Alpha = 1;
      Beta = 1;
      Gamma = 0;
    }

    public override Mat GetImage(int outputIndex, GridCell cell, BoundingBox bbox, Mat mask = null)
    {
      Mat input1 = InputConnectors[0].ConnectedOutputConnector.GetImage(cell, bbox, mask);
      Mat input2 = InputConnectors[1].ConnectedOutputConnector.GetImage(cell, bbox, mask);
      Mat output = new Mat(input1.Size, DepthType.Cv8U, input1.NumberOfChannels);
      // The defaults are Alpha=1, Beta=1 and Gamma=0, giving a plain saturating sum: 200 + 100
      // yields 255.
      CvInvoke.AddWeighted(input1, Alpha, input2, Beta, Gamma, output);
      if (mask != null)
        CvInvoke.Multiply(output, mask, output);
      return output;
    }

    public override string StepName()
    {
      return "Add";
    }

    public override Bitmap Icon()
    {
      return Properties.CVDetectStepIcons.add;
    }
  }

}
