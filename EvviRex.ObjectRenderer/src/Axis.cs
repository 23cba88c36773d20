/*
 * Names the three coordinate axes: X, Y and Z.
 */
namespace EvviRex.ObjectRenderer
{
    public enum Axis
    {
        X,
        Y,
        Z
    }
}
