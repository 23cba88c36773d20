/*
 * Lists the automatic texture options: none and three fit variants.
 */
namespace EvviRex.Object.DataModel;

public enum AutoTextureOptions
{
    none, fit, fit_ratio, fit_limited
}
