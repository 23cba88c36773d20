/*
 * Defines two animation key kinds, Vector and Quaternion, with default values 0 and 1.
 */
namespace EvviRex.Geometry
{
    public enum AnimationKeyType
    {
        Vector,
        Quaternion
    }
}
