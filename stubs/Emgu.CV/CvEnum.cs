// Stand-in for Emgu.CV: the enumerations of Emgu.CV.CvEnum that the callers name.
namespace Emgu.CV.CvEnum
{
    /// <summary>Element type of an array; Default means "as the source".</summary>
    public enum DepthType { Default = -1, Cv8U = 0, Cv8S = 1, Cv16U = 2, Cv16S = 3, Cv32S = 4, Cv32F = 5, Cv64F = 6 }

    public enum ThresholdType { Binary = 0, BinaryInv = 1 }

    public enum Inter { Nearest = 0, Cubic = 2 }

    /// <summary>Both members mirror the edge without repeating the edge pixel (dcb|abcd|cba).</summary>
    public enum BorderType { Reflect101 = 4, Default = 4 }

    public enum RetrType { External = 0, Ccomp = 2 }

    public enum ChainApproxMethod { ChainApproxSimple = 2 }

    public enum CmpType { Equal = 0 }

    public enum KMeansInitType { RandomCenters = 0, PPCenters = 2 }

    [Flags]
    public enum TermCritType { Iter = 1, Eps = 2 }

    public enum LineType { EightConnected = 8, AntiAlias = 16 }
}
