/*
 * Groups the values of one band into clusters with OpenCV k-means and returns a 32-bit label image
 * in which the connected patches of each cluster get their own numbers. The base class caches the
 * result against the input image, and every parameter setter clears that cache so a changed
 * setting forces a fresh run. GetImage clusters, smooths the labels with dilate then erode, then
 * splits each cluster into connected components and offsets their numbers so they don't collide
 * across clusters.
 */
using System;
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using Emgu.CV.Util;
using System.Drawing;
using EvviRex.Geometry;
using System.ComponentModel;

namespace EvviRex.scenProc.DataModel.TextureFilter
{
    public class KMeans : CacheStep
    {
        private int _numberOfClusters;
        [Description("The number of clusters that should be generated.")]
        public int NumberOfClusters
        {
            get { return _numberOfClusters; }
            set { _numberOfClusters = value; ClearPreviousResult();}
        }

        private int _attemps;
        [Description("The number of attempts at generating optimal clusters.")]
        public int Attempts
        {
            get { return _attemps; }
            set { _attemps = value; ClearPreviousResult(); }
        }

        private KMeansCenter _clusterCenter;
        [Description("The method used to select the cluster centers.")]
        public KMeansCenter ClusterCenter
        {
            get { return _clusterCenter; }
            set { _clusterCenter = value; ClearPreviousResult(); }
        }

        private int _cleanupIterations;
        [Description("The number of erode/dilate iterations that are performed to remove small noise from the label image.")]
        public int CleanupIterations
        {
            get { return _cleanupIterations; }
            set { _cleanupIterations = value; ClearPreviousResult(); }
        }

        public KMeans() : base(1, 1)
        {
            InputConnectors[0] = new InputConnector(this, ConnectorType.OneBand, "Input band", true);
            OutputConnectors[0] = new OutputConnector(this, 0, ConnectorType.Labels, "Resulting label image", true);

            NumberOfClusters = 8; Attempts = 5; ClusterCenter = KMeansCenter.PPCenters; CleanupIterations = 1;
        }

        public override Mat GetImage(int outputConnectorIndex, GridCell cell, BoundingBox bbox, Mat overwriteInput = null, Mat mask = null)
        {
            // Only the first band is used, even if the connected step delivers more.
            Mat inputMat = InputConnectors[0].ConnectedOutputConnector.GetImage(cell, bbox, overwriteInput, mask).Split()[0];
            if (MatchesPreviousResult(inputMat))
            {
                return GetPreviousResult();
            }
          
            // Every pixel becomes one sample in a single row of floats, and labels gets one int
            // slot per sample.
            Matrix<float> dataPoints = new Matrix<float>(1, inputMat.Rows * inputMat.Cols, 1);
            Matrix<int> labels = new Matrix<int>(1, inputMat.Rows * inputMat.Cols);
            inputMat.Reshape(1, 1).ConvertTo(dataPoints, DepthType.Cv32F);

            // Clustering stops after 100 iterations or once the centers move less than 0.5,
            // whichever comes first.
            MCvTermCriteria Criteria = new MCvTermCriteria(100, 0.5);
            Criteria.Type = TermCritType.Iter | TermCritType.Eps;
            // k-means needs at least as many samples as clusters, so a 2x2 tile with 8 requested
            // clusters runs with 4.
            int numberOfClusters = Math.Min(NumberOfClusters, inputMat.Size.Width * inputMat.Size.Height);
            CvInvoke.Kmeans(dataPoints, numberOfClusters, labels, Criteria, Attempts, ClusterCenter == KMeansCenter.RandomCenters ? KMeansInitType.RandomCenters : KMeansInitType.PPCenters, null);

            // The labels are shaped back to the tile's rows and shifted by 1 while being converted
            // to bytes, so cluster 0 becomes label 1.
            Mat matResult = labels.Reshape(1, inputMat.Rows).Convert<byte>(1, 1).Mat;

            Mat cleanup = new Mat(matResult.Size, DepthType.Cv32S, 1);
            // Dilate followed by erode with the default kernel, each CleanupIterations times, acts
            // as a closing that reduces small noise between labels.
            CvInvoke.Dilate(matResult, cleanup, null, new Point(-1, -1), CleanupIterations, BorderType.Reflect101, new MCvScalar(0));
            CvInvoke.Erode(cleanup, matResult, null, new Point(-1, -1), CleanupIterations, BorderType.Reflect101, new MCvScalar(0));

            Mat cmpMat = new Mat(matResult.Size, DepthType.Cv8U, 1);
            Mat maskMat = new Mat(matResult.Size, DepthType.Cv8U, 1);
            Mat ccoutMat = new Mat(matResult.Size, DepthType.Cv32S, 1);
            Mat ccinMat = new Mat(maskMat.Size, DepthType.Cv32S, 1);
            Mat result = new Mat(matResult.Size, DepthType.Cv32S, 1);

            int current = 0;
            result.SetTo(new MCvScalar(0));
            for (int i = 0; i < NumberOfClusters; i++)
            {
                // For cluster label i+1, build a 255/0 mask of its pixels, then number that mask's
                // connected components 1..n, with 0 outside them.
                cmpMat.SetTo(new MCvScalar(i + 1));
                maskMat.SetTo(new MCvScalar(0));
                CvInvoke.Compare(matResult, cmpMat, maskMat, CmpType.Equal);
                ccoutMat.SetTo(new MCvScalar(0));
                CvInvoke.ConnectedComponents(maskMat, ccoutMat);
                double[] min; double[] max; Point[] x; Point[] y;
                ccoutMat.MinMax(out min, out max, out x, out y);

                ccinMat.SetTo(new MCvScalar(0));
                // Scaling the 255 mask by current/255 gives current inside the cluster and 0
                // elsewhere, so adding it shifts this cluster's components past every number used
                // so far; with current 7 and three components they become 8, 9 and 10.
                maskMat.ConvertTo(ccinMat, DepthType.Cv32S, (double)current / 255.0, 0);
                CvInvoke.Add(ccoutMat, ccinMat, ccoutMat, null, DepthType.Default);
                CvInvoke.Add(result, ccoutMat, result, null, DepthType.Default);

                // The largest component number equals the component count n, so current advances
                // by n.
                current += Convert.ToInt32(max[0]);
            }

            StorePreviousResult(inputMat, result);
            return result;
        }
        
        public override string StepName()
        {
            return "K-Means Clustering";
        }

        public override Bitmap Icon()
        {
            return Properties.CVDetectStepIcons.kmeans_256;
        }
    }
}
