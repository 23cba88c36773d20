/*
 * Abstract base for steps that collect labelled sample points, keyed by image name, and keep a
 * training-data string alongside them. Each of the sample-editing methods resets TrainingData to
 * empty, so any stored training result is dropped whenever the sample set changes. CountSamples
 * and HasSamplesAllClasses let callers check whether enough labelled data exists.
 */
using EvviRex.Object.Data;
using EvviRex.Utils.Misc;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

namespace EvviRex.scenProc.DataModel.TextureFilter
{
    public abstract class MLStep : Step
    {
        [Browsable(false)]
        public Dictionary<string, List<SamplePoint>> Samples { get; set; }

        [Browsable(false)]
        public string TrainingData { get; set; }

        protected MLStep(int numInput, int numOutput) : base(numInput,numOutput)
        {
            Samples = new Dictionary<string, List<SamplePoint>>();
            TrainingData = string.Empty;
        }

        public void AddSamplePoint(string image, Point point, int sampleClass)
        {
            // The list is created on an image's first sample, so later lookups by that key
            // succeed.
            if (!Samples.ContainsKey(image))
            {
                Samples.Add(image, new List<SamplePoint>());
            }

            Samples[image].Add(new SamplePoint(point.X, point.Y, sampleClass));

            TrainingData = string.Empty;
        }

        public void RemoveAllSamplePoints()
        {
            Samples.Clear();
            TrainingData = string.Empty;
        }
        public void RemoveAllSamplePointsImage(string image)
        {
            Samples.Remove(image);
            TrainingData = string.Empty;
        }
        public void RemoveSamplePoint(string image, SamplePoint point)
        {

            // Indexing throws KeyNotFoundException if the image has no sample list.
            Samples[image].Remove(point);

            TrainingData = string.Empty;
        }

        internal int CountSamples()
        {
            int count = 0;

            foreach (List<SamplePoint> sampleList in Samples.Values)
                count += sampleList.Count;
            
            return count;
        }
        internal bool HasSamplesAllClasses()
        {
            bool hasZero = false;
            bool hasOne = false;

            foreach (List<SamplePoint> sampleList in Samples.Values)
            {
                foreach (SamplePoint sample in sampleList)
                {
                    if (sample.Class == 0) hasZero = true;
                    if (sample.Class == 1) hasOne = true;
                }
            }

            // True only when class 0 and class 1 both appear somewhere; other class values are
            // ignored, and an empty dictionary gives false.
            return hasZero && hasOne;
        }
    }

}
