/*
 * Holds a property name alongside two untyped values, A and B.
 */
namespace EvviRex.Object.DataModel;

public class Variance
{
    public string Property { get; set; }
    public object ValueA { get; set; }
    public object ValueB { get; set; }
}
