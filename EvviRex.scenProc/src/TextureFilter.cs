/*
 * Holds the settings shared by texture filters, the two passes that turn a raw detection mask into
 * features, and saving and loading a filter as a binary file. A derived filter's AppyToImage
 * yields an image in which detected pixels are red; RemoveSmallPixels keeps only red pixels whose
 * whole diamond-shaped neighbourhood is red, and AddBorder then stamps a square of red around each
 * survivor. Save writes the object with BinaryFormatter, and Load reads it back through a binder
 * that rejects any type outside the allowed set before it is created.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading.Tasks;
using EvviRex.TextureObject;
using System.ComponentModel;

namespace EvviRex.scenProc
{
    /// <summary>
    /// Filter to apply for a texture. Derived classes determine which pixels should be counted as tree pixels.
    /// </summary>
    [Serializable]
    public abstract class TextureFilter
    {
        /// <summary>
        /// Takes the source texture and returns a mask in which detected pixels are opaque red, the
        /// form RemoveSmallPixels and AddBorder expect.
        /// </summary>
        public abstract TextureImage AppyToImage(TextureImage tex);

        [Description("The size in pixels of the buffer that will be added around successfully detected pixels.")]
        public int BufferSize { get; set; }

        /// <summary>
        /// Also the radius of the diamond checked by RemoveSmallPixels, so raising it removes
        /// larger features and costs more work per detected pixel.
        /// </summary>
        [Description("The minimum size in pixels of a feature to be detected. Smaller features will be dropped.")]
        public int MinimalFeatureSize { get; set; }

        [Description("The size in pixels used to sample for the histogram values. The bigger the size, the more neighbouring pixels will be included.")]
        public int SampleSize { get; set; }

        [Description("The detection mode to use, either polygon or point.")]
        public DetectionMode DetectionMode { get; set; }

        [Description("The distance in pixels between the points generated in point detection mode.")]
        public int PointDistance { get; set; }

        [Description("The random variation in the point position used in point detection mode. The value given is the maximum variation in pixels.")]
        public double PointDistanceVariation { get; set; }

        [Description("The minimum value in the R channel for pixels that are still included.")]
        public double MinimumR { get; set; }

        [Description("The minimum value in the G channel for pixels that are still included.")]
        public double MinimumG { get; set; }

        [Description("The minimum value in the B channel for pixels that are still included.")]
        public double MinimumB { get; set; }

        [Description("The minimum value in the A/NIR channel for pixels that are still included.")]
        public double MinimumA { get; set; }

        [Description("The maximum value in the R channel for pixels that are still included.")]
        public double MaximumR { get; set; }

        [Description("The maximum value in the G channel for pixels that are still included.")]
        public double MaximumG { get; set; }

        [Description("The maximum value in the B channel for pixels that are still included.")]
        public double MaximumB { get; set; }

        [Description("The maximum value in the A/NIR channel for pixels that are still included.")]
        public double MaximumA { get; set; }

        /// <summary>
        /// Hidden from the property grid but still serialized with the filter, so a list of strings
        /// has to pass the load binder.
        /// </summary>
        [Browsable(false)]
        public List<string> TestImages { get; set; }

        public TextureFilter()
        {
            this.BufferSize = 8;
            this.MinimalFeatureSize = 4;
            this.SampleSize = 4;
            this.DetectionMode = EvviRex.scenProc.DetectionMode.Polygon;
            this.PointDistance = 20;
            this.PointDistanceVariation = 0;

            // Ranges of 0 to 255 leave the derived filters' channel tests open across that whole
            // span by default.
            this.MinimumR = 0;
            this.MinimumG = 0;
            this.MinimumB = 0;
            this.MinimumA = 0;
            this.MaximumR = 255;
            this.MaximumG = 255;
            this.MaximumB = 255;
            this.MaximumA = 255;
            this.TestImages = new List<string>();
        }

        /// <summary>
        /// Get rid of small features that are not representing trees. Only pixels whose whole neighbourhood within the
        /// minimal feature size has been detected are kept, so features smaller than that size disappear.
        /// </summary>
        internal TextureImage RemoveSmallPixels(TextureImage texIn)
        {
            TextureImage texOut = new TextureImage(texIn.Size.Width, texIn.Size.Height);
            Parallel.For(0, texIn.Size.Height, i =>
            {
                for (int j = 0; j < texIn.Size.Width; j++)
                {
                    Pixel p = texIn.GetPixel(i, j);
                    // Only pixels with R 255, G 0 and B 0 count as detections here; alpha is
                    // ignored.
                    if (p.r == 255 && p.g == 0 && p.b == 0)
                    {
                        bool remove = true;
                        // The diamond holds every offset with |dx|+|dy| at most
                        // MinimalFeatureSize; for the default 4 that is 41 pixels, all of which
                        // must be red. The && remove conditions end both loops at the first
                        // neighbour that fails.
                        for (int dx = -this.MinimalFeatureSize; dx <= this.MinimalFeatureSize && remove; dx++)
                        {
                            for (int dy = -this.MinimalFeatureSize; dy <= this.MinimalFeatureSize && remove; dy++)
                            {
                                if (Math.Abs(dx) + Math.Abs(dy) <= this.MinimalFeatureSize)
                                {
                                    Pixel p2 = texIn.GetPixel(i + dx, j + dy);
                                    // Neighbours are tested on R alone, so any pixel with R 255
                                    // counts as detected whatever its G and B.
                                    if (p2.r != 255)
                                    {
                                        remove = false;
                                    }
                                }
                            }
                        }
                        // remove stays true only when every neighbour in the diamond was detected,
                        // and only then is the pixel copied to the output.
                        if (remove)
                        {
                            texOut.SetPixel(i, j, 255, 0, 0, 255);
                        }
                    }
                }
            });
            return texOut;
        }

        /// <summary>
        /// Adds a border of a fixed size around found pixels.
        /// </summary>
        internal TextureImage AddBorder(TextureImage texIn)
        {
            // The output starts fresh, so only pixels inside a stamped square are set and all
            // others keep the new image's initial value.
            TextureImage texOut = new TextureImage(texIn.Size.Width, texIn.Size.Height);
            Parallel.For(0, texIn.Size.Height, i =>
            {
                for (int j = 0; j < texIn.Size.Width; j++)
                {
                    Pixel p = texIn.GetPixel(i, j);
                    if (p.r == 255 && p.g == 0 && p.b == 0)
                    {
                        // With the default BufferSize of 8 each detected pixel stamps a 17 by 17
                        // square of 289 pixels centred on it; overlapping squares just write the
                        // same value again.
                        for (int dx = -this.BufferSize; dx <= this.BufferSize; dx++)
                        {
                            for (int dy = -this.BufferSize; dy <= this.BufferSize; dy++)
                            {
                                texOut.SetPixel(i + dx, j + dy, 255, 0, 0, 255);
                            }
                        }
                    }
                }
            });
            return texOut;
        }

        /// <summary>
        /// Save the current filters to a file for later use.
        /// </summary>
        public void Save(string filename)
        {
            // BinaryFormatter records the runtime type, so a derived filter's own fields, such as
            // HistogramFilter's lists, are written as well.
            FileStream fs = File.Create(filename);
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Serialize(fs, this);
            fs.Close();
        }

        /// <summary>
        /// Load a previously saved set of filters from a file.
        /// </summary>
        public static TextureFilter Load(string filename)
        {
            // Opening the file is outside the try, so a missing file still throws; any failure
            // during deserialization, including a type rejected by the binder, becomes a null
            // return that callers must check.
            FileStream fs = File.OpenRead(filename);
            try
            {
                BinaryFormatter formatter = new BinaryFormatter();
                // Setting the binder before Deserialize makes every type name in the stream pass
                // through BindToType before it is used.
                formatter.Binder = new FilterSerializationBinder();
                TextureFilter o = (TextureFilter)formatter.Deserialize(fs);
                fs.Close();
                return o;
            }
            catch { fs.Close(); return null; }
        }

        /// <summary>
        /// Only allows the types that make up a filter to be read from a filter file.
        /// </summary>
        private sealed class FilterSerializationBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                // Only the text before the first comma of the full assembly name is compared, so
                // version, culture and key are ignored; a null name becomes an empty string, which
                // matches no rule and is rejected.
                string assemblyShortName = assemblyName == null ? string.Empty : assemblyName.Split(',')[0].Trim();
                // Types from EvviRex assemblies are accepted, plus a short list of core value
                // types and generic List instances from mscorlib.
                bool allowed = assemblyShortName.StartsWith("EvviRex", StringComparison.Ordinal)
                    || (assemblyShortName == "mscorlib"
                        && typeName != null
                        && (IsAllowedListArgument(typeName)
                            || typeName == "System.String"
                            || typeName == "System.Double"
                            || typeName == "System.Int32"
                            || typeName == "System.Byte"
                            || typeName == "System.Boolean"));
                if (!allowed)
                {
                    throw new SerializationException("Type not allowed in a filter file: " + typeName);
                }
                // Returning null after the check lets the formatter resolve the type itself, so
                // the binder only filters and never redirects a type.
                return null;
            }

            private bool IsAllowedListArgument(string typeName)
            {
                const string prefix = "System.Collections.Generic.List`1[[";
                if (!typeName.StartsWith(prefix, StringComparison.Ordinal) || !typeName.EndsWith("]]", StringComparison.Ordinal))
                {
                    return false;
                }
                // For "System.Collections.Generic.List`1[[System.String, mscorlib, ...]]" this
                // strips the prefix and the closing "]]", leaving "System.String, mscorlib, ...".
                string inner = typeName.Substring(prefix.Length, typeName.Length - prefix.Length - 2);
                // Searching after the last ']' skips commas inside nested generic arguments; in
                // the example there is no ']', the search starts at 0, and the comma splits off
                // "System.String" from " mscorlib, ...".
                int comma = inner.IndexOf(',', inner.LastIndexOf(']') + 1);
                if (comma < 0)
                {
                    return false;
                }
                // Throws when the element type is not allowed either.
                BindToType(inner.Substring(comma + 1), inner.Substring(0, comma).Trim());
                return true;
            }
        }
    }
}
