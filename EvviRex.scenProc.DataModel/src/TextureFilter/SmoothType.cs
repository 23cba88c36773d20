/*
 * Defines two smoothing choices for texture filtering: Blur and Gaussian.
 */
namespace EvviRex.scenProc.DataModel.TextureFilter
{
    public enum SmoothType
    {
        /// <summary>
        /// As the first member, Blur is the enum's default value, 0.
        /// </summary>
        Blur,
        Gaussian
    }
}
