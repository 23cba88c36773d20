namespace EvviRex.scenProc.DataModel.TextureFilter
{
    /// <summary>
    /// A training sample of an ML step: pixel column X, row Y of a test image and its class.
    /// </summary>
    public class SamplePoint
    {
        public int X { get; }
        public int Y { get; }
        public int Class { get; }

        public SamplePoint(int x, int y, int sampleClass)
        {
            X = x;
            Y = y;
            Class = sampleClass;
        }

        public override string ToString()
        {
            return $"X={X}, Y={Y}, Class={Class}";
        }
    }
}
