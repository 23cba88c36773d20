/*
 * Defines the image-processing steps of a texture filter graph. Each step declares how many input
 * and output connectors it has and what bands they carry, and GetImage pulls its input images
 * through the output connectors wired to its inputs, so asking an output step for an image
 * evaluates the whole upstream chain for one grid cell and bounding box. The cell, bounding box
 * and optional mask are passed unchanged to every upstream call. Steps combine their inputs with
 * Emgu CV (OpenCV) operations and return a new 8-bit Mat, except CVLimit3 for inputs of up to
 * three channels and the output steps, which return the Mat their input produced. DataContract
 * attributes let a configured graph be serialized and restored.
 */
using EvviRex.Geometry;
using EvviRex.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using EvviRex.scenProc.DataModel.Properties;

namespace EvviRex.scenProc.DataModel.TextureFilter
{
    /// <summary>
    /// The data contract serializer can only restore a CVStep-typed member as a concrete subclass
    /// that is listed here, so every new step class must be added to keep saved graphs loading.
    /// </summary>
    [KnownType(typeof(CVDilate))]
    [KnownType(typeof(CVErode))]
    [KnownType(typeof(CVNDVI))]
    [KnownType(typeof(CVThresholdBinary))]
    [KnownType(typeof(CVThresholdBinaryInverse))]
    [KnownType(typeof(CVBackProject))]
    [KnownType(typeof(CVStd))]
    [KnownType(typeof(CVSplit3))]
    [KnownType(typeof(CVSplit4))]
    [KnownType(typeof(CVInputImage))]
    [KnownType(typeof(CVOutputImage))]
    [KnownType(typeof(CVOutputWatermask))]
    [KnownType(typeof(CVOutputBlendmask))]
    [KnownType(typeof(CVOutputSeason))]
    [KnownType(typeof(CVOutputNight))]
    [KnownType(typeof(CVMin))]
    [KnownType(typeof(CVMax))]
    [KnownType(typeof(CVPassThrough))]
    [KnownType(typeof(CVDivide))]
    [KnownType(typeof(CVAdd))]
    [KnownType(typeof(CVSubtract))]
    [KnownType(typeof(CVColorCorrection))]
    [KnownType(typeof(CVAddWeighted))]
    [KnownType(typeof(CVAddWeighted3))]
    [KnownType(typeof(CVSharpen))]
    [KnownType(typeof(CVEmptyRaster))]
    [KnownType(typeof(CVBurnPolygon))]
    [KnownType(typeof(CVBurnLine))]
    [KnownType(typeof(CVBurnPoint))]
    [KnownType(typeof(CVInvert))]
    [KnownType(typeof(CVNull))]
    [KnownType(typeof(CVScale))]
    [KnownType(typeof(CVLimit3))]
    [KnownType(typeof(CVMultiply))]
    [KnownType(typeof(CVMerge2))]
    [KnownType(typeof(CVMerge3))]
    [KnownType(typeof(CVBlur))]
    [KnownType(typeof(CVNoise))]
    [KnownType(typeof(CVResize))]
    [DataContract()]
    public abstract class CVStep
    {
        /// <summary>
        /// Each step here has at most one output connector and none reads the connector index.
        /// Input steps are evaluated in connector order, and every call on this instance passes the
        /// same cell, bbox and mask upstream.
        /// </summary>
        public abstract Emgu.CV.Mat GetImage(int connectorIndex, GridCell cell, BoundingBox bbox, Emgu.CV.Mat mask = null);
        public abstract string StepName();
        public abstract Bitmap Icon();

        /// <summary>
        /// The connector arrays are sized here but their slots stay null, so each subclass
        /// constructor must fill every input and output slot before Validate or GetImage runs.
        /// Position starts at (-1, -1).
        /// </summary>
        public CVStep(int numInput, int numOutput)
        {
            NumberOfInputConnectors = numInput;
            NumberOfOutputConnectors = numOutput;
            InputConnectors = new InputConnector[numInput];
            OutputConnectors = new OutputConnector[numOutput];
            Position = new Point(-1, -1);
        }

        [DataMember()]
        public String Name { get; set; }

        /// <summary>
        /// Validate loops up to this count rather than the array length, so it must not be larger
        /// than InputConnectors.Length after deserialization.
        /// </summary>
        [DataMember()]
        [Browsable(false)]
        public int NumberOfInputConnectors { get; set; }

        [DataMember()]
        [Browsable(false)]
        public int NumberOfOutputConnectors { get; set; }

        [DataMember()]
        [Browsable(false)]
        public InputConnector[] InputConnectors { get; set; }

        [DataMember()]
        [Browsable(false)]
        public OutputConnector[] OutputConnectors { get; set; }

        [DataMember()]
        [Browsable(false)]
        public Point Position { get; set; }



        /// <summary>
        /// A step is valid only if it is not deprecated and every input connector reports valid.
        /// Output connectors are not checked, and a step with zero inputs is valid unless
        /// deprecated.
        /// </summary>
        public bool Validate()
        {

            if (Deprecated())
            {
                return false;
            }


            for (int i = 0; i < NumberOfInputConnectors; i++)
            {
                if (InputConnectors[i].Validate() == false)
                {
                    return false;
                }
            }

            return true;
        }

   

        /// <summary>
        /// Subclasses override this to return true, which makes Validate fail for that step
        /// whatever its connections are.
        /// </summary>
        public virtual bool Deprecated()
        {
            return false;
        }

        /// <summary>
        /// Lists and other places that turn the step into text show its display name.
        /// </summary>
        public override string ToString()
        {
            return StepName();
        }

    }



    /// <summary>
    /// Divides two single-band images pixel by pixel and produces one band.
    /// </summary>
    [DataContract()]
    public class CVDivide : CVStep
    {
        [DataMember]
        public double Scaling { get; set; }

        public CVDivide()
            : base(2, 1)
        {
            // Scaling multiplies the quotient before it is stored, so with 32 an input of a=64,
            // b=128 gives 32*64/128 = 16.
            Scaling = 32;
            InputConnectors[0] = new InputConnector(ConnectorBands.One);
            InputConnectors[1] = new InputConnector(ConnectorBands.One);
            OutputConnectors[0] = new OutputConnector(this, 0, ConnectorBands.One);
        }

        public override Emgu.CV.Mat GetImage(int outputIndex, GridCell cell, BoundingBox bbox, Emgu.CV.Mat mask = null)
        {

            Emgu.CV.Mat a = InputConnectors[0].ConnectedOutputConnector.GetImage(cell, bbox, mask);
            Emgu.CV.Mat b = InputConnectors[1].ConnectedOutputConnector.GetImage(cell, bbox, mask);
            Emgu.CV.Mat c = new Emgu.CV.Mat(a.Size, Emgu.CV.CvEnum.DepthType.Cv8U, a.NumberOfChannels);

            // OpenCV computes Scaling*a/b and saturates to 0..255, for example 32*200/10 = 640
            // becomes 255. Integer division by zero gives 0. The -1 keeps the depth of the first
            // input.
            Emgu.CV.CvInvoke.Divide(a, b, c, Scaling, -1);

            // Multiplying by the mask clears pixels where the mask is 0. Other mask values scale
            // the result and saturate at 255.
            if (mask != null)
            {
                // See: http://www.emgu.com/wiki/index.php/Background_Removal_in_CSharp
                Emgu.CV.CvInvoke.Multiply(c, mask, c, 1, -1);
            }

            return c;
        }


        public override string StepName()
        {
            return "Divide";
        }

        public override Bitmap Icon()
        {
            return CVDetectStepIcons.divide;
        }

    }



    /// <summary>
    /// Produces a constant image. The input is only read for its size, and the mask is not applied.
    /// </summary>
    [DataContract()]
    public class CVEmptyRaster : CVStep
    {
        /// <summary>
        /// The output channel count is independent of the input's channel count.
        /// </summary>
        [DataMember()]
        public int NumberOfChannels { get; set; }


        [DataMember()]
        public byte Value { get; set; }


        /// <summary>
        /// Scale sets the output size relative to the input, for example a 256x256 input with Scale
        /// 0.5 gives 128x128.
        /// </summary>
        [DataMember()]
        public double Scale { get; set; }

        public CVEmptyRaster()
            : base(1, 1)
        {
            InputConnectors[0] = new InputConnector(ConnectorBands.Any);

            OutputConnectors[0] = new OutputConnector(this, 0, ConnectorBands.Any);
            Value = 0;
            NumberOfChannels = 3;

            Scale = 1;


        }

        public override Emgu.CV.Mat GetImage(int outputIndex, GridCell cell, BoundingBox bbox, Emgu.CV.Mat mask = null)
        {

            Emgu.CV.Mat a = InputConnectors[0].ConnectedOutputConnector.GetImage(cell, bbox, mask);
            // The Mat constructor takes rows (height) before columns (width). Convert.ToInt32
            // rounds halves to even, so a width of 5 with Scale 0.5 gives 2.5, which becomes 2.
            Emgu.CV.Mat c = new Emgu.CV.Mat(Convert.ToInt32(a.Size.Height * Scale), Convert.ToInt32( a.Size.Width * Scale), Emgu.CV.CvEnum.DepthType.Cv8U, NumberOfChannels);

            // A null mask means every pixel is written.
            c.SetTo(new Emgu.CV.ScalarArray((double)Value), null);

            return c;
        }

        public override string StepName()
        {
            return "Empty raster";
        }

        public override Bitmap Icon()
        {
            return CVDetectStepIcons.empty;
        }
    }



    /// <summary>
    /// Inverts 8-bit values around 255.
    /// </summary>
    [DataContract()]
    public class CVInvert : CVStep
    {

        public CVInvert()
            : base(1, 1)
        {
            InputConnectors[0] = new InputConnector(ConnectorBands.Any);

            OutputConnectors[0] = new OutputConnector(this, 0, ConnectorBands.Any);
        }

        public override Emgu.CV.Mat GetImage(int outputIndex, GridCell cell, BoundingBox bbox, Emgu.CV.Mat mask = null)
        {

            Emgu.CV.Mat a = InputConnectors[0].ConnectedOutputConnector.GetImage(cell, bbox, mask);

            Emgu.CV.Mat c = new Emgu.CV.Mat(a.Size, Emgu.CV.CvEnum.DepthType.Cv8U, a.NumberOfChannels);

            // Subtracting from the scalar 255 maps a single-band value of 0 to 255 and 200 to 55.
            Emgu.CV.CvInvoke.Subtract(new Emgu.CV.ScalarArray(255.0), a, c);


            return c;
        }

        public override string StepName()
        {
            return "Invert";
        }

        public override Bitmap Icon()
        {
            return CVDetectStepIcons.invert;
        }
    }

    /// <summary>
    /// Reduces an image to at most three channels.
    /// </summary>
    [DataContract()]
    public class CVLimit3 : CVStep
    {

        public CVLimit3()
            : base(1, 1)
        {
            InputConnectors[0] = new InputConnector(ConnectorBands.Any);

            OutputConnectors[0] = new OutputConnector(this, 0, ConnectorBands.Any);
        }

        public override Emgu.CV.Mat GetImage(int outputIndex, GridCell cell, BoundingBox bbox, Emgu.CV.Mat mask = null)
        {

            Emgu.CV.Mat a = InputConnectors[0].ConnectedOutputConnector.GetImage(cell, bbox, mask);

            // Only the first three channels are kept, in order, so a 4-channel RGBA input loses
            // its alpha channel.
            if (a.NumberOfChannels > 3)
            {
                // Tasseled cap contains 6 layers after which we only want 3
                Emgu.CV.Mat[] layers = a.Split();
                Emgu.CV.Mat c = new Emgu.CV.Mat(a.Size, Emgu.CV.CvEnum.DepthType.Cv8U, 3);

                Emgu.CV.CvInvoke.Merge(new Emgu.CV.Util.VectorOfMat(new Emgu.CV.Mat[] { layers[0], layers[1], layers[2] }), c);

                return c;
            }

            // With three or fewer channels, the upstream Mat object itself is returned, not a
            // copy.
            return a;
        }



        public override string StepName()
        {
            return "Limit to 3 bands";
        }

        public override Bitmap Icon()
        {
            return CVDetectStepIcons.limit3;
        }
    }




    /// <summary>
    /// Takes the per-pixel maximum of two images.
    /// </summary>
    public class CVMax : CVStep
    {

        public CVMax()
            : base(2, 1)
        {
            InputConnectors[0] = new InputConnector(ConnectorBands.Any);
            InputConnectors[1] = new InputConnector(ConnectorBands.Any);

            OutputConnectors[0] = new OutputConnector(this, 0, ConnectorBands.One);
        }

        public override Emgu.CV.Mat GetImage(int outputIndex, GridCell cell, BoundingBox bbox, Emgu.CV.Mat mask = null)
        {

            Emgu.CV.Mat a = InputConnectors[0].ConnectedOutputConnector.GetImage(cell, bbox, mask);
            Emgu.CV.Mat b = InputConnectors[1].ConnectedOutputConnector.GetImage(cell, bbox, mask);

            // The output takes its size and channel count from the first input. OpenCV's Max needs
            // both inputs to match in size and type.
            Emgu.CV.Mat c = new Emgu.CV.Mat(a.Size, Emgu.CV.CvEnum.DepthType.Cv8U, a.NumberOfChannels);

            Emgu.CV.CvInvoke.Max(a, b, c);

            return c;

        }



        public override string StepName()
        {
            return "Max value";
        }

        public override Bitmap Icon()
        {
            return CVDetectStepIcons.max;
        }
    }





    /// <summary>
    /// Builds a color histogram from sample images stored on disk and back-projects the input
    /// through it. The result is a single-band image whose pixel values count how often that
    /// pixel's color occurred in the samples.
    /// </summary>
    [DataContract()]
    public class CVBackProject : CVStep
    {
        /// <summary>
        /// Only file names are stored and serialized. The files themselves live in the
        /// BackProjectSamples folder under the "textureFilter" temp folder, and GetSampleImages
        /// rebuilds the full paths from that folder.
        /// </summary>
        [DataMember()]
        public List<String> SampleImages;

        [DataMember()]
        public int BinSize { get; set; }

        [DataMember()]
        public int NumberOfBands { get; set; }

        public CVBackProject()
            : base(1, 1)
        {
            SampleImages = new List<string>();
            // BinSize is the number of bins per channel, so 16 bins over a 0..255 range gives each
            // bin a width of about 16 values.
            BinSize = 16;
            NumberOfBands = 4; // 3 = RGB; 4 = RGBA
            InputConnectors[0] = new InputConnector(ConnectorBands.Any);

            OutputConnectors[0] = new OutputConnector(this, 0, ConnectorBands.One);
        }
        /// <summary>
        /// Copies the file into the samples folder under its bare file name and overwrites any file
        /// with the same name. Adding two files with the same name therefore leaves two list
        /// entries that point to one file.
        /// </summary>
        public void AddSampleImage(string path)
        {
            string newname = Path.GetFileName(path);
            SampleImages.Add(newname);

            string destination = String.Format("{0}\\BackProjectSamples\\{1}", TempFolder.TempFolderPath("textureFilter"), newname);

            System.IO.File.Copy(path, destination, true);
        }

        /// <summary>
        /// An index out of range throws before anything is deleted. Deleting by file name also
        /// removes the file used by any other entry with the same name.
        /// </summary>
        public void RemoveSampleImage(int index)
        {
            string path = SampleImages[index];
            System.IO.File.Delete(String.Format("{0}\\BackProjectSamples\\{1}", TempFolder.TempFolderPath("textureFilter"), path));

            SampleImages.RemoveAt(index);
        }




        /// <summary>
        /// The paths are rebuilt on each call from the current temp folder, and the read-only
        /// wrapper stops callers from changing the list through it.
        /// </summary>
        public System.Collections.Generic.IList<String> GetSampleImages()
        {
            List<string> paths = new List<string>();
            foreach (string f in SampleImages)
            {
                string path = String.Format("{0}\\BackProjectSamples\\{1}", TempFolder.TempFolderPath("textureFilter"), f);

                paths.Add(path);
            }


            return paths.AsReadOnly();
        }

        public override Emgu.CV.Mat GetImage(int outputIndex, GridCell cell, BoundingBox bbox, Emgu.CV.Mat mask = null)
        {

            Emgu.CV.Mat a = InputConnectors[0].ConnectedOutputConnector.GetImage(cell, bbox, mask);
            Emgu.CV.Mat d = new Emgu.CV.Mat(a.Size, Emgu.CV.CvEnum.DepthType.Cv8U, 1);



            // Four channels with BinSize 16 give a 16^4 = 65536-bin histogram. Three channels give
            // 4096 bins.
            Int32[] channels = new int[] { 0, 1, 2, 3 };
            Int32[] histSize = new int[] { BinSize, BinSize, BinSize, BinSize };
            float[] range = { 0, 255, 0, 255, 0, 255, 0, 255 };

            // A 3-channel input switches to three channels even when NumberOfBands is 4. In that
            // case only the R, G and B channels of the RGBA samples are counted.
            if (NumberOfBands==3 || a.NumberOfChannels==3)
            {
                channels = new int[] { 0, 1, 2 };
                histSize = new int[] { BinSize, BinSize, BinSize };
                range = new float[] { 0, 255, 0, 255, 0, 255 };
            }

            Emgu.CV.Mat hist = new Emgu.CV.Mat();
            bool accumulate = false;

            foreach (string spath in this.GetSampleImages())
            {
                Emgu.CV.Util.VectorOfMat spatharr = new Emgu.CV.Util.VectorOfMat();

                // The band check runs inside the loop, so an unsupported NumberOfBands throws only
                // when at least one sample exists.
                if (NumberOfBands==3)
                {
                    Emgu.CV.Image<Emgu.CV.Structure.Rgb, Byte> s = new Emgu.CV.Image<Emgu.CV.Structure.Rgb, byte>(spath);
                    spatharr.Push(s.Mat);
                } else if (NumberOfBands==4)
                {
                    Emgu.CV.Image<Emgu.CV.Structure.Rgba, Byte> s = new Emgu.CV.Image<Emgu.CV.Structure.Rgba, byte>(spath);
                    spatharr.Push(s.Mat);
                } else
                {
                    throw (new Exception("Number of bands not supported " + NumberOfBands));
                }

                

                // The last argument is accumulate, false for the first sample so the histogram is
                // cleared, then true so each later sample image adds its counts to the same
                // histogram instead of replacing it. The order of the samples does not change the
                // result.
                Emgu.CV.CvInvoke.CalcHist(spatharr, channels, null, hist, histSize, range, accumulate);
                accumulate = true;
            }


            // With no samples the histogram was never filled, so back projection is skipped and d
            // is returned as allocated, apart from the mask multiply.
            if (this.SampleImages.Count > 0)
            {
                // Each input pixel gets the count of its histogram bin times 1. For example, a
                // color bin hit by 40 sample pixels gives 40, and counts of 255 or more saturate
                // at 255 in the 8-bit result.
                Emgu.CV.CvInvoke.CalcBackProject(new Emgu.CV.Util.VectorOfMat(a), channels, hist, d, range, 1);
            }

            if (mask != null)
            {
                // See: http://www.emgu.com/wiki/index.php/Background_Removal_in_CSharp
                Emgu.CV.CvInvoke.Multiply(d, mask, d, 1, -1);
            }

            return d;

        }



        public override string StepName()
        {
            return "Back Project";
        }

        public override Bitmap Icon()
        {
            return CVDetectStepIcons.projector_128;
        }
    }

    /// <summary>
    /// Stacks the channels of two images into one image, with input 0's channels first.
    /// </summary>
    [DataContract()]
    public class CVMerge2 : CVStep
    {

        public CVMerge2()
            : base(2, 1)
        {
            InputConnectors[0] = new InputConnector(ConnectorBands.Any);
            InputConnectors[1] = new InputConnector(ConnectorBands.Any);

            OutputConnectors[0] = new OutputConnector(this, 0, ConnectorBands.Any);
        }

        public override Emgu.CV.Mat GetImage(int outputIndex, GridCell cell, BoundingBox bbox, Emgu.CV.Mat mask = null)
        {

            Emgu.CV.Util.VectorOfMat vec = new Emgu.CV.Util.VectorOfMat(new Emgu.CV.Mat[] {
                InputConnectors[0].ConnectedOutputConnector.GetImage(cell, bbox, mask),
                InputConnectors[1].ConnectedOutputConnector.GetImage(cell, bbox, mask)
            });

            // The channel count is the sum of both inputs, so a 1-band and a 3-band input make 4
            // bands. Merge needs both inputs to have the same size and depth.
            Emgu.CV.Mat d = new Emgu.CV.Mat(vec[0].Size, Emgu.CV.CvEnum.DepthType.Cv8U, vec[0].NumberOfChannels + vec[1].NumberOfChannels);

            Emgu.CV.CvInvoke.Merge(vec, d);

            return d;
        }

        public override string StepName()
        {
            return "Merge 2 images";
        }

        public override Bitmap Icon()
        {
            return CVDetectStepIcons._3layer;
        }


    }


    /// <summary>
    /// Stacks the channels of three images in connector order, for example three single bands
    /// become one 3-band image.
    /// </summary>
    [DataContract()]
    public class CVMerge3 : CVStep
    {

        public CVMerge3()
            : base(3, 1)
        {
            InputConnectors[0] = new InputConnector(ConnectorBands.Any);
            InputConnectors[1] = new InputConnector(ConnectorBands.Any);
            InputConnectors[2] = new InputConnector(ConnectorBands.Any);

            OutputConnectors[0] = new OutputConnector(this, 0, ConnectorBands.Any);
        }

        public override Emgu.CV.Mat GetImage(int outputIndex, GridCell cell, BoundingBox bbox, Emgu.CV.Mat mask = null)
        {

            Emgu.CV.Util.VectorOfMat vec = new Emgu.CV.Util.VectorOfMat(new Emgu.CV.Mat[] {
                InputConnectors[0].ConnectedOutputConnector.GetImage(cell, bbox, mask),
                InputConnectors[1].ConnectedOutputConnector.GetImage(cell, bbox, mask),
                InputConnectors[2].ConnectedOutputConnector.GetImage(cell, bbox, mask)
            });

            // All three inputs must share size and depth, and the output uses the size of the
            // first.
            Emgu.CV.Mat d = new Emgu.CV.Mat(vec[0].Size, Emgu.CV.CvEnum.DepthType.Cv8U, vec[0].NumberOfChannels + vec[1].NumberOfChannels + vec[2].NumberOfChannels);

            Emgu.CV.CvInvoke.Merge(vec, d);

            return d;
        }

        public override string StepName()
        {
            return "Merge 3 images";
        }

        public override Bitmap Icon()
        {
            return CVDetectStepIcons._3layer;
        }


    }



    /// <summary>
    /// Multiplies two single-band images and divides by Scale.
    /// </summary>
    [DataContract()]
    public class CVMultiply : CVStep
    {
        [DataMember]
        public double Scale { get; set; }

        public CVMultiply()
            : base(2, 1)
        {
            InputConnectors[0] = new InputConnector(ConnectorBands.One);
            InputConnectors[1] = new InputConnector(ConnectorBands.One);

            OutputConnectors[0] = new OutputConnector(this, 0, ConnectorBands.One);
            // With 255, the inputs act as fractions of 1. For example, 128*128/255 = 64.25 is
            // stored as 64, and 255*255/255 stays 255.
            Scale = 255;
        }

        public override Emgu.CV.Mat GetImage(int outputIndex, GridCell cell, BoundingBox bbox, Emgu.CV.Mat mask = null)
        {

            Emgu.CV.Mat a = InputConnectors[0].ConnectedOutputConnector.GetImage(cell, bbox, mask);
            Emgu.CV.Mat b = InputConnectors[1].ConnectedOutputConnector.GetImage(cell, bbox, mask);
            Emgu.CV.Mat e = new Emgu.CV.Mat(a.Size, Emgu.CV.CvEnum.DepthType.Cv8U, 1);

            Emgu.CV.CvInvoke.Multiply(a, b, e, 1.0 / Scale);

            if (mask != null)
            {
                // See: http://www.emgu.com/wiki/index.php/Background_Removal_in_CSharp
                Emgu.CV.CvInvoke.Multiply(e, mask, e, 1, -1);
            }

            return e;
        }



        public override string StepName()
        {
            return "Multiply";
        }

        public override Bitmap Icon()
        {
            return CVDetectStepIcons.multiply;
        }
    }


    /// <summary>
    /// Adds Gaussian noise with the configured mean and standard deviation to every pixel.
    /// </summary>
    public class CVNoise : CVStep
    {
        [DataMember()]
        public double Mean { get; set; }

        [DataMember()]
        public double StandardDeviation { get; set; }

        public CVNoise()
            : base(1, 1)
        {
            InputConnectors[0] = new InputConnector(ConnectorBands.Any);

            OutputConnectors[0] = new OutputConnector(this, 0, ConnectorBands.Any);
            Mean = 0;
            StandardDeviation = 20;
        }

        public override Emgu.CV.Mat GetImage(int outputIndex, GridCell cell, BoundingBox bbox, Emgu.CV.Mat mask = null)
        {

            Emgu.CV.Mat a = InputConnectors[0].ConnectedOutputConnector.GetImage(cell, bbox, mask);
            Emgu.CV.Mat c = new Emgu.CV.Mat(a.Size, Emgu.CV.CvEnum.DepthType.Cv8U, a.NumberOfChannels);
            // The noise is drawn into a signed 16-bit image so that negative samples survive until
            // they are added.
            Emgu.CV.Mat ntmp = new Emgu.CV.Mat(a.Size, Emgu.CV.CvEnum.DepthType.Cv16S, a.NumberOfChannels);
            // Convert the sourceimage into a signed 16bit representation to be able to add negative noise
            Emgu.CV.Mat atmp = new Emgu.CV.Mat(a.Size, Emgu.CV.CvEnum.DepthType.Cv16S, a.NumberOfChannels);

            // Fill noisetemp with noise
            Emgu.CV.CvInvoke.Randn(ntmp, new Emgu.CV.ScalarArray(Mean), new Emgu.CV.ScalarArray(StandardDeviation));

            // The input is widened to the same signed type, because OpenCV needs matching types to
            // add the two images.
            a.ConvertTo(atmp, Emgu.CV.CvEnum.DepthType.Cv16S);

            // Weights of 1 and 1 with offset 0 make this a plain sum. Values outside 0..255 are
            // clamped only by the final conversion, for example 10 - 25 = -15 becomes 0 and 250 +
            // 12 = 262 becomes 255.
            Emgu.CV.CvInvoke.AddWeighted(atmp, 1, ntmp, 1, 0, atmp);
            atmp.ConvertTo(c, Emgu.CV.CvEnum.DepthType.Cv8U);


            if (mask != null)
            {
                // See: http://www.emgu.com/wiki/index.php/Background_Removal_in_CSharp
                Emgu.CV.CvInvoke.Multiply(c, mask, c, 1, -1);
            }

            return c;

        }



        public override string StepName()
        {
            return "Noise";
        }

        public override Bitmap Icon()
        {
            return CVDetectStepIcons.noise;
        }

    }






    /// <summary>
    /// A sink step with no output connectors. It returns its input image unchanged and passes the
    /// mask through.
    /// </summary>
    [DataContract()]
    public class CVOutputBlendmask : CVStep
    {

        public CVOutputBlendmask()
            : base(1, 0)
        {
            InputConnectors[0] = new InputConnector(ConnectorBands.Any);
        }

        public override Emgu.CV.Mat GetImage(int outputIndex, GridCell cell, BoundingBox bbox, Emgu.CV.Mat mask = null)
        {
            return InputConnectors[0].ConnectedOutputConnector.GetImage(cell, bbox, mask);

        }

        public override string StepName()
        {
            return "Output blendmask";
        }

        public override Bitmap Icon()
        {
            return CVDetectStepIcons.blend;
        }
    }


    /// <summary>
    /// Like the other output steps, it has one input and no outputs, and GetImage forwards the
    /// upstream image as is.
    /// </summary>
    [DataContract()]
    public class CVOutputNight : CVStep
    {

        public CVOutputNight()
            : base(1, 0)
        {
            InputConnectors[0] = new InputConnector(ConnectorBands.Any);
        }

        public override Emgu.CV.Mat GetImage(int outputIndex, GridCell cell, BoundingBox bbox, Emgu.CV.Mat mask = null)
        {
            return InputConnectors[0].ConnectedOutputConnector.GetImage(cell, bbox, mask);

        }

        public override string StepName()
        {
            return "Output night";
        }

        public override Bitmap Icon()
        {
            return CVDetectStepIcons.night;
        }
    }


    /// <summary>
    /// Resizes the input by one factor on both axes using the chosen interpolation.
    /// </summary>
    public class CVResize : CVStep
    {
        public double Factor { get; set; }
        public Emgu.CV.CvEnum.Inter Interpolation { get; set; }

        public CVResize()
            : base(1, 1)
        {
            InputConnectors[0] = new InputConnector(ConnectorBands.Any);


            OutputConnectors[0] = new OutputConnector(this, 0, ConnectorBands.One);
            Factor = 1.0;

            Interpolation = Emgu.CV.CvEnum.Inter.Cubic;
        }

        public override Emgu.CV.Mat GetImage(int outputIndex, GridCell cell, BoundingBox bbox, Emgu.CV.Mat mask = null)
        {


            Emgu.CV.Mat a = InputConnectors[0].ConnectedOutputConnector.GetImage(cell, bbox, mask);
            Size s = a.Size;
            // Convert.ToInt32 rounds each side, for example 512 * 0.5 = 256 and 100 * 0.333 =
            // 33.3, which becomes 33. A factor that rounds a side to 0 leaves Resize without a
            // usable size, and OpenCV rejects that.
            s.Width = Convert.ToInt32(s.Width * Factor);
            s.Height = Convert.ToInt32(s.Height * Factor);
            Emgu.CV.Mat c = new Emgu.CV.Mat(s, Emgu.CV.CvEnum.DepthType.Cv8U, a.NumberOfChannels);

            // Because an explicit size is passed, the zero scale factors are ignored.
            Emgu.CV.CvInvoke.Resize(a, c, s, 0, 0, Interpolation);

            return c;
        }



        public override string StepName()
        {
            return "Resize";
        }

        public override Bitmap Icon()
        {
            return CVDetectStepIcons.resize;
        }
    }






    /// <summary>
    /// Applies value*Scale + Offset to every pixel.
    /// </summary>
    [DataContract()]
    public class CVScale : CVStep
    {
        [DataMember()]
        public double Scale { get; set; }

        [DataMember()]
        public double Offset { get; set; }


        public CVScale()
            : base(1, 1)
        {
            InputConnectors[0] = new InputConnector(ConnectorBands.Any);


            OutputConnectors[0] = new OutputConnector(this, 0, ConnectorBands.Any);
            Scale = 1.0;
            Offset = 0.0;
        }

        public override Emgu.CV.Mat GetImage(int outputIndex, GridCell cell, BoundingBox bbox, Emgu.CV.Mat mask = null)
        {


            Emgu.CV.Mat a = InputConnectors[0].ConnectedOutputConnector.GetImage(cell, bbox, mask);
            Emgu.CV.Mat c = new Emgu.CV.Mat(a.Size, Emgu.CV.CvEnum.DepthType.Cv8U, a.NumberOfChannels);


            // A 32-bit float copy keeps intermediate results that go past 255 or below 0 from
            // wrapping or clipping between the multiply and the add.
            Emgu.CV.Mat tmp = new Emgu.CV.Mat(a.Size, Emgu.CV.CvEnum.DepthType.Cv32F, a.NumberOfChannels);



            a.ConvertTo(tmp, Emgu.CV.CvEnum.DepthType.Cv32F);

            Emgu.CV.CvInvoke.Multiply(tmp, new Emgu.CV.ScalarArray(Scale), tmp);
            Emgu.CV.CvInvoke.Add(tmp, new Emgu.CV.ScalarArray(Offset), tmp);



            // The conversion back rounds and saturates. For example, with Scale 1.5 and Offset 10,
            // 100 becomes 160, 200 becomes 310 and then 255, and negative results become 0.
            tmp.ConvertTo(c, Emgu.CV.CvEnum.DepthType.Cv8U);


            return c;
        }

        public override string StepName()
        {
            return "Scale";
        }

        public override Bitmap Icon()
        {
            return CVDetectStepIcons.scale;
        }
    }


    /// <summary>
    /// An output step that returns the image produced upstream for the requested cell unchanged.
    /// </summary>
    [DataContract()]
    public class CVOutputSeason : CVStep
    {

        public CVOutputSeason()
            : base(1, 0)
        {
            InputConnectors[0] = new InputConnector(ConnectorBands.Any);
        }

        public override Emgu.CV.Mat GetImage(int outputIndex, GridCell cell, BoundingBox bbox, Emgu.CV.Mat mask = null)
        {
            return InputConnectors[0].ConnectedOutputConnector.GetImage(cell, bbox, mask);

        }

        public override string StepName()
        {
            return "Output season";
        }

        public override Bitmap Icon()
        {
            return CVDetectStepIcons.seasons;
        }
    }


    /// <summary>
    /// Forwards its single input's image unchanged. Having no output connectors makes this step an
    /// end point of the graph.
    /// </summary>
    [DataContract()]
    public class CVOutputWatermask : CVStep
    {

        public CVOutputWatermask()
            : base(1, 0)
        {
            InputConnectors[0] = new InputConnector(ConnectorBands.Any);
        }

        public override Emgu.CV.Mat GetImage(int outputIndex, GridCell cell, BoundingBox bbox, Emgu.CV.Mat mask = null)
        {
            return InputConnectors[0].ConnectedOutputConnector.GetImage(cell, bbox, mask);

        }

        public override string StepName()
        {
            return "Output watermask";
        }

        public override Bitmap Icon()
        {
            return CVDetectStepIcons.water;
        }
    }
}
