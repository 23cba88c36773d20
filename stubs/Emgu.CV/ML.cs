// Stand-in for Emgu.CV: Emgu.CV.ML's IStatModel, TrainData, ANN_MLP and SVM as small managed learners.
using System.Globalization;
using System.Xml.Linq;
using Emgu.CV.CvEnum;
using Emgu.CV.ML.MlEnum;
using Emgu.CV.Structure;

namespace Emgu.CV.ML.MlEnum
{
    public enum DataLayoutType { RowSample = 0, ColSample = 1 }
}

namespace Emgu.CV.ML
{
    /// <summary>A model that learns from TrainData, predicts rows of samples and saves itself as text.</summary>
    public interface IStatModel
    {
        bool Train(TrainData trainData);

        /// <summary>Predicts each sample (row) into results; returns the first prediction.</summary>
        float Predict(IInputArray samples, IOutputArray results = null);

        string SaveToString(string format);

        void LoadFromString(string data);
    }

    /// <summary>Samples (one per row, or per column with ColSample) and one response per sample.</summary>
    public class TrainData
    {
        internal readonly double[][] Samples;
        internal readonly double[] Responses;

        public TrainData(IInputArray samples, DataLayoutType layoutType, IInputArray response,
            IInputArray varIdx = null, IInputArray sampleIdx = null, IInputArray sampleWeight = null, IInputArray varType = null)
        {
            // OpenCV's TrainData accepts variable and sample index subsets and sample weights, but
            // this stub throws for them. It also ignores varType, so every variable is treated as
            // an ordered number and none as categorical.
            if (varIdx != null || sampleIdx != null || sampleWeight != null)
                throw new NotSupportedException("variable and sample subsets and weights are not supported");
            Samples = Model.Rows(Mat.Of(samples), layoutType == DataLayoutType.ColSample);
            Responses = Mat.Of(response).Read();
            // OpenCV allows several response columns per sample, as an ANN_MLP with more than one
            // output needs. This stub requires exactly one value per sample, so such multi-output
            // responses throw here.
            if (Responses.Length != Samples.Length) throw new ArgumentException("there must be one response per sample");
        }

    }

    internal static class Model
    {
        internal static double[][] Rows(Mat m, bool transpose)
        {
            double[] v = m.Read();
            int rows = m.Rows, cols = m.Cols * m.NumberOfChannels;
            return transpose
                ? Enumerable.Range(0, cols).Select(c => Enumerable.Range(0, rows).Select(r => v[r * cols + c]).ToArray()).ToArray()
                : Enumerable.Range(0, rows).Select(r => v.Skip(r * cols).Take(cols).ToArray()).ToArray();
        }

        internal static string Join(IEnumerable<double> v) => string.Join(" ", v.Select(x => x.ToString("R", CultureInfo.InvariantCulture)));

        internal static double[] Numbers(string s) => s.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(x => double.Parse(x, CultureInfo.InvariantCulture)).ToArray();

        internal static double Num(XElement e, string attribute) => double.Parse(e.Attribute(attribute).Value, CultureInfo.InvariantCulture);

        internal static string Text(double v) => v.ToString("R", CultureInfo.InvariantCulture);

        internal static void Write(IOutputArray results, double[] values, int cols)
            => Mat.Of(results)?.Assign(values.Length / cols, cols, 1, DepthType.Cv32F, values);
    }

    /// <summary>
    /// Multi-layer perceptron. Inputs are standardised and the training responses mapped into the
    /// activation's range (both learnt from the training data); predictions are mapped back.
    /// </summary>
    public class ANN_MLP : IStatModel
    {
        public enum AnnMlpTrainMethod { Backprop = 0, Rprop = 1, Anneal = 2 }

        /// <summary>
        /// OpenCV's ANN_MLP also offers identity, Gaussian and ReLU activations; only SigmoidSym
        /// exists in this stub.
        /// </summary>
        public enum AnnMlpActivationFunction { SigmoidSym = 1 }

        private int[] _layers;
        private double _alpha = 2.0 / 3, _beta = 1.7159;
        private AnnMlpTrainMethod _method = AnnMlpTrainMethod.Rprop;
        private double _bpWeightScale = 0.1, _bpMomentumScale = 0.1, _rpropDWMin = float.Epsilon, _rpropDWMax = 50;
        private double _annealInitialT = 10, _annealFinalT = 0.1;
        private double[][] _w;               // per layer: (inputs + 1) x outputs, bias last
        private double[] _inMean, _inScale, _outLow, _outHigh;

        public double AnnealCoolingRatio { get; set; } = 0.95;
        public int AnnealItePerStep { get; set; } = 10;
        public double RpropDW0 { get; set; } = 0.1;
        public double RpropDWMax { get => _rpropDWMax; set => _rpropDWMax = value; }
        public double RpropDWMinus { get; set; } = 0.5;
        public double RpropDWPlus { get; set; } = 1.2;
        public MCvTermCriteria TermCriteria { get; set; } = new MCvTermCriteria(1000, 0.01);

        /// <summary>Neurons per layer, input layer first, output layer last.</summary>
        public void SetLayerSizes(IInputArray layerSizes)
            => _layers = Mat.Of(layerSizes).Read().Select(x => (int)x).ToArray();

        /// <summary>SigmoidSym: f(x) = param2 * (1 - e^(-param1 x)) / (1 + e^(-param1 x)); 0 picks 2/3 and 1.7159.</summary>
        public void SetActivationFunction(AnnMlpActivationFunction function, double param1 = 0, double param2 = 0)
        {
            // The function argument is ignored, so any value acts as SigmoidSym.
            _alpha = param1 != 0 ? param1 : 2.0 / 3;
            _beta = param2 != 0 ? param2 : 1.7159;
        }

        /// <summary>Backprop: weight scale, momentum scale. Rprop: initial step, minimum step. Anneal: initial and final temperature.</summary>
        public void SetTrainMethod(AnnMlpTrainMethod method = AnnMlpTrainMethod.Rprop, double param1 = 0, double param2 = 0)
        {
            _method = method;
            switch (method)
            {
                case AnnMlpTrainMethod.Backprop: _bpWeightScale = param1; _bpMomentumScale = param2; break;
                case AnnMlpTrainMethod.Rprop: RpropDW0 = param1; _rpropDWMin = Math.Max(param2, float.Epsilon); break;
                case AnnMlpTrainMethod.Anneal: _annealInitialT = param1; _annealFinalT = param2; break;
            }
        }

        private double Act(double x) => _beta * Math.Tanh(_alpha * x / 2);

        /// <summary>Derivative expressed through the output y = f(x).</summary>
        private double ActDerivative(double y) => _alpha / (2 * _beta) * (_beta * _beta - y * y);

        /// <summary>Outputs of every layer for one standardised input.</summary>
        private double[][] Forward(double[] x, double[][] w)
        {
            var outs = new double[_layers.Length][];
            outs[0] = x;
            for (int l = 0; l < w.Length; l++)
            {
                int nin = _layers[l], nout = _layers[l + 1];
                var o = new double[nout];
                for (int j = 0; j < nout; j++)
                {
                    double s = w[l][nin * nout + j];
                    for (int i = 0; i < nin; i++) s += outs[l][i] * w[l][i * nout + j];
                    o[j] = Act(s);
                }
                outs[l + 1] = o;
            }
            return outs;
        }

        /// <summary>Adds the error gradient of one sample to grad; returns its squared error.</summary>
        private double Backward(double[] x, double[] t, double[][] w, double[][] grad)
        {
            double[][] outs = Forward(x, w);
            int L = w.Length;
            double err = 0;
            var delta = new double[_layers[L]];
            for (int j = 0; j < delta.Length; j++)
            {
                double e = outs[L][j] - t[j];
                err += e * e;
                delta[j] = e * ActDerivative(outs[L][j]);
            }
            for (int l = L - 1; l >= 0; l--)
            {
                int nin = _layers[l], nout = _layers[l + 1];
                var prev = new double[nin];
                for (int j = 0; j < nout; j++)
                {
                    grad[l][nin * nout + j] += delta[j];
                    for (int i = 0; i < nin; i++)
                    {
                        grad[l][i * nout + j] += delta[j] * outs[l][i];
                        prev[i] += delta[j] * w[l][i * nout + j];
                    }
                }
                if (l > 0) for (int i = 0; i < nin; i++) prev[i] *= ActDerivative(outs[l][i]);
                delta = prev;
            }
            return err;
        }

        private double[][] NewLike(double[][] w) => w.Select(a => new double[a.Length]).ToArray();

        private double Error(double[][] xs, double[][] ts, double[][] w)
        {
            double e = 0;
            for (int s = 0; s < xs.Length; s++)
            {
                double[] o = Forward(xs[s], w)[_layers.Length - 1];
                for (int j = 0; j < o.Length; j++) e += (o[j] - ts[s][j]) * (o[j] - ts[s][j]);
            }
            return e / xs.Length;
        }

        public bool Train(TrainData trainData)
        {
            if (_layers == null || _layers.Length < 2) throw new InvalidOperationException("set the layer sizes first");
            int nin = _layers[0], nout = _layers[_layers.Length - 1], n = trainData.Samples.Length;
            if (n == 0 || trainData.Samples[0].Length != nin) throw new ArgumentException($"samples must have {nin} values");
            if (trainData.Responses.Length != n * nout && nout != 1) throw new ArgumentException($"responses must have {nout} values");
            // Standardise inputs; map each response range to +-0.95 of the activation range.
            _inMean = new double[nin]; _inScale = new double[nin];
            for (int i = 0; i < nin; i++)
            {
                double mean = trainData.Samples.Average(s => s[i]);
                double sd = Math.Sqrt(trainData.Samples.Average(s => (s[i] - mean) * (s[i] - mean)));
                _inMean[i] = mean; _inScale[i] = sd > 0 ? 1 / sd : 1;
            }
            _outLow = new double[nout]; _outHigh = new double[nout];
            for (int j = 0; j < nout; j++)
            {
                _outLow[j] = Enumerable.Range(0, n).Min(s => trainData.Responses[s * nout + j]);
                _outHigh[j] = Enumerable.Range(0, n).Max(s => trainData.Responses[s * nout + j]);
            }
            double[][] xs = trainData.Samples.Select(Standardise).ToArray();
            double[][] ts = Enumerable.Range(0, n).Select(s => Enumerable.Range(0, nout).Select(j => ToActivation(trainData.Responses[s * nout + j], j)).ToArray()).ToArray();

            var rng = new Random(1);
            _w = new double[_layers.Length - 1][];
            for (int l = 0; l < _w.Length; l++)
            {
                // OpenCV initialises the weights with the Nguyen-Widrow method. This stub draws
                // each weight uniformly from plus or minus 1 / sqrt(inputs + 1), with the
                // generator seeded 1. For example, a layer of 3 inputs gives a range of plus or
                // minus 0.5.
                double r = 1 / Math.Sqrt(_layers[l] + 1);
                _w[l] = Enumerable.Range(0, (_layers[l] + 1) * _layers[l + 1]).Select(_ => (rng.NextDouble() * 2 - 1) * r).ToArray();
            }
            int maxIter = TermCriteria.Type.HasFlag(TermCritType.Iter) ? Math.Max(1, TermCriteria.MaxIter) : 1000;
            double eps = TermCriteria.Type.HasFlag(TermCritType.Eps) ? TermCriteria.Epsilon : 0;
            switch (_method)
            {
                case AnnMlpTrainMethod.Backprop: TrainBackprop(xs, ts, maxIter, eps, rng); break;
                case AnnMlpTrainMethod.Rprop: TrainRprop(xs, ts, maxIter, eps); break;
                default: TrainAnneal(xs, ts, maxIter, eps, rng); break;
            }
            return true;
        }

        private double[] Standardise(double[] s) => s.Select((v, i) => (v - _inMean[i]) * _inScale[i]).ToArray();

        private double ToActivation(double v, int j)
            => _outHigh[j] > _outLow[j] ? ((v - _outLow[j]) / (_outHigh[j] - _outLow[j]) * 2 - 1) * 0.95 * _beta : 0;

        private double FromActivation(double y, int j)
            => _outHigh[j] > _outLow[j] ? (y / (0.95 * _beta) + 1) / 2 * (_outHigh[j] - _outLow[j]) + _outLow[j] : _outLow[j];

        /// <summary>Per-sample gradient steps in random order; an iteration is one pass over the samples.</summary>
        private void TrainBackprop(double[][] xs, double[][] ts, int maxIter, double eps, Random rng)
        {
            double[][] step = NewLike(_w);
            int[] order = Enumerable.Range(0, xs.Length).ToArray();
            double prev = double.MaxValue;
            for (int it = 0; it < maxIter; it++)
            {
                for (int k = order.Length - 1; k > 0; k--) { int r = rng.Next(k + 1); (order[k], order[r]) = (order[r], order[k]); }
                double e = 0;
                foreach (int s in order)
                {
                    double[][] g = NewLike(_w);
                    e += Backward(xs[s], ts[s], _w, g);
                    for (int l = 0; l < _w.Length; l++)
                        for (int i = 0; i < _w[l].Length; i++)
                        {
                            step[l][i] = _bpMomentumScale * step[l][i] - _bpWeightScale * g[l][i];
                            _w[l][i] += step[l][i];
                        }
                }
                e /= xs.Length;
                if (Math.Abs(prev - e) < eps) break;
                prev = e;
            }
        }

        /// <summary>Resilient propagation over the whole set: each weight moves by its own step, grown while the gradient keeps its sign.</summary>
        private void TrainRprop(double[][] xs, double[][] ts, int maxIter, double eps)
        {
            double[][] delta = _w.Select(a => Enumerable.Repeat(RpropDW0, a.Length).ToArray()).ToArray(), prevG = NewLike(_w);
            double prev = double.MaxValue;
            for (int it = 0; it < maxIter; it++)
            {
                double[][] g = NewLike(_w);
                double e = 0;
                for (int s = 0; s < xs.Length; s++) e += Backward(xs[s], ts[s], _w, g);
                e /= xs.Length;
                if (Math.Abs(prev - e) < eps) break;
                prev = e;
                for (int l = 0; l < _w.Length; l++)
                    for (int i = 0; i < _w[l].Length; i++)
                    {
                        double sign = g[l][i] * prevG[l][i];
                        if (sign > 0) delta[l][i] = Math.Min(delta[l][i] * RpropDWPlus, _rpropDWMax);
                        else if (sign < 0) { delta[l][i] = Math.Max(delta[l][i] * RpropDWMinus, _rpropDWMin); g[l][i] = 0; }
                        _w[l][i] -= Math.Sign(g[l][i]) * delta[l][i];
                        prevG[l][i] = g[l][i];
                    }
            }
        }

        /// <summary>
        /// Simulated annealing: each trial moves one random weight by up to min(1, T) and is kept
        /// when better or with probability e^(-worsening / T); T falls from the initial to the
        /// final temperature by the cooling ratio. The best weights met are kept.
        /// </summary>
        private void TrainAnneal(double[][] xs, double[][] ts, int maxIter, double eps, Random rng)
        {
            double e = Error(xs, ts, _w), t = _annealInitialT, bestE = e;
            double[][] best = _w.Select(a => (double[])a.Clone()).ToArray();
            for (int it = 0; it < maxIter && t > _annealFinalT && bestE > eps; it++)
            {
                for (int k = 0; k < AnnealItePerStep; k++)
                {
                    int l = rng.Next(_w.Length), i = rng.Next(_w[l].Length);
                    double old = _w[l][i];
                    _w[l][i] += (rng.NextDouble() * 2 - 1) * Math.Min(1, t);
                    double te = Error(xs, ts, _w);
                    if (te < e || rng.NextDouble() < Math.Exp((e - te) / t)) e = te;
                    else _w[l][i] = old;
                    if (e < bestE) { bestE = e; best = _w.Select(a => (double[])a.Clone()).ToArray(); }
                }
                t *= AnnealCoolingRatio;
            }
            _w = best;
        }

        public float Predict(IInputArray samples, IOutputArray results = null)
        {
            if (_w == null) throw new InvalidOperationException("the model is not trained");
            int nout = _layers[_layers.Length - 1];
            double[][] rows = Model.Rows(Mat.Of(samples), false);
            var r = new double[rows.Length * nout];
            for (int s = 0; s < rows.Length; s++)
            {
                double[] o = Forward(Standardise(rows[s]), _w)[_layers.Length - 1];
                for (int j = 0; j < nout; j++) r[s * nout + j] = FromActivation(o[j], j);
            }
            Model.Write(results, r, nout);
            return r.Length > 0 ? (float)r[0] : 0;
        }

        /// <summary>
        /// The format argument is ignored. OpenCV writes its FileStorage XML or YAML, while this
        /// stub writes its own ANN_MLP element with the scaling arrays and weights. The training
        /// method and term criteria are not included.
        /// </summary>
        public string SaveToString(string format)
        {
            if (_w == null) throw new InvalidOperationException("the model is not trained");
            return new XElement("ANN_MLP",
                new XAttribute("layers", string.Join(" ", _layers)),
                new XAttribute("alpha", Model.Text(_alpha)), new XAttribute("beta", Model.Text(_beta)),
                new XElement("inputMean", Model.Join(_inMean)), new XElement("inputScale", Model.Join(_inScale)),
                new XElement("outputLow", Model.Join(_outLow)), new XElement("outputHigh", Model.Join(_outHigh)),
                _w.Select(w => new XElement("weights", Model.Join(w)))).ToString();
        }

        /// <summary>
        /// Only the element written by SaveToString here is understood; a model saved by OpenCV
        /// does not parse into these fields.
        /// </summary>
        public void LoadFromString(string data)
        {
            XElement e = XElement.Parse(data);
            _layers = Model.Numbers(e.Attribute("layers").Value).Select(x => (int)x).ToArray();
            _alpha = Model.Num(e, "alpha"); _beta = Model.Num(e, "beta");
            _inMean = Model.Numbers(e.Element("inputMean").Value); _inScale = Model.Numbers(e.Element("inputScale").Value);
            _outLow = Model.Numbers(e.Element("outputLow").Value); _outHigh = Model.Numbers(e.Element("outputHigh").Value);
            _w = e.Elements("weights").Select(x => Model.Numbers(x.Value)).ToArray();
        }

    }

    /// <summary>
    /// Support vector classifier (CSvc): one soft-margin machine per pair of classes, trained by
    /// sequential minimal optimisation; prediction is the class with most pairwise votes.
    /// </summary>
    public class SVM : IStatModel
    {
        public enum SvmType { CSvc = 100, NuSvc = 101, OneClass = 102, EpsSvr = 103, NuSvr = 104 }

        public enum SvmKernelType { Linear = 0, Poly = 1, Rbf = 2, Sigmoid = 3, Chi2 = 4, Inter = 5 }

        private SvmKernelType _kernel = SvmKernelType.Rbf;
        private double[] _classes;
        private double[][] _vectors;
        private readonly List<(int A, int B, double Rho, int[] Index, double[] Coef)> _machines = new();

        public SvmType Type { get; set; } = SvmType.CSvc;
        public double C { get; set; } = 1;
        public double Gamma { get; set; } = 1;
        public double Nu { get; set; }
        public double P { get; set; }
        public double Degree { get; set; }
        public double Coef0 { get; set; }
        /// <summary>
        /// OpenCV's default SVM criteria stop after 1000 iterations or at an epsilon of
        /// FLT_EPSILON, while this stub's default epsilon is 1e-3.
        /// </summary>
        public MCvTermCriteria TermCriteria { get; set; } = new MCvTermCriteria(1000, 1e-3);

        public void SetKernel(SvmKernelType value) => _kernel = value;

        private double Kernel(double[] x, double[] y)
        {
            double s = 0;
            switch (_kernel)
            {
                case SvmKernelType.Inter:
                    for (int i = 0; i < x.Length; i++) s += Math.Min(x[i], y[i]);
                    return s;
                case SvmKernelType.Rbf:
                    for (int i = 0; i < x.Length; i++) s += (x[i] - y[i]) * (x[i] - y[i]);
                    return Math.Exp(-Gamma * s);
                case SvmKernelType.Chi2:
                    for (int i = 0; i < x.Length; i++) if (x[i] + y[i] != 0) s += (x[i] - y[i]) * (x[i] - y[i]) / (x[i] + y[i]);
                    return Math.Exp(-Gamma * s);
            }
            for (int i = 0; i < x.Length; i++) s += x[i] * y[i];
            return _kernel == SvmKernelType.Linear ? s
                : _kernel == SvmKernelType.Poly ? Math.Pow(Gamma * s + Coef0, Degree)
                : Math.Tanh(Gamma * s + Coef0);
        }

        public bool Train(TrainData trainData)
        {
            // OpenCV's SVM also trains NuSvc, OneClass, EpsSvr and NuSvr. This stub throws for any
            // type but CSvc, and Nu and P are never read.
            if (Type != SvmType.CSvc) throw new NotSupportedException($"SVM type {Type} is not supported, only CSvc");
            double[][] x = trainData.Samples;
            double[] labels = trainData.Responses.Select(r => Math.Round(r)).ToArray();
            _classes = labels.Distinct().OrderBy(c => c).ToArray();
            if (_classes.Length < 2) return false;
            int n = x.Length;
            var k = new double[n, n];
            for (int i = 0; i < n; i++)
                for (int j = 0; j <= i; j++) k[i, j] = k[j, i] = Kernel(x[i], x[j]);
            _machines.Clear();
            var used = new SortedSet<int>();
            var parts = new List<(int, int, double, int[], double[])>();
            for (int a = 0; a < _classes.Length; a++)
                for (int b = a + 1; b < _classes.Length; b++)
                {
                    int[] idx = Enumerable.Range(0, n).Where(s => labels[s] == _classes[a] || labels[s] == _classes[b]).ToArray();
                    double[] y = idx.Select(s => labels[s] == _classes[a] ? 1.0 : -1.0).ToArray();
                    double[] alpha = Solve(idx, y, k, out double rho);
                    int[] sv = Enumerable.Range(0, idx.Length).Where(s => alpha[s] > 0).ToArray();
                    foreach (int s in sv) used.Add(idx[s]);
                    parts.Add((a, b, rho, sv.Select(s => idx[s]).ToArray(), sv.Select(s => alpha[s] * y[s]).ToArray()));
                }
            // Keep each support vector once; machines refer to them by position.
            int[] keep = used.ToArray();
            _vectors = keep.Select(s => x[s]).ToArray();
            foreach (var (a, b, rho, index, coef) in parts)
                _machines.Add((a, b, rho, index.Select(s => Array.BinarySearch(keep, s)).ToArray(), coef));
            return true;
        }

        /// <summary>
        /// Minimises 1/2 a'Qa - sum(a) with 0 &lt;= a &lt;= C and y'a = 0, Q = y y K, by moving the most
        /// violating pair each step until the violation is below Epsilon (or MaxIter steps).
        /// </summary>
        private double[] Solve(int[] idx, double[] y, double[,] k, out double rho)
        {
            int n = idx.Length;
            var a = new double[n];
            double[] g = Enumerable.Repeat(-1.0, n).ToArray();
            int maxIter = TermCriteria.Type.HasFlag(TermCritType.Iter) ? TermCriteria.MaxIter : 100000;
            double eps = TermCriteria.Type.HasFlag(TermCritType.Eps) ? TermCriteria.Epsilon : 1e-3;
            double m = 0, mm = 0;
            for (int it = 0; it < maxIter; it++)
            {
                int i = -1, j = -1;
                m = double.MinValue; mm = double.MaxValue;
                for (int t = 0; t < n; t++)
                {
                    double v = -y[t] * g[t];
                    bool up = y[t] > 0 ? a[t] < C : a[t] > 0, low = y[t] > 0 ? a[t] > 0 : a[t] < C;
                    if (up && v > m) { m = v; i = t; }
                    if (low && v < mm) { mm = v; j = t; }
                }
                if (i < 0 || j < 0 || m - mm < eps) break;
                double kii = k[idx[i], idx[i]], kjj = k[idx[j], idx[j]], kij = k[idx[i], idx[j]];
                double eta = Math.Max(kii + kjj - 2 * kij, 1e-12), step = (m - mm) / eta;
                step = Math.Min(step, y[i] > 0 ? C - a[i] : a[i]);
                step = Math.Min(step, y[j] > 0 ? a[j] : C - a[j]);
                a[i] += y[i] * step;
                a[j] -= y[j] * step;
                for (int t = 0; t < n; t++) g[t] += y[t] * step * (k[idx[t], idx[i]] - k[idx[t], idx[j]]);
            }
            // rho is the negative bias: the average over free vectors, else the middle of the bounds.
            double sum = 0; int free = 0;
            for (int t = 0; t < n; t++)
                if (a[t] > 0 && a[t] < C) { sum += y[t] * g[t]; free++; }
            rho = free > 0 ? sum / free : -(m + mm) / 2;
            return a;
        }

        public float Predict(IInputArray samples, IOutputArray results = null)
        {
            if (_machines.Count == 0) throw new InvalidOperationException("the model is not trained");
            double[][] rows = Model.Rows(Mat.Of(samples), false);
            var r = new double[rows.Length];
            for (int s = 0; s < rows.Length; s++)
            {
                double[] kv = _vectors.Select(v => Kernel(v, rows[s])).ToArray();
                var votes = new int[_classes.Length];
                foreach (var (a, b, rho, index, coef) in _machines)
                {
                    double f = -rho;
                    for (int t = 0; t < index.Length; t++) f += coef[t] * kv[index[t]];
                    votes[f > 0 ? a : b]++;
                }
                r[s] = _classes[Array.IndexOf(votes, votes.Max())];
            }
            Model.Write(results, r, 1);
            return r.Length > 0 ? (float)r[0] : 0;
        }

        /// <summary>
        /// The format argument is ignored, and the output is this stub's own SVM element, not
        /// OpenCV's FileStorage layout. It stores the kernel settings, classes, support vectors and
        /// machines, but not C or Type.
        /// </summary>
        public string SaveToString(string format)
        {
            if (_machines.Count == 0) throw new InvalidOperationException("the model is not trained");
            return new XElement("SVM",
                new XAttribute("kernel", _kernel), new XAttribute("gamma", Model.Text(Gamma)),
                new XAttribute("coef0", Model.Text(Coef0)), new XAttribute("degree", Model.Text(Degree)),
                new XElement("classes", Model.Join(_classes)),
                _vectors.Select(v => new XElement("vector", Model.Join(v))),
                _machines.Select(mc => new XElement("machine",
                    new XAttribute("a", mc.A), new XAttribute("b", mc.B), new XAttribute("rho", Model.Text(mc.Rho)),
                    new XElement("index", string.Join(" ", mc.Index)), new XElement("coef", Model.Join(mc.Coef))))).ToString();
        }

        /// <summary>
        /// Only the element written by SaveToString here is understood. C and Type keep their
        /// current values, because that element does not carry them.
        /// </summary>
        public void LoadFromString(string data)
        {
            XElement e = XElement.Parse(data);
            _kernel = (SvmKernelType)Enum.Parse(typeof(SvmKernelType), e.Attribute("kernel").Value);
            Gamma = Model.Num(e, "gamma"); Coef0 = Model.Num(e, "coef0"); Degree = Model.Num(e, "degree");
            _classes = Model.Numbers(e.Element("classes").Value);
            _vectors = e.Elements("vector").Select(x => Model.Numbers(x.Value)).ToArray();
            _machines.Clear();
            foreach (XElement mc in e.Elements("machine"))
                _machines.Add(((int)Model.Num(mc, "a"), (int)Model.Num(mc, "b"), Model.Num(mc, "rho"),
                    Model.Numbers(mc.Element("index").Value).Select(x => (int)x).ToArray(), Model.Numbers(mc.Element("coef").Value)));
        }

    }
}
