/*
 * Pairs a property name with two untyped values, valA and valB.
 */
namespace EvviRex.ObjectModel3D
{
    public class Varience
    {
        public string Prop { get; set; }
        public object valA { get; set; }
        public object valB { get; set; }
    }
}
