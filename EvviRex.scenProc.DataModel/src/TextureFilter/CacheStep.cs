using Emgu.CV;

namespace EvviRex.scenProc.DataModel.TextureFilter
{
    /// <summary>
    /// This is an abstract class that can be used by a step to get the previous input (matching by size and pixel values) as well as setting and getting the previous result
    /// </summary>
    public abstract class CacheStep : Step
    {

        /// <summary>
        /// Last input and result, kept so an identical request can reuse the result.
        /// </summary>
        Mat _previousInput;
        Mat _previousResult;

        /// <summary>
        /// This function clears the current result, forcing a recache
        /// </summary>
        protected void ClearPreviousResult()
        {
            _previousResult = null;
        }

        protected bool MatchesPreviousResult(Mat input)
        {
            // Needs a stored result, an input of the same size and an input that Equals the stored
            // one.
            return _previousResult != null && _previousResult.Size == input.Size && input.Equals(_previousInput);
        }

        protected Mat GetPreviousResult()
        {
            return _previousResult;
        }

        protected void StorePreviousResult(Mat input, Mat output)
        {
            // Stores references, so later changes to either Mat also change what is cached.
            _previousResult = output;
            _previousInput = input;
        }

        protected CacheStep(int numInput, int numOutput): base(numInput, numOutput)
        {

        }

    }
}
