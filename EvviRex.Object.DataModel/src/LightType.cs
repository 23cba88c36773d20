/*
 * Lists three light types, valued 0 to 2 in declaration order.
 */
namespace EvviRex.Object.DataModel;

public enum LightType
{
    Point,
    Spot,
    Advanced
}
